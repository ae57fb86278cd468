using System;
using System.Collections;
using System.Windows.Forms;

namespace FindIt.Results
{
	/// <summary>
	/// Sorts the results list by one column: File and Location by their text, Date by the found
	/// item's date.
	/// </summary>
	public class ColumnSorter : IComparer
	{
		private const int DATE_COLUMN = 1;

		private int _currentColumn;

		public int CurrentColumn
		{
			get { return _currentColumn; }
			set { _currentColumn = value; }
		}

		public int Compare(object x, object y)
		{
			ListViewItem lviX = (ListViewItem) x;
			ListViewItem lviY = (ListViewItem) y;
			if (_currentColumn == DATE_COLUMN)
			{
				// The column shows only the short date, so its text neither orders by date nor
				// separates two files of one day.
				SearchItem itemX = (SearchItem) lviX.Tag;
				SearchItem itemY = (SearchItem) lviY.Tag;
				return DateTime.Compare(itemX.DateCreated, itemY.DateCreated);
			}
			return String.Compare(lviX.SubItems[_currentColumn].Text, lviY.SubItems[_currentColumn].Text, true);
		}
	}
}
