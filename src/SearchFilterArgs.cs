using System;

namespace FindIt
{
	/// <summary>
	/// What to search for: the media type, the text the path must match, and where to look (an
	/// empty SearchDir means every drive).
	/// </summary>
	public class SearchFilterArgs : EventArgs
	{
		private SearchFlags _flags;
		private string _searchText;
		private string _searchDir;

		public SearchFlags Flags { get { return _flags; } }
		public string SearchText { get { return _searchText; } }
		public string SearchDir { get { return _searchDir; } }

		public SearchFilterArgs(SearchFlags flags, string searchText, string searchDir)
		{
			_flags = flags;
			_searchText = searchText;
			_searchDir = searchDir;
		}
	}
}
