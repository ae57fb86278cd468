using System.Collections;

namespace FindIt
{
	/// <summary>
	/// The file extensions searched for each media type.
	/// </summary>
	public class MediaFilterInfo
	{
		/// <summary>
		/// Extensions with their dot. A three-letter pattern also finds the longer extensions that
		/// begin with it (".tif" finds ".tiff"), so those are not listed again.
		/// </summary>
		public static ArrayList GetFilterExtention(SearchFlags type)
		{
			ArrayList extensions = new ArrayList();
			switch (type)
			{
				case SearchFlags.Image:
					extensions.AddRange(new string[] { ".jpg", ".jpeg", ".gif", ".png", ".bmp", ".tif" });
					break;
				case SearchFlags.Video:
					extensions.AddRange(new string[] { ".avi", ".mpg", ".mpeg", ".wmv", ".mov" });
					break;
				case SearchFlags.Audio:
					extensions.AddRange(new string[] { ".mp3", ".wav", ".wma", ".mid" });
					break;
				case SearchFlags.Text:
					extensions.AddRange(new string[] { ".txt", ".rtf", ".doc" });
					break;
			}
			return extensions;
		}
	}
}
