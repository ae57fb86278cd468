/*
 * Declares the shared vocabulary of the search program: which media kinds a search covers, where
 * it looks, how large e-mailed images are, and the delegate signatures through which its parts
 * announce search progress, results, selection and viewer changes.
 */
namespace FindIt
{
	/// <summary>
	/// Each member after None is its own bit, so kinds combine with bitwise OR: Video | Image gives
	/// 0x05, and ANDing a value with a member tests whether that kind is included.
	/// </summary>
	public enum SearchFlags {
		None	= 0,
		Video	= 0x01,
		Audio	= 0x02,
		Image	= 0x04,
		Text	= 0x08,
		Custom	= 0x10,
	}

	public enum SearchDirectoryMode {
		MyDocumentsOnly,
		All,
		Custom,
	}

	public enum ImageEmailQuality {
		Thumbnail,
		Internet,
		Original,
	}

	#region Delegates
	public delegate void StartSearchDelegate(object sender);
	public delegate void SearchTaskDelegate(object sender, string task);
	public delegate void EndSearchDelegate(object sender);
	public delegate void SearchAddItemDelegate(object sender, SearchItem item);
	public delegate void ResultsFindDelegate(object sender);
	public delegate void ResultsViewDelegate(object sender);
	public delegate void ResultsEmailDelegate(object sender);
	public delegate void SendEmailDelegate(object sender);
	public delegate void CopyToClipboardDelegate(object sender);
	public delegate void SearchFilterChangeDelegate(object sender, SearchFilterArgs e);
	public delegate void SelectionChangedDelegate(object sender, bool enable);
	public delegate void AutoResizeChangedDelegate(object sender);
	public delegate void MediaModeChangeDelegate(object sender);
	public delegate void ViewerChangeItemDelegate(object sender, SearchItem item);
	public delegate void KeyDownUpDownDelegate(object sender, bool keyUp);
	public delegate void KeyDownLeftRightDelegate(object sender, bool keyLeft);	
	public delegate void CloseProgramDelegate(object sender);
	/// <summary>
	/// A handler must assign cancel before returning; when several handlers are attached, the
	/// caller sees the value set by the last one invoked.
	/// </summary>
	public delegate void ProgressDlgUpdateDelegate(object sender, string task, int percentComplete, out bool cancel);
	public delegate void ProgressDlgIncrTaskDelegate(object sender);
	public delegate void ProgressDlgGetCancelDelegate(object sender, out bool cancel);
	public delegate void ProgressDlgHideDelegate(object sender);
	public delegate void UpdateThumbnailDelegate(object sender);
	public delegate void ViewThumbnailDoneDelegate(object sender);
	public delegate void ResultsToViewerSelectionDelegate(object sender, System.Collections.ArrayList arrSelItems);
	public delegate void ViewerToResultsSelectionDelegate(object sender, System.Collections.ArrayList arrSelItems);
	public delegate void SetActiveControlDelegate(object sender);
	#endregion

}
