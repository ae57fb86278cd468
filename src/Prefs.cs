using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

namespace FindIt
{
	//
	// Class
	//
	public class Prefs
	{
		/// <summary>
		/// Preference File Name
		/// </summary>
		private const string PREF_FILE_NAME = "App.config";	// this is deliberate

		//
		// this is an internal class to make it easier to serialize multiple items
		//
		[Serializable()]
		private class PrefHolder
		{
			// file path to the preference file
			[NonSerialized()]
			internal string PrefFilePath;

			// Directory that holds the Pref file
			[NonSerialized()]
			internal string PrefDirectory;

			// Location of the main Window on the Desktop (x and y)
			internal Point AppLocation;

			// the Size of the app Window, in pixels
			internal Size AppSize;

			// whether the main window is maximjized or normal
			internal FormWindowState AppWindowState;

			// auto-resize stuff
			internal bool AutoResizeImageOn;
			internal Size AutoResizeImageSize;

			// mode the viewer is in if other than auto: full, port, contain
			internal ViewerModeType ViewerMode;
		}
		private PrefHolder _ph;	// our data holder

		//
		// Properties
		//

		/// <summary>
		/// full path to the Prefernces File
		/// </summary>
		public string PrefFilePath
		{
			// Rebuilt on every read because the field is NonSerialized and is null again after
			// Load swaps in a new holder. Result: <ApplicationData>\<ProductName>\1.0\App.config.
			get
			{
				// assemble the file path
				_ph.PrefFilePath = PrefDirectory + "\\" + PREF_FILE_NAME;
				return _ph.PrefFilePath;
			}
		}

		/// <summary>
		/// directory where the pref file is stored
		/// </summary>
		public string PrefDirectory
		{
			get
			{
				// assemble the dir path
				_ph.PrefDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\" + Application.ProductName + "\\1.0";
				return _ph.PrefDirectory;
			}
		}

		// public properties

		/// <summary>
		/// position of upper left corner of the main window (X and Y)
		/// </summary>
		public Point AppLocation
		{
			get { return _ph.AppLocation; }
			set { _ph.AppLocation = value; }
		}

		/// <summary>
		/// size of the main window (Width and Height
		/// </summary>
		public Size AppSize
		{
			get { return _ph.AppSize; }
			set { _ph.AppSize = value; }
		}

		/// <summary>
		/// state of the app window
		/// </summary>
		public FormWindowState AppWindowState
		{
			get { return _ph.AppWindowState; }
			set { _ph.AppWindowState = value; }
		}

		/// <summary>
		/// whether the auto-resize is on or not
		/// </summary>
		public bool AutoResizeImageOn
		{
			get { return _ph.AutoResizeImageOn; }
			set { _ph.AutoResizeImageOn = value; }
		}

		/// <summary>
		/// image size for auto-resize
		/// </summary>
		public Size AutoResizeImageSize
		{
			get { return _ph.AutoResizeImageSize; }
			set { _ph.AutoResizeImageSize = value; }
		}

		/// <summary>
		/// mode the image viewer is in if other than auto: full, port, contain
		/// </summary>
		public ViewerModeType ViewerMode
		{
			get { return _ph.ViewerMode; }
			set { _ph.ViewerMode = value; }
		}

		//
		// Singleton
		//

		// static single instance of this object
		private static Prefs _instance = new Prefs();

		// static constructor -- we can't call new() from it because it creates a
		// look with preferences also being instantiated and we can't resolve the dependency
		static Prefs()
		{
		}

		// ctor
		private Prefs()
		{
			// Until Load succeeds, values are type defaults: empty point and sizes, auto-resize
			// off, FormWindowState.Normal.
			_ph = new PrefHolder();
		}

		/// <summary>
		/// Gets the one and only instance of this object
		/// </summary>
		public static Prefs Instance
		{
			// The explicit static constructor stops the type being marked beforefieldinit, so
			// _instance is built when Prefs is first used.
			get { return _instance; }
		}

		//
		// Methods
		//

		/// <summary>
		/// Loads the preferences file, if one can be found; otherwise initializes to defaults
		/// </summary>
		public void Load()
		{
			try
			{
				// open and read in the entire file
				using (Stream istrm = new FileStream(PrefFilePath, FileMode.Open))
				{
					// For a [Serializable] type this serializer stores every field not marked
					// NonSerialized, so the two path fields are never written.
					DataContractSerializer f = new DataContractSerializer(typeof(PrefHolder));
					// The holder is replaced only after ReadObject returns, so a failed read keeps
					// the previous values, which at startup are the type defaults.
					_ph = (PrefHolder) f.ReadObject(istrm);
				}
			}
			catch (FileNotFoundException)
			{
				// first time use, just kick it
			}
			catch (DirectoryNotFoundException)
			{
				// first time use, just kick it
			}
			catch (Exception)
			{
				// something went wrong with the read, delete the file
				try
				{
					// Removing an unreadable file sends the next Load down the missing-file path
					// and lets Persist write a fresh copy.
					File.Delete(PrefFilePath);
				}
				catch (Exception)
				{
					// can't do anything about it
				}
			}

		}

		/// <summary>
		/// Stores current preference values
		/// </summary>
		public void Persist()
		{
			// make sure the directory exists
			if(!Directory.Exists(PrefDirectory))
			{
				Directory.CreateDirectory(PrefDirectory);
			}
			// open & truncate an export file
			using(Stream ostrm = new FileStream(PrefFilePath, FileMode.Create))
			{
				// Failures here are not caught, unlike in Load, and reach the caller.
				DataContractSerializer f = new DataContractSerializer(typeof(PrefHolder));
				f.WriteObject(ostrm, _ph);
			}
		}
	}
}
