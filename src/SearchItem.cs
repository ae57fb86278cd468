/*
 * Describes one file found by a search: path and media type are fixed when it is built, while
 * comment, rotation, thumbnail, selection, list index, pixel size and date taken are set
 * afterwards by other code. Filename, Path, Size and DateCreated build a fresh FileInfo on every
 * read, so they follow the file on disk rather than a stored copy.
 */
using System;
using System.Drawing;
using System.IO;

namespace FindIt
{
	/// <summary>
	/// This class stores information about each file that's found during a search
	/// </summary>
	public class SearchItem
	{
		private string _filepath;
		private string _comment;
		private SearchFlags _mediaType;
		private int _rotateAngle;
		private Image _thumbnail;
		private bool _selected;
		private int _index;
		private int _width;
		private int _height;
		private string _dateTaken;

		public string Filepath { get { return _filepath; } }
		public string Comment 
		{
			get { return _comment; }
			set { _comment= value; }
		}
		public int RotateAngle
		{
			get { return _rotateAngle; }
			set { _rotateAngle = value; }
		}

		public string Filename 
		{ 
			get 
			{ 
				FileInfo info = new FileInfo(_filepath);
				return info.Name;
			} 
		}
		public string Path 
		{ 
			get 
			{ 
				FileInfo info = new FileInfo(_filepath);
				return info.DirectoryName;
			}
		}
		public long Size
		{
			get 
			{ 
				// Length throws FileNotFoundException if the file has been removed since it was
				// found.
				FileInfo info = new FileInfo(_filepath);
				return info.Length;
			} 

		}
		public DateTime DateCreated
		{
			get 
			{ 
				FileInfo info = new FileInfo(_filepath);
				return info.CreationTime;
			} 
		}
		public SearchFlags MediaType
		{
			get { return _mediaType; }
		}

		public Image ThumbNail
		{
			get { return _thumbnail; }
			set { _thumbnail = value; }
		}

		public bool Selected
		{
			get { return _selected; }
			set { _selected = value; }
		}
		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}
		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}
		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}
		public string DateTaken
		{
			get { return _dateTaken; }
			set { _dateTaken = value; }
		}


		public SearchItem(string filepath, SearchFlags mediaType)
		{
			_filepath = filepath;
			_mediaType = mediaType;			
			_comment = string.Empty;
			_rotateAngle = 0;
			_thumbnail = null;
			_selected = false;
			// -1 marks index, width and height as not yet assigned.
			_index = -1;
			_width = -1;
			_height = -1;
			_dateTaken = string.Empty;
		}

		/// <summary>
		/// Lists that display the item show only its name, e.g. photo.jpg for C:\pics\photo.jpg.
		/// </summary>
		public override string ToString() {
			return Filename;
		}
	}
}
