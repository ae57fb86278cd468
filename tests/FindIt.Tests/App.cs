using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FindIt;
using Xunit;

// The program's singletons (DelegateHandler, Prefs, WMIAccess) are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FindIt.Tests
{
	[CollectionDefinition("App")]
	public class AppCollection : ICollectionFixture<AppCollection.CleanUpAtEnd>
	{
		public class CleanUpAtEnd : IDisposable
		{
			public void Dispose()
			{
				App.CleanUp();
			}
		}
	}

	/// <summary>
	/// Starts the program once for every test, as FindItMainForm.Main does, on a UI thread of its
	/// own, answers the licence prompt with demo mode, and drives the window from the test thread.
	/// </summary>
	public static class App
	{
		public static readonly string Dir = Path.Combine(Path.GetTempPath(), "FindIt.Tests." + Guid.NewGuid().ToString("N"));
		public static readonly Size SavedSize = new Size(700, 580);
		public static readonly Point SavedLocation = new Point(40, 30);
		public static Rectangle StartBounds;
		private static FindItMainForm _form;
		private static bool _starting;
		private static Thread _ui;

		public static FindItMainForm Form
		{
			get
			{
				lock (Dir)
				{
					if (_form == null)
						start();
				}
				return _form;
			}
		}

		/// <summary>
		/// Lambdas that run on the UI thread here read _form, never Form: the test thread holds
		/// the lock until the start is done.
		/// </summary>
		private static void start()
		{
			_starting = true;
			// Preferences of this run only, saved as a previous run would have left them
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
			Prefs.Instance.AppSize = SavedSize;
			Prefs.Instance.AppLocation = SavedLocation;
			Prefs.Instance.Persist();

			_ui = new Thread(() => typeof(FindItMainForm)
				.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
			_ui.SetApartmentState(ApartmentState.STA);
			_ui.IsBackground = true;
			_ui.Start();

			Form prompt = WaitForPrompt();
			_form = (FindItMainForm) WaitForForm(f => f is FindItMainForm);
			Click(prompt, "Yes");
			WaitFor(() => _form.Text.EndsWith("DEMO"));
			StartBounds = UI(() => _form.Bounds);
			_starting = false;
		}

		/// <summary>
		/// The licence stand-in's prompt.
		/// </summary>
		public static Form WaitForPrompt()
		{
			return WaitForForm(f => f.Text == "Picture To Go™" && !(f is FindItMainForm));
		}

		public static T UI<T>(Func<T> func)
		{
			return (T) (_form ?? Form).Invoke(func);
		}

		public static void UI(Action action)
		{
			(_form ?? Form).Invoke(action);
		}

		public static T Field<T>(object owner, string name)
		{
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null)
					return (T) f.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>
		/// Calls a private handler on the UI thread.
		/// </summary>
		public static object Call(object owner, string method, params object[] args)
		{
			MethodInfo m = owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			return UI(() => m.Invoke(owner, args));
		}

		/// <summary>
		/// Calls a private handler that opens a modal dialog: the UI thread stays in that dialog's
		/// loop, so this returns at once.
		/// </summary>
		public static void Post(object owner, string method, params object[] args)
		{
			MethodInfo m = owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			Form.BeginInvoke((Action) (() => m.Invoke(owner, args)));
		}

		public static void WaitFor(Func<bool> condition, int seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!(_starting && _form == null ? condition() : UI(condition)))
			{
				if (DateTime.Now > end)
					throw new TimeoutException("The condition was not met in " + seconds + " s; open: "
						+ string.Join(", ", OpenForms().Select(f => f.GetType().Name + " " + f.Text + " " + f.Visible)));
				Thread.Sleep(50);
			}
		}

		public static Form WaitForForm(Func<Form, bool> match)
		{
			Form found = null;
			WaitFor(() => (found = OpenForms().FirstOrDefault(f => f.Visible && match(f))) != null);
			return found;
		}

		public static Form[] OpenForms()
		{
			try
			{
				return Application.OpenForms.Cast<Form>().ToArray();
			}
			catch (InvalidOperationException)
			{
				// changed while read from this thread
				return new Form[0];
			}
		}

		/// <summary>
		/// Clicks a dialog's button by its text, as the user would.
		/// </summary>
		public static void Click(Form dialog, string text)
		{
			dialog.BeginInvoke((Action) (() => dialog.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick()));
		}

		/// <summary>
		/// Searches a folder through the search panel and waits until the results are in.
		/// </summary>
		public static string Search(string folder, string text)
		{
			Control search = Field<Control>(Form, "searchControl1");
			UI(() =>
			{
				Field<RadioButton>(search, "rbCustom").Checked = true;
				Field<TextBox>(search, "txtFolder").Text = folder;
				Field<TextBox>(search, "txtSearch").Text = text;
			});
			ManualResetEvent ended = new ManualResetEvent(false);
			EndSearchDelegate end = sender => ended.Set();
			DelegateHandler.Instance.EndSearch += end;
			Call(search, "StartSearch");
			bool done = ended.WaitOne(20000);
			DelegateHandler.Instance.EndSearch -= end;
			Assert.True(done, "The search did not end");
			// The panels take the results in on the UI thread
			WaitFor(() => Field<Button>(search, "btnSearch").Text == "Search");
			return UI(() => Field<Label>(Results, "lblResultsCount").Text);
		}

		/// <summary>
		/// After the last test the program closes, which deletes its temporary pictures, and then
		/// this run's folder goes: the viewer still shows pictures from it until then.
		/// </summary>
		public static void CleanUp()
		{
			if (_form != null)
			{
				UI(() => _form.Close());
				_ui.Join(10000);
			}
			Directory.Delete(Dir, true);
		}

		public static Control Results { get { return Field<Control>(Form, "resultsControl1"); } }
		public static Control Preview { get { return Field<Control>(Form, "previewControl1"); } }
		public static ListView List { get { return Field<ListView>(Results, "lvResults"); } }

		public static string[] ListedNames()
		{
			return UI(() => List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
		}

		/// <summary>
		/// Selects the results by file name, as clicks in the list would.
		/// </summary>
		public static void Select(params string[] names)
		{
			UI(() =>
			{
				List.SelectedItems.Clear();
				foreach (ListViewItem lvi in List.Items)
					lvi.Selected = names.Contains(lvi.Text);
			});
		}

		/// <summary>
		/// A new folder of this run, with a picture of the given size for each name.
		/// </summary>
		public static string Pictures(string folder, int width, int height, params string[] names)
		{
			string dir = Path.Combine(Dir, folder);
			Directory.CreateDirectory(dir);
			foreach (string name in names)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, name)));
				using (Bitmap b = new Bitmap(width, height))
				{
					using (Graphics g = Graphics.FromImage(b))
					{
						g.Clear(Color.SteelBlue);
						g.FillRectangle(Brushes.Red, 0, 0, width, height / 4);
					}
					b.Save(Path.Combine(dir, name), name.EndsWith(".png") ? ImageFormat.Png : ImageFormat.Jpeg);
				}
			}
			return dir;
		}
	}
}
