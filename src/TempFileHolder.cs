/*
 * Keeps one program-wide list of temporary file paths so they can be deleted together, and derives
 * names that step around files already on disk. The static constructor creates the single instance
 * before Instance is first read.
 */
using System;
using System.Collections;
using System.IO;

namespace FindIt
{
	public class TempFileHolder 
	{
		private ArrayList _files;

		private static TempFileHolder _instance = null;

		private TempFileHolder() {
			_files = new ArrayList();
		}

		static TempFileHolder() { 
			_instance = new TempFileHolder(); 
		}
 
		public static TempFileHolder Instance { 
			get { return _instance; }
		}

		public void AddFile(string filepath) {
			_files.Add(filepath);		
		}

		public string CreateTempFileName(string filepath) {
			// first temp filename
			string tempFilepath = filepath;

			// Stops on a name that is free or already in the list; if C:\a\x.jpg exists,
			// x_temp.jpg is tried next, then x_temp_temp.jpg.
			while(!IsFileInList(tempFilepath) && File.Exists(tempFilepath)) {
				FileInfo info = new FileInfo(tempFilepath);
				string filename = info.Name;
				string ext = info.Extension;
				int index = filename.LastIndexOf(ext);
				string newFilename = filename.Substring(0, index);
				newFilename += "_temp";
				newFilename += ext;

				tempFilepath = Path.Combine(info.DirectoryName, newFilename);
			}
			
			return tempFilepath;
		}

		private bool IsFileInList(string filepath) {
			bool isInList = false;
			foreach(string s in _files) {
				if (s.ToLower() == filepath.ToLower()) {
					isInList = true;
					break;
				}
			}
			
			return isInList;
		}

		public void DeleteFiles() {
			foreach (string filepath in _files) {
				try	{
					if (File.Exists(filepath)) {
						File.Delete(filepath);
					}
				}
				catch (System.IO.IOException) {
					// Ignore exceptions
				}
			}
			// Paths whose deletion threw are dropped too and not retried.
			_files.Clear();
		}
	}
}
