/*
 * Pairs a search item with a thumbnail and a selection flag; the search item is fixed by the
 * constructor, while the thumbnail starts as null and the flag as false, both settable afterwards.
 */
using System.Drawing;

namespace FindIt.Results
{
	/// <summary>
	/// Summary description for Results_Item.
	/// </summary>
	public class ResultsItem
	{
        private SearchItem       _searchItem;
        private Image           _image;
        private bool            _selected;

		public SearchItem SearchItem
		{
			get { return _searchItem; }
		}
		
        public Image Thumbnail
		{
			get { return _image; }
			set { _image = value; }
		}
		
        public bool Selected
		{
			get { return _selected; }
			set { _selected = value; }
		}

        public ResultsItem( SearchItem searchItem )
		{
            _searchItem = searchItem;
			_image = null;
			_selected = false;
		}		
	}
}
