using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace FindIt
{
	/// <summary>
	/// Drag data for search results; image items may be swapped for processed temporary copies when
	/// the drop target asks for FileDrop.
	/// </summary>
	public class SearchDataObject : DataObject {
		private ArrayList _items;
		private bool _hasImage;

		public SearchDataObject() {
		}

		public void SetCustomData(ArrayList items) {
			_items = items;

			ArrayList filepaths = new ArrayList();
			foreach (SearchItem item in items)
			{
				// Check if any item is an image
				if ( item.MediaType == SearchFlags.Image)
				{
					// A single image in the selection makes GetData process every item, not only
					// the images.
					_hasImage = true;
				}

				// Storing file paths for multiple selection items
				filepaths.Add(item.Filepath);
			}

			// Set the drag and drop data in the standard format
			// in case the data is being dropped elsewhere
			string[] files = (string[])filepaths.ToArray(typeof(string));
			// Original paths are set now so FileDrop is advertised before GetData runs.
			this.SetData(DataFormats.FileDrop, files);
		}

		public override object GetData(string type, bool autoConvert) {
			if (DataFormats.FileDrop == type) {
				// drag and drop actually uses GetData
				// we'll get the files at this time to cope with potential
				// clipboard cleanup
				
				// if one of new files is an image and
				// an autoresize option is on resize the image
				
				ArrayList filepaths = new ArrayList();
				if (_hasImage) {
					// do resizing, all items need to be resized if an
					// image is found

					foreach (SearchItem item in _items)
					{
						string filepath = item.Filepath;

						// Image resizing
						if (Prefs.Instance.AutoResizeImageOn)
						{
							Size newSize = Prefs.Instance.AutoResizeImageSize;
							// The processed file is copied back under the item's own file name, in
							// the processed file's folder, so the dropped file keeps its original
							// name.
							filepath = CommonUtils.ProcessImage(
								filepath, newSize.Width, newSize.Height, item.RotateAngle);

							FileInfo fileinfo = new FileInfo(filepath);
							string path = fileinfo.DirectoryName;
							string copytoFilename = Path.Combine(path, item.Filename);
						
							// Overwrite is allowed, so an earlier copy with the same name is
							// replaced.
							File.Copy(filepath, copytoFilename, true);

							// Temporary files are stored here
							TempFileHolder.Instance.AddFile(copytoFilename);
							filepath = copytoFilename;
						}
						else if (item.RotateAngle != 0)
						{
							// just rotate the image
							filepath = CommonUtils.ProcessImage(
								filepath, 100000, 100000, item.RotateAngle);

							// Same copy-back as the resize branch, applied to the rotated result.
							FileInfo fileinfo = new FileInfo(filepath);
							string path = fileinfo.DirectoryName;
							string copytoFilename = Path.Combine(path, item.Filename);
						
							File.Copy(filepath, copytoFilename, true);

							TempFileHolder.Instance.AddFile(copytoFilename);
							filepath = copytoFilename;
						}
						
						filepaths.Add(filepath);
					}
				}
				else
				{
					// Storing file paths for multiple selection items
					foreach (SearchItem item in _items)
					{
						filepaths.Add(item.Filepath);
					}
				}

				string[] files = (string[])filepaths.ToArray(typeof(string));
				// Set the drag and drop data in the standard format
				// in case the data is being dropped elsewhere
				if (files.Length > 0)
				{
					// With no items, FileDrop keeps the value set by SetCustomData.
					this.SetData(DataFormats.FileDrop, files);
				}
			}

			return base.GetData (type, autoConvert);
		}
	}
}
