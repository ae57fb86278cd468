/*
 * A picture preview panel that shows either one picture at full size or a scrolling grid of
 * thumbnails for the current search results. Search events from DelegateHandler fill a Hashtable
 * of results keyed by arrival index, and a background thread makes thumbnails for the rows in
 * view. A one-second timer, started by scrolling, resizing and search start, keeps restarting that
 * thread until a tick finds no pass at work. Selection is held as a list of indexes and mirrored
 * to and from the results list through DelegateHandler notifications. The mode lives in
 * Prefs.Instance.ViewerMode, and adjustPreviewControl moves the inner scroll control and swaps the
 * button images each time it changes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using System.Threading;
using TalviLia.WinForms;
using System.Drawing.Drawing2D;
using System.Resources;

using Microsoft.Win32;

namespace FindIt.Preview
{
	/// <summary>
	/// Summary description for Preview.
	/// </summary>
	public partial class PreviewControl : System.Windows.Forms.UserControl
	{
		#region Constants

		/// <summary>
		/// Each thumbnail sits in a 60 x 60 box placed 10 px into its 80 x 80 grid cell.
		/// </summary>
		int THUMB_WIDTH = 60;
		int THUMB_HEIGHT = 60;
        int THUMB_SPACE = 10;
        /// <summary>
        /// Cell size drives painting, hit testing, the visible range and the scroll height alike.
        /// </summary>
        int CELL_WIDTH = 80;
        int CELL_HEIGHT = 80;
		#endregion

		#region Variables

		private int _searchRightBorder;

		private SearchItem _item;
		private Image _image;
		private int _imageWidth, _imageHeight;
		/// <summary>
		/// Keys are ints 0..Count-1 handed out in arrival order by handleSearchAddItem; values are
		/// SearchItem. The grid math relies on the keys being contiguous.
		/// </summary>
		private Hashtable _thumbNails;

		/// <summary>
		/// Scroll offset as a positive pixel count, restored when thumbnail view is shown again.
		/// </summary>
		private int _thumbNailFocus;
		private int _scrollHeight;
		/// <summary>
		/// Grid layout from resizeThumbnails; the column count is 0 until that method first runs
		/// with at least one item and a positive width.
		/// </summary>
		private int _cellWidthCount, _cellHeightCount;
		/// <summary>
		/// Indexes into _thumbNails; every index listed here has its item's Selected flag set.
		/// </summary>
		private ArrayList _selectedItems;
		private int _selStart;
		private int _selEnd;
		/// <summary>
		/// Focus index moved by the arrow keys and read by the full-view button and double click;
		/// -1 means no focus yet.
		/// </summary>
		private int _selCurrent;
		private int _selAnchor;

		/// <summary>
		/// Mouse-down point; a left-button move of more than 40 px from it on either axis starts a
		/// drag.
		/// </summary>
		private Point _startSelPoint;

		private Thread _thumbThread;
		/// <summary>
		/// Polled by the worker between thumbnails so that a Join on it returns soon after this is
		/// set.
		/// </summary>
		private bool _cancelThread;
		/// <summary>
		/// While false the worker keeps looping even when a pass makes no new thumbnails, because
		/// new results may still arrive.
		/// </summary>
		private bool _searchDone;
		/// <summary>
		/// Set true by the worker as it starts and false as it ends; StartThumbnailThread leaves a
		/// busy worker alone.
		/// </summary>
		private bool _isBusy;

		private PreviewScrollControl previewScrollControl1;
		private TalviLia.WinForms.ImageButton btnRotateClockwise;
		private System.Windows.Forms.ToolTip toolTipViewer;
		private TalviLia.WinForms.ImageButton btnRotateCounterClockwise;
		private CustomButton btnThumbnailView;
		private CustomButton btnFullView;
		/// <summary>
		/// SynchronizingObject is this control, so Elapsed runs on the UI thread and may touch
		/// controls.
		/// </summary>
		private System.Timers.Timer timerPostVertScroll;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Properties

		[Category("Findit.Preview"),
        Description("Right border for column resizing")]
		public int SearchRightBorder
		{
			get {return _searchRightBorder;}
			set {_searchRightBorder = value;}
		}
		#endregion

		public PreviewControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Double buffering with all painting in WM_PAINT keeps the hand-drawn frame from
			// flickering; ResizeRedraw repaints it whole on every resize.
			this.SetStyle(ControlStyles.DoubleBuffer |
				ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint,
				true);

			_item = null;
			_image = null;
			_imageWidth = 0;
			_imageHeight = 0;
			_thumbNails = new Hashtable();

			_selectedItems = new ArrayList();
			_thumbNailFocus = 0;

			_thumbThread = null;
			_cancelThread = false;
			// With no search running, a worker started now ends after its first pass that makes no
			// thumbnail.
			_searchDone = true;
			_isBusy = false;

			// -1 marks no selection range or focus yet.
			_selStart = -1;
			_selEnd = -1;
			_selCurrent = -1;
			_selAnchor = -1;

			// Rotation is enabled only once handleViewerChange has loaded a picture.
			btnRotateClockwise.Enabled = false;
			btnRotateCounterClockwise.Enabled = false;

            // Register for search events
            DelegateHandler.Instance.ViewerChangeItem += new ViewerChangeItemDelegate(handleViewerChange);
            // Search events feed the thumbnail table, and results-list events drive the full-size
            // picture and the selection.
            DelegateHandler.Instance.StartSearch += new StartSearchDelegate(handleSearchStart);
            DelegateHandler.Instance.SearchAddItem += new SearchAddItemDelegate(handleSearchAddItem);
            DelegateHandler.Instance.EndSearch += new EndSearchDelegate(handleSearchFinish);
            DelegateHandler.Instance.ViewThumbnailDone += new ViewThumbnailDoneDelegate(handleViewerThumbnailDone);
            DelegateHandler.Instance.UpdateThumbnail += new UpdateThumbnailDelegate(handleViewerThumbCreate);
            DelegateHandler.Instance.CloseProgram += new CloseProgramDelegate(handleCloseProgram);
            DelegateHandler.Instance.ResultsToViewerSelection += new ResultsToViewerSelectionDelegate(handleResultsSelectionChange);
            // The scroll control raises its own events for the arrow keys and the wheel.
            previewScrollControl1.KeyDownLeftRight += new KeyDownLeftRightDelegate(handleKeyLeftRight);
            previewScrollControl1.KeyDownUpDown += new KeyDownUpDownDelegate(handleKeyUpDown);
            previewScrollControl1.MouseWheel += new MouseEventHandler(handleMouseWheel);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are released here; the thumbnail thread is stopped by
			// handleCloseProgram.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PreviewControl));
            this.previewScrollControl1 = new PreviewScrollControl();
            this.btnRotateClockwise = new TalviLia.WinForms.ImageButton();
            this.btnRotateCounterClockwise = new TalviLia.WinForms.ImageButton();
            this.toolTipViewer = new System.Windows.Forms.ToolTip(this.components);
            this.btnThumbnailView = new CustomButton();
            this.btnFullView = new CustomButton();
            this.timerPostVertScroll = new System.Timers.Timer();
            ((System.ComponentModel.ISupportInitialize)(this.timerPostVertScroll)).BeginInit();
            this.SuspendLayout();
            // 
            // previewScrollControl1
            // 
            this.previewScrollControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.previewScrollControl1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
            this.previewScrollControl1.Location = new System.Drawing.Point(16, 71);
            this.previewScrollControl1.Name = "previewScrollControl1";
            this.previewScrollControl1.Size = new System.Drawing.Size(288, 153);
            this.previewScrollControl1.TabIndex = 0;
            this.previewScrollControl1.Text = "previewScrollControl1";
            this.toolTipViewer.SetToolTip(this.previewScrollControl1, "Drag to copy picture");
            this.previewScrollControl1.Resize += new System.EventHandler(this.previewScrollControl1_Resize);
            this.previewScrollControl1.Paint += new System.Windows.Forms.PaintEventHandler(this.previewScrollControl1_Paint);
            this.previewScrollControl1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.previewScrollControl1_KeyDown);
            this.previewScrollControl1.DoubleClick += new System.EventHandler(this.previewScrollControl1_DoubleClick);
            this.previewScrollControl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.previewScrollControl1_MouseMove);
            this.previewScrollControl1.VertScrollValueChanged += new System.Windows.Forms.ScrollEventHandler(this.previewScrollControl1_VertScrollValueChanged);
            this.previewScrollControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.previewScrollControl1_MouseDown);
            // 
            // btnRotateClockwise
            // 
            this.btnRotateClockwise.AllowDrag = false;
            this.btnRotateClockwise.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRotateClockwise.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(160)), ((System.Byte)(200)));
            this.btnRotateClockwise.Checked = false;
            this.btnRotateClockwise.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRotateClockwise.Location = new System.Drawing.Point(24, 228);
            this.btnRotateClockwise.Name = "btnRotateClockwise";
            this.btnRotateClockwise.NormalDisabledImage = ((System.Drawing.Image)(resources.GetObject("btnRotateClockwise.NormalDisabledImage")));
            this.btnRotateClockwise.NormalEnterImage = ((System.Drawing.Image)(resources.GetObject("btnRotateClockwise.NormalEnterImage")));
            this.btnRotateClockwise.NormalLeaveImage = ((System.Drawing.Image)(resources.GetObject("btnRotateClockwise.NormalLeaveImage")));
            this.btnRotateClockwise.NormalPressImage = ((System.Drawing.Image)(resources.GetObject("btnRotateClockwise.NormalPressImage")));
            this.btnRotateClockwise.Size = new System.Drawing.Size(40, 40);
            this.btnRotateClockwise.TabIndex = 1;
            this.btnRotateClockwise.TabStop = false;
            this.toolTipViewer.SetToolTip(this.btnRotateClockwise, "Rotate picture clockwise");
            this.btnRotateClockwise.Click += new System.EventHandler(this.btnRotateClockwise_Click);
            // 
            // btnRotateCounterClockwise
            // 
            this.btnRotateCounterClockwise.AllowDrag = false;
            this.btnRotateCounterClockwise.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRotateCounterClockwise.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(160)), ((System.Byte)(200)));
            this.btnRotateCounterClockwise.Checked = false;
            this.btnRotateCounterClockwise.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRotateCounterClockwise.Location = new System.Drawing.Point(72, 228);
            this.btnRotateCounterClockwise.Name = "btnRotateCounterClockwise";
            this.btnRotateCounterClockwise.NormalDisabledImage = ((System.Drawing.Image)(resources.GetObject("btnRotateCounterClockwise.NormalDisabledImage")));
            this.btnRotateCounterClockwise.NormalEnterImage = ((System.Drawing.Image)(resources.GetObject("btnRotateCounterClockwise.NormalEnterImage")));
            this.btnRotateCounterClockwise.NormalLeaveImage = ((System.Drawing.Image)(resources.GetObject("btnRotateCounterClockwise.NormalLeaveImage")));
            this.btnRotateCounterClockwise.NormalPressImage = ((System.Drawing.Image)(resources.GetObject("btnRotateCounterClockwise.NormalPressImage")));
            this.btnRotateCounterClockwise.Size = new System.Drawing.Size(40, 40);
            this.btnRotateCounterClockwise.TabIndex = 2;
            this.btnRotateCounterClockwise.TabStop = false;
            this.toolTipViewer.SetToolTip(this.btnRotateCounterClockwise, "Rotate picture counter-clockwise");
            this.btnRotateCounterClockwise.Click += new System.EventHandler(this.btnRotateCounterClockwise_Click);
            // 
            // toolTipViewer
            // 
            this.toolTipViewer.AutoPopDelay = 5000;
            this.toolTipViewer.InitialDelay = 500;
            this.toolTipViewer.ReshowDelay = 500;
            // 
            // btnThumbnailView
            // 
            this.btnThumbnailView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnThumbnailView.BackColor = System.Drawing.Color.Brown;
            this.btnThumbnailView.ClickImage = null;
            this.btnThumbnailView.DisabledImage = null;
            this.btnThumbnailView.HighlightImage = ((System.Drawing.Image)(resources.GetObject("btnThumbnailView.HighlightImage")));
            this.btnThumbnailView.Image = ((System.Drawing.Image)(resources.GetObject("btnThumbnailView.Image")));
            this.btnThumbnailView.Location = new System.Drawing.Point(281, 3);
            this.btnThumbnailView.Name = "btnThumbnailView";
            this.btnThumbnailView.Size = new System.Drawing.Size(24, 24);
            this.btnThumbnailView.TabIndex = 3;
            this.toolTipViewer.SetToolTip(this.btnThumbnailView, "Thumbnail View");
            this.btnThumbnailView.Click += new System.EventHandler(this.btnThumbnailView_Click);
            // 
            // btnFullView
            // 
            this.btnFullView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFullView.BackColor = System.Drawing.Color.Brown;
            this.btnFullView.ClickImage = null;
            this.btnFullView.DisabledImage = null;
            this.btnFullView.HighlightImage = ((System.Drawing.Image)(resources.GetObject("btnFullView.HighlightImage")));
            this.btnFullView.Image = ((System.Drawing.Image)(resources.GetObject("btnFullView.Image")));
            this.btnFullView.Location = new System.Drawing.Point(255, 3);
            this.btnFullView.Name = "btnFullView";
            this.btnFullView.Size = new System.Drawing.Size(24, 24);
            this.btnFullView.TabIndex = 4;
            this.toolTipViewer.SetToolTip(this.btnFullView, "Full-Sized View");
            this.btnFullView.Click += new System.EventHandler(this.btnFullView_Click);
            // 
            // timerPostVertScroll
            // 
            this.timerPostVertScroll.AutoReset = false;
            this.timerPostVertScroll.Interval = 1000;
            this.timerPostVertScroll.SynchronizingObject = this;
            this.timerPostVertScroll.Elapsed += new System.Timers.ElapsedEventHandler(this.timerPostVertScroll_Elapsed);
            // 
            // PreviewControl
            // 
            this.Controls.Add(this.btnFullView);
            this.Controls.Add(this.btnThumbnailView);
            this.Controls.Add(this.btnRotateCounterClockwise);
            this.Controls.Add(this.btnRotateClockwise);
            this.Controls.Add(this.previewScrollControl1);
            this.Name = "PreviewControl";
            this.Size = new System.Drawing.Size(320, 272);
            this.Resize += new System.EventHandler(this.PreviewControl_Resize);
            this.Load += new System.EventHandler(this.PreviewControl_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewControl_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.timerPostVertScroll)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion

		#region Resize Methods

		/// <summary>
		/// Fits the picture inside the scroll control with a 10 px margin on each side, keeping its
		/// aspect ratio; smaller pictures keep their own size. Example: 1600 x 1200 (ratio 1.333)
		/// in a 288 x 153 control gives a 268 x 133 box; 268 is more than 133 x 1.333 = 177.3, so
		/// the width shrinks to 177 and the result is 177 x 133.
		/// </summary>
		private void resizeImage()
		{
			float wh_ratio = 256f / 192f;
			if (_image != null)
			{
				// Scaling happens when either side is too large, even if the other fits.
				if ((_image.Width > previewScrollControl1.Width ||
					_image.Height > previewScrollControl1.Height))
				{
					wh_ratio = (float) _image.Width / (float) _image.Height;
					float w = previewScrollControl1.Width;
					float h = previewScrollControl1.Height;
					float b_w = w - 20;
					float b_h = h - 20;
					if (b_w > b_h * wh_ratio)
					{
						b_w = b_h * wh_ratio;
					}
					else if (b_h > b_w / wh_ratio)
					{
						b_h = b_w / wh_ratio;
					}
					_imageWidth = (int) b_w;
					_imageHeight = (int) b_h;
				}
				else
				{
					_imageWidth = _image.Width;
					_imageHeight = _image.Height;
				}				
			}
			// Both controls repaint: the frame shows the picture details and the scroll control
			// shows the picture.
			this.Invalidate();
            previewScrollControl1.Invalidate();
		}

		/// <summary>
		/// With no items or a zero width the previous layout and scroll size are left as they are.
		/// </summary>
		private void resizeThumbnails()
		{
			int count = _thumbNails.Count;
			if (count > 0 && previewScrollControl1.Width > 0)
			{
				// Columns are counted after holding back 16 px, at least one; rows round up.
				// Example: width 288 gives 272 / 80 = 3 columns, and 10 items give (9 / 3) + 1 = 4
				// rows and a scroll height of 320.
				_cellWidthCount = Math.Max(1, (previewScrollControl1.Width - 16) / CELL_WIDTH);
				_cellHeightCount = ((count - 1) / _cellWidthCount) + 1;
				_scrollHeight = _cellHeightCount * CELL_HEIGHT;
				// A width of 0 keeps scrolling vertical only.
				previewScrollControl1.AutoScrollMinSize = 
					new Size(0, _scrollHeight);
			}
		}
		#endregion

		#region Event Handling 

		private void handleViewerChange(object sender, SearchItem item)
		{
			_item = item;
			if (_image != null)
			{
				// The previous bitmap is released before a new one replaces it.
				_image.Dispose();
			}
			_image = null;
			if (Prefs.Instance.ViewerMode == ViewerModeType.Full)
			{
				try
				{
					// Only full view loads the picture, with the item's stored rotation applied;
					// in thumbnail view just the item is recorded and the old picture dropped.
					_image = new Bitmap(item.Filepath);
					_image.RotateFlip(CommonUtils.GetRotateFlipType(item.RotateAngle));
					btnRotateClockwise.Enabled = true;
					btnRotateCounterClockwise.Enabled = true;
					previewScrollControl1.Cursor = Cursors.Hand;
				}
				catch (Exception)
				{
					btnRotateClockwise.Enabled = false;
					btnRotateCounterClockwise.Enabled = false;
					previewScrollControl1.Cursor = Cursors.Default;
					_image = null;
				}
				// Runs even after a failed load so the old picture is cleared from the screen.
				resizeImage();
			}
		}

		private void handleSearchStart(object sender)
		{
			// WMIAccess raises this on its search thread; the controls change on the UI thread
			if (InvokeRequired) { BeginInvoke(new StartSearchDelegate(handleSearchStart), sender); return; }
			// Keeps the worker looping while results stream in.
			_searchDone = false;
			// Clearing the table restarts index numbering at 0 for the new search.
			_thumbNails.Clear();
			_selectedItems.Clear();

			_item = null;
			_image = null;
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				resizeThumbnails();
				previewScrollControl1.Invalidate();
				// Stopping and restarting resets the one-second countdown; AutoReset true keeps
				// the timer firing until a tick finds no pass at work.
				if (timerPostVertScroll.Enabled == true)
				{
					timerPostVertScroll.Stop();
					timerPostVertScroll.Enabled = false;
					timerPostVertScroll.Enabled = true;
					timerPostVertScroll.AutoReset = true;
					timerPostVertScroll.Start();
				}
				else
				{
					timerPostVertScroll.Enabled = true;
					timerPostVertScroll.AutoReset = true;
					timerPostVertScroll.Start();
				}
			}
			else
			{
				previewScrollControl1.Invalidate();
				this.Invalidate();
			}
		}

		private void handleSearchAddItem(object sender, SearchItem item)
		{
			if (InvokeRequired) { BeginInvoke(new SearchAddItemDelegate(handleSearchAddItem), sender, item); return; }
			// The item learns its own grid index, which is also its key, so both stay in step.
			item.Index = _thumbNails.Count;
			_thumbNails.Add(item.Index, item);
			// Full view skips layout; adjustPreviewControl recomputes it when thumbnail view
			// returns.
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				resizeThumbnails();
			}
		}

		private void handleSearchFinish (object sender)
		{
			if (InvokeRequired) { BeginInvoke(new EndSearchDelegate(handleSearchFinish), sender); return; }
			_searchDone = true;
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				// The running pass is cancelled, so the wait is for one thumbnail at most, and a
				// new pass makes the rest in the background; with _searchDone now true it exits
				// after a pass that makes no thumbnails.
				if (_thumbThread != null && _thumbThread.IsAlive == true)
				{
					// Allow thumbnail thread to finish
					_cancelThread = true;
					// Blocks the UI thread until the worker sees the cancel flag.
					_thumbThread.Join();      
					_thumbThread = null;
					_isBusy = false;
					StartThumbnailThread();
				}
				// Final layout for the complete result count.
				resizeThumbnails();
			}
			previewScrollControl1.Invalidate();
		}

		private void handleViewerThumbCreate(object sender)
		{
			// Raised on the thumbnail thread; the grid is repainted from the UI thread
			if (InvokeRequired) { BeginInvoke(new UpdateThumbnailDelegate(handleViewerThumbCreate), sender); return; }
			previewScrollControl1.Invalidate();
		}

		private void handleCloseProgram (object sender)
		{
			if (_thumbThread != null && _thumbThread.IsAlive == true)
			{
				// Kill the thumbnail thread
				_cancelThread = true;
				// The wait is bounded at one second so closing is not held up.
				_thumbThread.Join(1000);  // Wait for thread to finish.  Timeout just in case.
				_thumbThread = null;
				// Reset here because the worker may not reach its own reset.
				_isBusy = false;
			}
		}

		/// <summary>
		/// Mirrors the results list selection into the grid; the incoming indexes are the same keys
		/// as _thumbNails. The first selected index becomes the focus and anchor.
		/// </summary>
		private void handleResultsSelectionChange(object sender, ArrayList arrSelItems)
		{
			SearchItem item;

			//Clear old selection
			foreach (int index in _selectedItems)
			{
				item = _thumbNails[index] as SearchItem;
				item.Selected = false;
			}
			_selectedItems.Clear();
			SearchItem selItem;
			if (arrSelItems.Count > 0)
			{
				foreach(int index in arrSelItems)
				{
					selItem = _thumbNails[index] as SearchItem;
					selItem.Selected = true;
					_selectedItems.Add(index);
				}
				_selCurrent = (int) arrSelItems[0];
				_selAnchor = _selCurrent;
				_selStart = _selCurrent;
				_selEnd = _selCurrent;

				if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
				{
					EnsureVisible((int) arrSelItems[0]);
				}
			}
			// With nothing selected the full view shows no picture and no details.
			if (_selectedItems.Count == 0)
			{
				_image = null;
				_item = null;
			}
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				// The scroll made by EnsureVisible can bring new rows into view, so a fresh pass
				// is started.
				StartThumbnailThread();
			}
		}

		private void handleViewerThumbnailDone(object sender)
		{
			if (InvokeRequired) { BeginInvoke(new ViewThumbnailDoneDelegate(handleViewerThumbnailDone), sender); return; }
			// Repaints after the worker finishes so the last thumbnails appear.
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				previewScrollControl1.Invalidate();
			}
		}

		/// <summary>
		/// Moves a single selection one cell left or right, clamped to the first and last item, and
		/// reports it to the results list. Example: with 10 items and focus at 9, Right gives 10,
		/// clamped back to 9; from the initial -1, Left gives -2, clamped to 0.
		/// </summary>
		private void handleKeyLeftRight(object sender, bool keyLeft)
		{
			if (_thumbNails.Count > 0)
			{
				if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
				{
					//Clear old selection
					SearchItem item;
					foreach (int index in _selectedItems)
					{
						item = _thumbNails[index] as SearchItem;
						item.Selected = false;
					}
					_selectedItems.Clear();

					_selCurrent = _selCurrent + (keyLeft ? -1 : +1);
					if (_selCurrent < 0)
					{
						_selCurrent = 0;
					}
					else if (_selCurrent > _thumbNails.Count - 1)
					{
						_selCurrent = _thumbNails.Count - 1;
					}

					_selAnchor = _selCurrent;

					_selectedItems.Add(_selCurrent);
					SearchItem selItem = _thumbNails[_selCurrent] as SearchItem;
					selItem.Selected = true;
					// The results list follows the new selection.
					DelegateHandler.Instance.ViewerToResultsSelectionNotify(this, _selectedItems);

					EnsureVisible(_selCurrent);

					// EnsureVisible may have scrolled, so the worker is restarted for the new
					// rows.
					StartThumbnailThread();
					previewScrollControl1.Invalidate();
				}
			}

		}

		/// <summary>
		/// Moves by a whole row, _cellWidthCount cells, with the same clamping. Example: 3 columns,
		/// 10 items, focus 7: Down gives 10, clamped to 9; focus 1 and Up gives -2, clamped to 0.
		/// </summary>
		private void handleKeyUpDown(object sender, bool keyUp)
		{
			if (_thumbNails.Count > 0)
			{
				if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
				{
					//Clear old selection
					SearchItem item;
					foreach (int index in _selectedItems)
					{
						item = _thumbNails[index] as SearchItem;
						item.Selected = false;
					}
					_selectedItems.Clear();

					_selCurrent = _selCurrent + ((keyUp ? -1 : +1) * _cellWidthCount);
					if (_selCurrent < 0)
					{
						_selCurrent = 0;
					}
					else if (_selCurrent > _thumbNails.Count - 1)
					{
						_selCurrent = _thumbNails.Count - 1;
					}

					_selAnchor = _selCurrent;

					_selectedItems.Add(_selCurrent);
					SearchItem selItem = _thumbNails[_selCurrent] as SearchItem;
					selItem.Selected = true;
					DelegateHandler.Instance.ViewerToResultsSelectionNotify(this, _selectedItems);

					EnsureVisible(_selCurrent);

					StartThumbnailThread();
					previewScrollControl1.Invalidate();
				}
			}
		}

		private void handleMouseWheel(object sender, MouseEventArgs e)
		{
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				StartThumbnailThread();
				// AutoScrollPosition.Y is zero or negative, so it is negated to store a positive
				// offset.
				_thumbNailFocus = -1 * previewScrollControl1.AutoScrollPosition.Y;  
			}
		}
		#endregion

		#region Paint Methods

		/// <summary>
		/// Draws the frame around the scroll control: a rounded panel, a 30 px title bar, dark side
		/// margins, an info strip above the picture and a button strip below it. In full view the
		/// info strip shows the file name, date taken, pixel size and file size.
		/// </summary>
		private void PreviewControl_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Pen pen = new Pen(System.Drawing.Color.Black, 2);
			Pen pen2 = new Pen(System.Drawing.Color.Black, 1);

			SolidBrush bk_brush = new SolidBrush (System.Drawing.Color.FromArgb(100, 100, 110));
			SolidBrush fr_brush = new SolidBrush (System.Drawing.Color.FromArgb(250, 250, 253));
			SolidBrush tl_brush = new SolidBrush (System.Drawing.Color.FromArgb(255, 60, 90, 130));
			SolidBrush tl_item_brush = new SolidBrush (System.Drawing.Color.FromArgb(128, 160, 200));
			SolidBrush rb_brush = new SolidBrush (System.Drawing.Color.White);

			Font title_font = new Font("Trebuchet MS", 12, FontStyle.Bold | FontStyle.Italic);
			Font rb_font = new Font("Trebuchet MS", 9);

			// One pixel is taken off the right and bottom so the border stroke stays inside the
			// client area.
			Rectangle main_area = new Rectangle(0, 0, this.ClientRectangle.Right-1, this.ClientRectangle.Bottom-1);
			GraphicsPath main_area_path = CommonUtils.GetRoundedRectanglePath(main_area, 3);

			e.Graphics.FillPath(fr_brush, main_area_path);
			// Clipping to the rounded path keeps the title fill out of the rounded corners.
			e.Graphics.SetClip(main_area_path);
			e.Graphics.FillRectangle(tl_brush, 0, 0, this.ClientRectangle.Right-1, 30);
			e.Graphics.ResetClip();
			e.Graphics.DrawLine(pen, 0, 30, this.ClientRectangle.Right, 30);

			e.Graphics.FillRectangle(bk_brush, 1, 30, previewScrollControl1.Left-2, this.ClientRectangle.Bottom-32);
			e.Graphics.FillRectangle(bk_brush, previewScrollControl1.Right, 30, this.ClientRectangle.Right-previewScrollControl1.Right-2, this.ClientRectangle.Bottom-32);
			e.Graphics.FillRectangle(tl_item_brush, previewScrollControl1.Left-1, previewScrollControl1.Bottom, previewScrollControl1.Width+1, this.ClientRectangle.Bottom - previewScrollControl1.Bottom-2);

			e.Graphics.DrawLine(pen2, previewScrollControl1.Left-1, 30, previewScrollControl1.Left-1, this.ClientRectangle.Bottom);
			e.Graphics.DrawLine(pen2, previewScrollControl1.Right, 30, previewScrollControl1.Right, this.ClientRectangle.Bottom);
			e.Graphics.DrawLine(pen, previewScrollControl1.Left-1, previewScrollControl1.Bottom, previewScrollControl1.Right, previewScrollControl1.Bottom);

			Rectangle xpInfo = new Rectangle(previewScrollControl1.Left-1, 31, previewScrollControl1.Width+1, previewScrollControl1.Location.Y-31);
			e.Graphics.FillRectangle(tl_item_brush, xpInfo);
			e.Graphics.DrawLine(pen2, previewScrollControl1.Left-1, previewScrollControl1.Location.Y-1, previewScrollControl1.Right, previewScrollControl1.Location.Y-1);

			// The details are drawn only while a picture is loaded; handleViewerChange sets _item
			// before loading it.
			if (_image != null)
			{
				string image_size = _image.Width.ToString() + " x " + _image.Height.ToString();
				SizeF imgSize = e.Graphics.MeasureString(image_size, rb_font);
				e.Graphics.DrawString(image_size, rb_font, rb_brush, xpInfo.Right - imgSize.Width, xpInfo.Top + 5);

				long iSize = _item.Size;
				float fSize = iSize;
				string strSizeType = " Bytes";
				// Thresholds are strict, so exactly 1024 bytes still shows as Bytes. Example:
				// 2,500,000 bytes is above 1,048,576 and gives 2.38, shown as "2.4 MB"; 5,000
				// gives "4.9 KB"; 900 gives "900 Bytes".
				if (iSize > (1024 * 1024))
				{
					fSize = (float) iSize/(1024*1024);
					strSizeType = " MB";
				}
				else if (iSize > 1024)
				{
					fSize = (float) iSize/(1024);
					strSizeType = " KB";
				}
				string strSize = String.Format("{0:N0}", fSize);
				if (strSizeType != " Bytes")
				{
					strSize = String.Format("{0:N1}", fSize);
				}
				string fileSize = strSize + strSizeType;
          		SizeF fileSizeX = e.Graphics.MeasureString(fileSize, rb_font);
				e.Graphics.DrawString(fileSize, rb_font, rb_brush, xpInfo.Right - fileSizeX.Width, xpInfo.Top + 20);

				// The date is read from EXIF on the first paint and kept in the item; when EXIF
				// gives an empty date it is read again on the next paint.
				if (_item.DateTaken == string.Empty)
				{
					EXIFHelper ehelp = new EXIFHelper(_image);
					_item.DateTaken = ehelp.DateTaken;
				}
				if (_item.DateTaken != string.Empty)
				{
					e.Graphics.DrawString(_item.DateTaken, rb_font, rb_brush, xpInfo.Left + 5, xpInfo.Top + 21);
				}

				// The file name is clipped so it stops 15 px short of the dimensions text.
				Rectangle r = new Rectangle(xpInfo.Left, xpInfo.Top, (int) (xpInfo.Right - imgSize.Width - 15), xpInfo.Height);
				e.Graphics.SetClip(r);
				string fileName = _item.Filename;
				e.Graphics.DrawString(fileName, title_font, rb_brush, xpInfo.Left + 3, xpInfo.Top + 2);
				e.Graphics.ResetClip();
			}

			// The logo is loaded for each paint and disposed with the other resources below.
			Image viewerImage = CommonUtils.LoadMediaImage("Viewer.png");
			e.Graphics.DrawImage(viewerImage, 22, 3, viewerImage.Width, viewerImage.Height);

			e.Graphics.DrawPath(pen, main_area_path);

			// What this paint made is released with it
			pen.Dispose();
			pen2.Dispose();
			bk_brush.Dispose();
			fr_brush.Dispose();
			tl_brush.Dispose();
			tl_item_brush.Dispose();
			rb_brush.Dispose();
			title_font.Dispose();
			rb_font.Dispose();
			main_area_path.Dispose();
			viewerImage.Dispose();
		}

		private void PreviewControl_Resize(object sender, System.EventArgs e)
		{
			resizeImage();
		}

		private void previewScrollControl1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (Prefs.Instance.ViewerMode == ViewerModeType.Full)
			{
				paintFullScreen(e.Graphics);
			}
			else
			{
				paintThumbnailView(e.Graphics);
			}
	

		}

		/// <summary>
		/// In full view, draws the picture centered at the size worked out by resizeImage, or
		/// centers a placeholder when no picture is loaded. NoImage.png is used when something is
		/// selected but could not be loaded, and BigTruck.png when nothing is selected.
		/// </summary>
		private void paintFullScreen(Graphics g)
		{
			Rectangle imagePos = new Rectangle(0, 0, 0, 0);
			if (_image != null)
			{
				// Example: a 177 x 133 picture in a 288 x 153 control lands at left 55, top 10.
				int left = (previewScrollControl1.Width - _imageWidth) / 2;
				int top = (previewScrollControl1.Height - _imageHeight) / 2;
				imagePos = new Rectangle(left, top, _imageWidth, _imageHeight);
				g.DrawImage(_image, imagePos);
			}
			else
			{
				Image ntImage = null;
				if (_selectedItems.Count > 0)
				{
					ntImage = CommonUtils.LoadMediaImage("NoImage.png");
				}
				else
				{
					ntImage = CommonUtils.LoadMediaImage("BigTruck.png");
				}
				int left = (previewScrollControl1.Width - ntImage.Width) / 2;
				int top = (previewScrollControl1.Height - ntImage.Height) / 2;
				g.DrawImage(ntImage, left, top, ntImage.Width, ntImage.Height);
				ntImage.Dispose();
			}
			// Shadow of five 1 px lines along the right and bottom edges, each one pixel further
			// out, with alpha halving: 140, 70, 35, 17, 8.
			if (imagePos.IsEmpty == false)
			{
				int alpha = 140;
				for (int i = 5; i >= 1; i--)
				{
					Pen pen = new Pen (Color.FromArgb(alpha, 0,0,0));
					pen.StartCap = LineCap.Round;
					pen.EndCap = LineCap.Round;
					pen.LineJoin = LineJoin.Round;
					GraphicsPath gp = new GraphicsPath();
					gp.AddLine(imagePos.Right, imagePos.Top, imagePos.Right, imagePos.Bottom);
					gp.AddLine(imagePos.Right-1, imagePos.Bottom, imagePos.Left, imagePos.Bottom);
					g.DrawPath(pen, gp);
					pen.Dispose();
					gp.Dispose();
					imagePos.Offset(1, 1);
					alpha /= 2;
				}
			}
		}

		/// <summary>
		/// Draws only the cells in the visible range, each with its frame, its thumbnail if one has
		/// been made, and a blue rounded outline when selected.
		/// </summary>
		private void paintThumbnailView(Graphics g)
		{
			g.Clear(previewScrollControl1.BackColor);
			g.SmoothingMode = SmoothingMode.AntiAlias;
		
			// Zero or negative; adding it to a row's top turns content coordinates into view
			// coordinates.
			int scroll_pos = previewScrollControl1.AutoScrollPosition.Y;
			Pen pen = new Pen(Color.DodgerBlue, 4);
			Pen pen2 = new Pen(Color.FromArgb(120, 120, 120), 1);
			SolidBrush item_brush = new SolidBrush(Color.FromArgb(240, 240, 244));

			int start, end;
			getImagesInRange(out start, out end);
		
			if (start != -1 && end != -1)
			{
				for (int i = start; i <= end; i++)
				{
					// Column is index mod column count and row is index div column count. Example:
					// index 7 with 3 columns is column 1, row 2, so x 80 and y 160 before the
					// scroll shift.
					int x = i % _cellWidthCount;
					x = x * CELL_WIDTH;
					int y = i/ _cellWidthCount;
					y = y * CELL_HEIGHT;
					y += scroll_pos;

					// The 59 x 59 box at cell + 10, inflated by 2, becomes 63 x 63 at cell + 8.
					Rectangle outerRect = new Rectangle(x+ THUMB_SPACE, y+ THUMB_SPACE, THUMB_WIDTH-1, THUMB_HEIGHT-1);
					outerRect.Inflate(2, 2);
					g.FillRectangle(item_brush, outerRect);
					g.DrawRectangle(pen2, outerRect);

					SearchItem item = _thumbNails[i] as SearchItem;
					Image thumb = item.ThumbNail;
					if (thumb != null)
					{
						// Rotating a clone leaves the cached thumbnail unrotated, so it can be
						// turned by any later RotateAngle.
						Image thumb2 = thumb.Clone() as Image;
						if (item.RotateAngle != 0)
						{
							thumb2.RotateFlip(CommonUtils.GetRotateFlipType(item.RotateAngle));
						}
						// The thumbnail is centered in the 80 x 80 cell whatever its own size.
						int ix = (CELL_WIDTH-thumb2.Width)/2;
						int iy = (CELL_HEIGHT-thumb2.Height)/2;
						Rectangle imgRect = new Rectangle(x+ix, y+iy, thumb2.Width, thumb2.Height);
						g.DrawImage(thumb2, imgRect);
						thumb2.Dispose();
					}
					if (item.Selected == true)
					{
						// The selection outline sits 2 px outside the cell frame.
						outerRect.Inflate(2, 2);
						GraphicsPath path = CommonUtils.GetRoundedRectanglePath(outerRect, 3);
						g.DrawPath(pen, path);
						path.Dispose();
					}
				}
			}
			pen.Dispose();
			pen2.Dispose();
			item_brush.Dispose();
		}

		#endregion
		
		#region Misc Methods

		/// <summary>
		/// Gives the first and last index of the rows at least partly in view, and is used by
		/// painting, the worker and EnsureVisible. Example: offset 200, height 153, 3 columns: rows
		/// 200/80 = 2 through (153 + 200)/80 = 4, so start 6 and end 4*3 + 2 = 14, cut to Count -
		/// 1. With no items end is -1 and callers skip their loops.
		/// </summary>
		private void getImagesInRange(out int start, out int end)
		{
			// Calculate which image to start and end at
			int scroll_pos = previewScrollControl1.AutoScrollPosition.Y;
			int upperRow = Math.Max(-scroll_pos/CELL_HEIGHT, 0);
			int maxRow = (previewScrollControl1.Height - scroll_pos) / CELL_HEIGHT;
			// Row count is the last row + 1, so the range can reach one row past the grid; the end
			// clamp below covers that.
			if (maxRow > _cellHeightCount)
			{
				maxRow = _cellHeightCount;
			}
			start = upperRow * _cellWidthCount;
			end = (maxRow * _cellWidthCount) + _cellWidthCount - 1;
			if (end > _thumbNails.Count - 1)
			{
				end = _thumbNails.Count - 1;
			}
		}

		/// <summary>
		/// Lays out the panel for the mode in Prefs. Full view places the scroll control under the
		/// info strip and above the rotate buttons, clears the scroll size and refits the picture.
		/// Thumbnail view stretches it from below the title bar over the info strip and hides the
		/// rotate buttons. Both swap the button images so the active mode's button shows its
		/// selected image.
		/// </summary>
		private void adjustPreviewControl()
		{
			if (Prefs.Instance.ViewerMode == ViewerModeType.Full)
			{
				previewScrollControl1.AutoScrollMinSize = new Size(0, 0);
				previewScrollControl1.Top = 71;
				// Leaves a 3 px gap above the rotate buttons.
				previewScrollControl1.Height = btnRotateClockwise.Top - 74;
				btnRotateClockwise.Visible = true;
				btnRotateCounterClockwise.Visible = true;

				btnFullView.Image = CommonUtils.LoadMediaImage("FullSizeButtonSelected.png");
				btnFullView.HighlightImage = btnFullView.Image;
				btnFullView.ClickImage = btnFullView.Image;

				btnThumbnailView.Image = CommonUtils.LoadMediaImage("ThumbSizeButton.png");
				btnThumbnailView.HighlightImage = CommonUtils.LoadMediaImage("ThumbSizeButtonHighlight.png");
				btnThumbnailView.ClickImage = CommonUtils.LoadMediaImage("ThumbSizeButtonClick.png");

				toolTipViewer.SetToolTip(previewScrollControl1, "To copy picture, drag the image");
				resizeImage();
			}
			else
			{
				previewScrollControl1.Top = 32;
				// Fills to 2 px above the panel's bottom edge.
				previewScrollControl1.Height = this.Height - 34;
				btnRotateClockwise.Visible = false;
				btnRotateCounterClockwise.Visible = false;
				toolTipViewer.SetToolTip(previewScrollControl1, "");

				resizeThumbnails();
				btnFullView.Image = CommonUtils.LoadMediaImage("FullSizeButton.png");
				btnFullView.HighlightImage = CommonUtils.LoadMediaImage("FullSizeButtonHiglight.png");
				btnFullView.ClickImage = CommonUtils.LoadMediaImage("FullSizeButtonClick.png");

				btnThumbnailView.Image = CommonUtils.LoadMediaImage("ThumbSizeButtonSelected.png");
				btnThumbnailView.HighlightImage = btnThumbnailView.Image;
				btnThumbnailView.ClickImage = btnThumbnailView.Image;
				// Focus moves to the scroll control so it receives the arrow keys.
				this.Focus();
				previewScrollControl1.Focus();
				// Brings back the offset saved the last time thumbnail view was scrolled.
				previewScrollControl1.AutoScrollPosition = new Point(0, _thumbNailFocus);
			}
		}
		#endregion

		#region Thumbnail Creation
		/// <summary>
		/// Returns true and does nothing when a worker is alive and busy. Otherwise it cancels and
		/// joins any worker still alive, starts a new one at below-normal priority and returns
		/// false. An exception while starting is ignored and false is still returned. The timer
		/// stops once this returns false.
		/// </summary>
		private bool StartThumbnailThread()
		{
			bool alive = false;
			if (_thumbThread != null && _thumbThread.IsAlive == true && _isBusy == true)
			{
				alive = true;
			}
			else
			{
				try
				{
					// See if the thread is already running
					if (_thumbThread != null && _thumbThread.IsAlive == true)
					{
						_cancelThread = true;
						_thumbThread.Join();
					}
					// Cleared only after the old worker has ended, so the new one does not see its
					// cancel.
					_cancelThread = false;
					_thumbThread = new Thread(new ThreadStart(CreateThumbnailsAsync));
					_thumbThread.Name = "Thumbnail viewer thread";
					_thumbThread.Priority = ThreadPriority.BelowNormal;
					_thumbThread.Start();
				}
				catch {}
			}
			return alive;
		}

		/// <summary>
		/// Runs on the worker thread and reads _thumbNails and the items along with the UI thread.
		/// Each pass makes missing thumbnails for the rows in view; onScreenDone turns false
		/// whenever one is made. The loop ends at cancel, or once the search is done and a pass has
		/// made no thumbnail.
		/// </summary>
		private void CreateThumbnailsAsync()
		{
			_isBusy = true;
			bool onScreenDone = false;

			Image noImage = CommonUtils.LoadMediaImage("NoImage.png");
			while ((_searchDone == false || onScreenDone == false) && _cancelThread == false)
			{
				// Start with thumbnails on the page
				int start = -1;
				int end = -1;
				onScreenDone = true;
				
				// Calculate which image to start and end at
				getImagesInRange(out start, out end);

				// Calculate thumbnails for on-screen images first
				if (start != -1 && end != -1)
				{
					for (int i = start; i <= end; i++)
					{
						// Close out thread when cancelled
						if (_cancelThread == true)
						{
							break;
						}
		
						SearchItem item = _thumbNails[i] as SearchItem;

						// Calculate thumbnails for this image
						if (item != null && item.ThumbNail == null)
						{
							Image srcImg = null;
							try
							{
								// A file that cannot be opened gets a thumbnail made from
								// NoImage.png, so it is not tried again.
								srcImg = new Bitmap(item.Filepath);
							}
							catch {}
							if (srcImg == null)
							{
								item.ThumbNail = CommonUtils.CreateImageThumbnail(noImage, THUMB_WIDTH, THUMB_HEIGHT);
							}
							else
							{ 
								// EXIF fills the date and size used by the tooltip and the info
								// strip.
								EXIFHelper ehelp = new EXIFHelper(srcImg);
								item.DateTaken = ehelp.DateTaken;
								item.Width = ehelp.ImageWidth;
								item.Height = ehelp.ImageHeight;

								item.ThumbNail = CommonUtils.CreateImageThumbnail(srcImg, THUMB_WIDTH, THUMB_HEIGHT);
								srcImg.Dispose();
							}

							if (item.ThumbNail != null)
							{
								// Repaint the thumbnails once every 6 images
								if ((i % 6) == 0)
								{
									DelegateHandler.Instance.UpdateThumbnailNotify(this);

									// See if the scroll position changed
									int start1 = -1;
									int end1 = -1;
									getImagesInRange(out start1, out end1);
									if (start1 > end || end1 < start)
									{
										onScreenDone = true;
										break; // Stop calculating thumbnails that aren't in the immediate range
									}
								}
								onScreenDone = false;
							}
						}

						// A 100 ms pause per cell while results are still arriving.
						if (_searchDone == false)
						{
							// Slow down thumbnail creation since a search is in progress
							Thread.Sleep(100);
						}
					}
				}
			}

			// The done notice goes out before _isBusy drops, so a worker still sending it counts
			// as busy.
			DelegateHandler.Instance.ViewThumbnailDoneNotify(this);
			_isBusy = false;
		}

		#endregion

		#region Scroll Methods

		/// <summary>
		/// Scrolls so that the row holding index is in view, and only when needed. scroll_above
		/// puts that row at the top and scroll_below puts it at the bottom. Example: 3 columns,
		/// height 153, index 13 is row 4, so above is 320 and below is 320 - 153 + 80 = 247.
		/// </summary>
		private void EnsureVisible(int index)
		{
			// Find the current row
			int row = index / _cellWidthCount;
			
			// Calculate the scroll position needed to see row
			int scroll_above = row*CELL_HEIGHT;
			
			// Calculate the scroll position needed to see the next row.
			int scroll_below = scroll_above - previewScrollControl1.Height + CELL_HEIGHT;

			int start = -1;
			int end = -1;
			getImagesInRange(out start, out end);
			// Before the first visible index means the row is above the view, so it is brought to
			// the top.
			if (index < start)
			{
				previewScrollControl1.AutoScrollPosition = new Point(0, scroll_above);
			}
			else if (index > (end-_cellWidthCount))
			{
				previewScrollControl1.AutoScrollPosition = new Point(0, scroll_below);
			}

			// The offset is stored whether or not a scroll happened.
			_thumbNailFocus = -1 * previewScrollControl1.AutoScrollPosition.Y;
			previewScrollControl1.Invalidate();
		}
		#endregion

		/// <summary>
		/// Steps RotateAngle through 0, 90, 180, 270 and back to 0. The file is reloaded and the
		/// whole angle applied, so turns do not build up on an already-turned bitmap. The item's
		/// Width and Height take the turned size.
		/// </summary>
		private void btnRotateClockwise_Click(object sender, System.EventArgs e)
		{
			if (_image != null)
			{
				_item.RotateAngle = _item.RotateAngle + 90;
				if (_item.RotateAngle > 270)
				{
					_item.RotateAngle = 0;
				}
				try
				{
					Image image = new Bitmap(_item.Filepath);
					_image.Dispose();
					_image = image;
					_image.RotateFlip(CommonUtils.GetRotateFlipType(_item.RotateAngle));
					_item.Width = _image.Width;
					_item.Height = _image.Height;
				}
				catch {}
				resizeImage();				
			}
		}

		private void btnRotateCounterClockwise_Click(object sender, System.EventArgs e)
		{
			if (_image != null)
			{
				// From 0 the angle goes to -90, which wraps to 270.
				_item.RotateAngle = _item.RotateAngle - 90;
				if (_item.RotateAngle  < 0)
				{
					_item.RotateAngle = 270;
				}
				try
				{
					Image image = new Bitmap(_item.Filepath);
					_image.Dispose();
					_image = image;
					_image.RotateFlip(CommonUtils.GetRotateFlipType(_item.RotateAngle));
					_item.Width = _image.Width;
					_item.Height = _image.Height;
				}
				catch {}
				resizeImage();
			}
		}

		/// <summary>
		/// Remembers where a drag may start and takes the focus for the arrow keys. In thumbnail
		/// view a click selects the picture under the pointer and the results list follows; a
		/// click on a picture that is already selected keeps the selection, so that all of it can
		/// be dragged.
		/// </summary>
		private void previewScrollControl1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_startSelPoint = new Point(e.X, e.Y);
			previewScrollControl1.Focus();
			// Clicks to the right of the last column select nothing.
			if (Prefs.Instance.ViewerMode != ViewerModeType.Thumbnail || e.X / CELL_WIDTH >= _cellWidthCount)
			{
				return;
			}
			// Hit index from column plus content row times columns. Example: x 170, y 50, offset
			// 200, 3 columns: column 2, row (50 + 200)/80 = 3, index 11.
			int i = (e.X / CELL_WIDTH) + ((e.Y - previewScrollControl1.AutoScrollPosition.Y) / CELL_HEIGHT) * _cellWidthCount;
			if (i < 0 || i >= _thumbNails.Count)
			{
				return;
			}
			// Clicking an already selected cell keeps the selection, so a drag from it carries
			// every selected item.
			if (!_selectedItems.Contains(i))
			{
				foreach (int index in _selectedItems)
				{
					((SearchItem) _thumbNails[index]).Selected = false;
				}
				_selectedItems.Clear();
				_selectedItems.Add(i);
				((SearchItem) _thumbNails[i]).Selected = true;
				_selAnchor = i;
				DelegateHandler.Instance.ViewerToResultsSelectionNotify(this, _selectedItems);
			}
			_selCurrent = i;
			previewScrollControl1.Invalidate();
		}

		private void previewScrollControl1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Drag starts on a left-button move of more than 40 px. Full view drags the one shown
			// item; thumbnail view drags every selected item, all as an ArrayList of SearchItem.
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
				(Math.Abs(e.X - _startSelPoint.X) > 40 || Math.Abs (e.Y - _startSelPoint.Y) > 40))
			{
				if (Prefs.Instance.ViewerMode == ViewerModeType.Full)
				{
					if (_image != null)
					{
                        SearchDataObject d = new SearchDataObject();
						ArrayList arr = new ArrayList();
						arr.Add(_item);
						d.SetCustomData(arr);
                        DoDragDrop(d, DragDropEffects.Copy);
					}
				}
				else // Thumbnail View
				{
					SearchDataObject d = new SearchDataObject();
					ArrayList arr = new ArrayList();
					foreach(int i in _selectedItems)
					{
						arr.Add(_thumbNails[i]);
					}
					d.SetCustomData(arr);
					DoDragDrop(d, DragDropEffects.Copy);
				}
			}
			else if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				// Display the image title as the tooltip
				int scroll_pos = previewScrollControl1.AutoScrollPosition.Y;
				int ex = e.X;
				// Pointer y moved into content coordinates before the row is worked out.
				int ey = e.Y - scroll_pos;

				int ix = ex/CELL_WIDTH;
				int iy = ey/CELL_HEIGHT;

				if (ix < _cellWidthCount)
				{
					int i = ix + (iy * _cellWidthCount);
					if (i >= 0 && i < _thumbNails.Count)
					{
						SearchItem item = _thumbNails[i] as SearchItem;
						string label = item.Filename;
						if (item.Width > 0 && item.Height > 0)
						{
							label = label + "\n" + item.Width + " x " + item.Height;
						}
						if (item.DateTaken != string.Empty)
						{
							label = label + "\n" + item.DateTaken;
						}

						// The tooltip is set only when its text changes, not on every move.
						if (label != toolTipViewer.GetToolTip(previewScrollControl1))
						{
							toolTipViewer.SetToolTip(previewScrollControl1, label);
						}
					}
					else
					{
						toolTipViewer.SetToolTip(previewScrollControl1, "");
					}
				}
				else
				{
					toolTipViewer.SetToolTip(previewScrollControl1, "");
				}
			}
		}
		private void PreviewControl_Load(object sender, System.EventArgs e)
		{
			adjustPreviewControl();
		}

		private void btnFullView_Click(object sender, System.EventArgs e)
		{
			Prefs.Instance.ViewerMode = ViewerModeType.Full;
			// Mode is set to Full first so handleViewerChange, reached through the notify, loads
			// the bitmap for the focused item.
			if (_selectedItems.Count > 0)
			{
				SearchItem selItem = _thumbNails[_selCurrent] as SearchItem;
				DelegateHandler.Instance.ViewerChangeItemNotify(this, selItem);
			}

			adjustPreviewControl();
		}

		private void btnThumbnailView_Click(object sender, System.EventArgs e)
		{
			Prefs.Instance.ViewerMode = ViewerModeType.Thumbnail;

			// Layout comes first so EnsureVisible works with the current column count.
			adjustPreviewControl();
			if (_selectedItems.Count > 0)
			{
				int index = (int) _selectedItems[0];
				EnsureVisible(index);
			}
		}

		private void previewScrollControl1_VertScrollValueChanged(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				// The worker restarts for the new rows, and the timer keeps restarting it each
				// second until a tick finds no pass at work.
				StartThumbnailThread();
				if (timerPostVertScroll.Enabled == true)
				{
					timerPostVertScroll.Stop();
					timerPostVertScroll.Enabled = false;
					timerPostVertScroll.Enabled = true;		
					timerPostVertScroll.AutoReset = true;
					timerPostVertScroll.Start();
				}
				else
				{
					timerPostVertScroll.Enabled = true;
					timerPostVertScroll.AutoReset = true;
					timerPostVertScroll.Start();
				}
			}

			// Remember scroll position
			_thumbNailFocus = -1 * previewScrollControl1.AutoScrollPosition.Y;
		}
		private void previewScrollControl1_Resize(object sender, System.EventArgs e)
		{
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{ 
				// Width changes the column count, so the grid is laid out again and the timer
				// restarted the same way.
				resizeThumbnails();
				if (timerPostVertScroll.Enabled == true)
				{
					timerPostVertScroll.Stop();
					timerPostVertScroll.Enabled = false;
					timerPostVertScroll.Enabled = true;		
					timerPostVertScroll.AutoReset = true;
					timerPostVertScroll.Start();
				}
				else
				{
					timerPostVertScroll.Enabled = true;
					timerPostVertScroll.AutoReset = true;
					timerPostVertScroll.Start();
				}
			}
		}

		private void previewScrollControl1_DoubleClick(object sender, System.EventArgs e)
		{
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				// The cell opened is _selCurrent, which the MouseDown just before the double click
				// has set.
				Point p = this.PointToClient (System.Windows.Forms.Control.MousePosition);
				int ix = p.X/CELL_WIDTH;
				if (ix < _cellWidthCount)
				{
					int i = _selCurrent;
					if (i >= 0 && i < _thumbNails.Count)
					{
						SearchItem item = _thumbNails[i] as SearchItem;

						// Change to full-view
						Prefs.Instance.ViewerMode = ViewerModeType.Full;
						DelegateHandler.Instance.ViewerChangeItemNotify(this, item);
						adjustPreviewControl();
					}
				}
			}
			else
			{
				// A double click in full view returns to the grid and scrolls to the first
				// selected item.
				Prefs.Instance.ViewerMode = ViewerModeType.Thumbnail;
				adjustPreviewControl();
				if (_selectedItems.Count > 0)
				{
					int index = (int) _selectedItems[0];
					EnsureVisible(index);
				}
			}
		}

		private void timerPostVertScroll_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Each tick restarts the worker unless one is busy; the first tick that finds none at
			// work starts one last pass and turns the timer off.
			bool alive = StartThumbnailThread();
			if (alive == false)
			{
				// Turn off timer
				timerPostVertScroll.Stop();
				timerPostVertScroll.AutoReset = false;
				timerPostVertScroll.Enabled = false;
			}
		}

		private void previewScrollControl1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (Prefs.Instance.ViewerMode == ViewerModeType.Thumbnail)
			{
				// Positive offset. Page Up and Down move by one control height, Home goes to the
				// top and End asks for the full display height.
				int scroll_pos = -1 * previewScrollControl1.AutoScrollPosition.Y;

				switch (e.KeyCode)
				{
					case Keys.PageDown:
						previewScrollControl1.AutoScrollPosition = new Point(0, (scroll_pos + previewScrollControl1.Height));
						break;
					case Keys.PageUp:
						previewScrollControl1.AutoScrollPosition = new Point(0, (scroll_pos - previewScrollControl1.Height));
						break;
					case Keys.Home:
						previewScrollControl1.AutoScrollPosition = new Point(0, 0);
						break;
					case Keys.End:
						previewScrollControl1.AutoScrollPosition = new Point(0, previewScrollControl1.DisplayRectangle.Height);
						break;
					default:
						break;				
				}

				_thumbNailFocus = -1 * previewScrollControl1.AutoScrollPosition.Y;  
				// Any key in thumbnail view restarts the worker for the rows now in view.
				StartThumbnailThread();

			}		
		}

	}
}
