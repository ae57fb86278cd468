using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;

namespace FindIt
{
	/// <summary>
	/// Singleton that runs one file search at a time on a background thread and reports through
	/// DelegateHandler.
	/// </summary>
	public class WMIAccess 
	{		
		private ArrayList _driveInfoList;
		private Hashtable _mediaList;

		private string _searchDir;
		private string _searchText;
		private SearchFlags _flags;
		
		private Thread _curThread;
		/// <summary>
		/// CancelSearch only sets this flag. The search stops at its next check, not at once.
		/// </summary>
		private bool _cancelSearch; 
		private bool _isBusy;

		private SearchFlags _mediaMode;

		private static WMIAccess _instance = null;
		
		public Hashtable MediaList
		{
			get { return _mediaList; }
		}

		public void CancelSearch()
		{
			_cancelSearch = true;
		}

		public SearchFlags MediaMode
		{
			get { return _mediaMode; }
			set { _mediaMode = value; }
		}

		public bool IsBusy
		{
			get { return _isBusy; }
		}

		private class DriveInfo {
			internal string Name;
			internal long Size;
			internal long Freespace;

			internal DriveInfo(string name, long size, long freespace) {
				Name = name;
				Size = size;
				Freespace = freespace;
			}
		}

		private WMIAccess() {
			_driveInfoList = new ArrayList();
			_mediaList = new Hashtable();
			 
			// default media mode
			_mediaMode = SearchFlags.Image;

			// Only these four types have result lists; indexing with None or Custom yields null.
			_mediaList.Add(SearchFlags.Video,	new SearchResultsVideo());
			_mediaList.Add(SearchFlags.Audio,	new SearchResultsAudio());
			_mediaList.Add(SearchFlags.Image,	new SearchResultsImage());
			_mediaList.Add(SearchFlags.Text,	new SearchResultsText());


			_isBusy = false;
			_cancelSearch = false;
		}

		static WMIAccess() { 
			_instance = new WMIAccess(); 
		}
 
		public static WMIAccess Instance { 
			get { return _instance; }
		}

		public void SearchActiveDrives(SearchFilterArgs e) {
			// A search still running is cancelled, and the new one's values are set only once it
			// has ended, so it reads none of them.
			_cancelSearch = true;

			// Wait for existing thread to finish
			if (_curThread != null) {
				if (_curThread.IsAlive) {
					_curThread.Join();
				}
			}

			_flags = e.Flags;
			_searchText = e.SearchText;
			_searchDir = e.SearchDir;
			_cancelSearch = false;

			// Busy from here, so a caller that checks IsBusy right after this call sees the search
			_isBusy = true;

			// Launch new thread
			_curThread = new Thread(new ThreadStart(searchAsync));
			// Below-normal priority keeps a long drive walk from starving the UI thread.
			_curThread.Priority = ThreadPriority.BelowNormal;
			_curThread.Start();
		}

		private void searchAsync() {
			// IsBusy stays true until the end notification has been raised.
			_isBusy = true;

			// Raise search started notification
			DelegateHandler.Instance.StartSearchNotify(this);

			// Every type's list is cleared, whatever type is searched.
			clearMedia();

			// Empty SearchDir means My Documents first, then every drive. The My Documents path
			// means only that folder. Any other path is searched alone. The comparison is exact
			// and case-sensitive.
			if (_searchDir == Environment.GetFolderPath(Environment.SpecialFolder.Personal) || _searchDir == string.Empty) {
				// A quick search, only look in My Documents

				string directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

				dirSearch(directory, false);

				// Don't continue search if user specified a custom search directory
				if (_searchDir == string.Empty) {

					string[] partitions = Directory.GetLogicalDrives();
				
					foreach (string partition in partitions) {
						// Drives that do not exist, such as empty removable drives, are skipped.
						// The drive walk passes true so My Documents is not searched twice.
						if (Directory.Exists(partition)) {
							try {
								//_cancelSearch is set to true when the running
								//thread wants to finish
								if (_cancelSearch) {
									break;
								}

								// Start traversing from root for local and network drives
								dirSearch(partition, true);
							}
							catch (System.IO.IOException) {
								// Ignore exceptions
							}
						}
					}


				}
			}
			else
			{
				dirSearch(_searchDir, false);
			}

			// Raise search ended notification
			DelegateHandler.Instance.EndSearchNotify(this);

			_isBusy = false;
		}

		private void clearMedia()
		{
			foreach (SearchResultsBase srb in _mediaList.Values) {
				srb.Items.Clear();
			}
		}

		/// <summary>
		/// Depth-first: subfolders are walked before this folder's files. Any exception, such as
		/// access denied, abandons the rest of this folder silently, while the parent carries on.
		/// </summary>
		private void dirSearch(string sDir, bool skipSpecialDirectory) 
		{
			try
			{
				// Stop search if cancel flag set
				if (_cancelSearch) {
					return;

				}

				// Don't search Temporary Internet supriously
				string dir = sDir.ToLower();
				// Case-insensitive match anywhere in the path, so every folder beneath one with
				// this phrase is skipped too.
				if (dir.IndexOf("temporary internet") != -1) {
					return;

				}

				// Skip My Documents, already searched on first pass
				string filterDir;
				if (skipSpecialDirectory) {
					filterDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					// Exact string comparison, so the same folder written with different case is
					// not skipped.
					if (sDir == filterDir) {
						return;

					}
				}	

				// Skip hidden and temporary directories
				foreach (string curDir in Directory.GetDirectories(sDir)) {
					DirectoryInfo info = new DirectoryInfo(curDir);
					// Hidden or temporary folders are neither reported nor entered.
					if (((info.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) && ((info.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary)) {
						// Signal found directory
						DelegateHandler.Instance.SearchTaskNotify(this, curDir);

						//_cancelSearch is set to true when the running
						//thread wants to finish
						if (_cancelSearch) {
							// After this break the file loop below still runs and can report one
							// more match before it sees the flag.
							break;
						}

						// Start traversing sub directory
						dirSearch(curDir, skipSpecialDirectory);

					}
				}
				
				ArrayList filterList = MediaFilterInfo.GetFilterExtention(_flags);
				foreach (string curExt in filterList) {

					// Each filter entry is prefixed with "*". A three-character extension pattern
					// also matches longer extensions that begin with it.
					string filter = "*" + curExt;

					foreach (string curFile in Directory.GetFiles(sDir, filter)) {

						// Skip hidden, system, and temporary files
						FileInfo info = new FileInfo(curFile);
						if (((info.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) && ((info.Attributes & FileAttributes.System) != FileAttributes.System) && ((info.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary)) {
							
							// Empty text or "*.*" reports every file of the type.
							if (_searchText.Length > 0 && _searchText != "*.*") {
							
								// check if the match requires to start with a given phrase 
								string tempSearchText = _searchText;

								// Only a leading or trailing "*" is special, and matching uses the
								// lower-cased full path. "*cat.jpg" matches paths ending in
								// cat.jpg, a trailing "*" needs the path's start including the
								// drive, and any other text is a plain substring test.
								if (_searchText.StartsWith("*"))
								{
									tempSearchText = tempSearchText.Substring(1);

									if (info.FullName.ToLower().EndsWith(tempSearchText.ToLower())) 
									{
										SearchItem item = new SearchItem(info.FullName, _flags);
										DelegateHandler.Instance.SearchAddItemNotify(this, item);
									}
								}
								else if (_searchText.EndsWith("*"))
								{
									tempSearchText = tempSearchText.Substring(0, _searchText.Length - 1);

									if (info.FullName.ToLower().StartsWith(tempSearchText.ToLower())) 
									{
										SearchItem item = new SearchItem(info.FullName, _flags);
										DelegateHandler.Instance.SearchAddItemNotify(this, item);
									}
								}
								else
								{
									// substring
									if (info.FullName.ToLower().LastIndexOf(tempSearchText.ToLower()) != -1) 
									{
										SearchItem item = new SearchItem(info.FullName, _flags);
										DelegateHandler.Instance.SearchAddItemNotify(this, item);
									}
								}
							}
							else
							{
								SearchItem item = new SearchItem(info.FullName, _flags);
								DelegateHandler.Instance.SearchAddItemNotify(this, item);
							}
							
							//_cancelSearch is set to true when the running
							//thread wants to finish
							if (_cancelSearch) {
								// Stops right after the current file.
								break;
							}
						}
					}
						
					//_cancelSearch is set to true when the running
					//thread wants to finish
					if (_cancelSearch) {
						break;
					}
				}
			}
			catch (System.Exception)
			{
				// Ignore all exceptions
			}
		}
	}
}
