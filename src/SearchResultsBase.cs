using System.Collections;

namespace FindIt
{
	/// <summary>
	/// Holds the items found for one media type; FlagType records which type.
	/// </summary>
	public class SearchResultsBase
	{	
		protected SearchFlags _flagType;
		protected ArrayList _items;
		
		public SearchFlags FlagType { get { return _flagType; } }
		public ArrayList Items  { get { return _items; } }

		public SearchResultsBase(SearchFlags flagType)	{
			_flagType = flagType;
			// The list is created once; WMIAccess clears it instead of replacing it, so references
			// to Items stay valid.
			_items = new ArrayList();
		}
	}


	/// <summary>
	/// Contains results for image search
	/// </summary>
	public class SearchResultsImage : SearchResultsBase
	{
		public SearchResultsImage() : base(SearchFlags.Image)
		{ }
	}

	/// <summary>
	/// Contains results for text search
	/// </summary>
	public class SearchResultsText : SearchResultsBase
	{
		public SearchResultsText() : base(SearchFlags.Text)
		{ }
	}

	/// <summary>
	/// Contains results for  audio search
	/// </summary>
	public class SearchResultsAudio : SearchResultsBase
	{
		public SearchResultsAudio() : base(SearchFlags.Audio)
		{ }
	}

	/// <summary>
	/// Contains results for video search
	/// </summary>
	public class SearchResultsVideo : SearchResultsBase
	{
		public SearchResultsVideo() : base(SearchFlags.Video)
		{ }
	}

	/// <summary>
	/// Contains results for custom search
	/// </summary>
	public class SearchResultsCustom : SearchResultsBase
	{
		public SearchResultsCustom() : base(SearchFlags.Custom)
		{ }
	}
}
