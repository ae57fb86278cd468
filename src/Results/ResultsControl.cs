/*
 * Shows search results as a details list of file, date and location, and lets the user open,
 * locate, mail, copy or drag them. It works almost entirely through the DelegateHandler singleton:
 * StartSearch clears the list, each SearchAddItem appends a row that carries its SearchItem in
 * Tag, and the control's own buttons raise View, Find and Email events that come back to the
 * handlers here. Row selection is mirrored with a viewer in both directions, and
 * _selectionExternal stops a selection that came from the viewer from being sent back. Mailing
 * runs in two steps: the selection is loaded into the ProcessEmail form, and a later SendEmail
 * event resizes the files on a worker thread under a progress dialog before handing them to
 * SendEmailHelper.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Drawing.Imaging;
using System.Diagnostics;
using FindIt.Dialogs;

namespace FindIt.Results
{
	public class ResultsControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Created once in the constructor and reused: each Email request clears it and refills it
		/// with the current selection.
		/// </summary>
		private ProcessEmail _processEmail;
		private string _tempDir;
        /// <summary>
        /// Attached to the list only for the duration of one manual sort.
        /// </summary>
        private ColumnSorter _columnSorter;
        /// <summary>
        /// Parallel to _arrEmailFilenames: entry i is the path to attach and entry i of the other
        /// list is the name it is given. The worker thread fills both, and handleSendEmail reads
        /// them after the progress dialog returns.
        /// </summary>
        private ArrayList _arrEmailAttachments;
        private ArrayList _arrEmailFilenames;
		private System.Windows.Forms.ImageList imageListResults;

        /// <summary>
        /// Because SynchronizingObject is this control, Elapsed runs on the UI thread every 500 ms
        /// while enabled. handleCloseProgram stops it.
        /// </summary>
        private System.Timers.Timer timerSearchListen;
        private System.Windows.Forms.Label lblResultsCount;
		private TalviLia.WinForms.ImageButton btnView;
		private TalviLia.WinForms.ImageButton btnFind;
		private TalviLia.WinForms.ImageButton btnMail;
		private System.Windows.Forms.ToolTip toolTipButton;
		private TalviLia.WinForms.ImageButton btnAutoResize;
        private System.Windows.Forms.ListView lvResults;
        private System.Windows.Forms.ColumnHeader chFile;
        private System.Windows.Forms.ColumnHeader chDate;
        private System.Windows.Forms.ColumnHeader chPath;

        /// <summary>
        /// Maps the integer key given when a row arrived (0, 1, 2 …) to its ListViewItem. The keys
        /// stay fixed when a column sort reorders the rows, so the viewer can still address rows by
        /// these numbers.
        /// </summary>
        private Hashtable _lvRefList;
        /// <summary>
        /// True only while a selection received from the viewer is being applied, so
        /// lvResults_SelectedIndexChanged does not send it back.
        /// </summary>
        private bool _selectionExternal;
        /// <summary>
        /// Static, so it is shared by every instance, and each constructor rebuilds it. It holds
        /// one default image per SearchFlags media type.
        /// </summary>
        private static Hashtable _defaultMediaImages;

		private System.ComponentModel.IContainer components;

        public bool HasSelection
        {
            get
            {
                return lvResults.SelectedItems.Count > 0;
            }
        }
        /// <summary>
        /// Stays null until the first ResultsControl has been constructed.
        /// </summary>
        public static Hashtable DefaultMediaImages
        {
            get 
            {
                return _defaultMediaImages;
            }
        }
		/// <summary>
		/// View, Find and Mail start disabled and are enabled once a row is selected. The
		/// constructor subscribes eleven handlers to the DelegateHandler singleton.
		/// </summary>
		public ResultsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // The background is painted by hand and depends on the control's size, so double
            // buffering avoids flicker and ResizeRedraw repaints on every resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint
                    | ControlStyles.DoubleBuffer
                    | ControlStyles.ResizeRedraw, true);
			btnView.Enabled = false;
			btnFind.Enabled = false;
			btnMail.Enabled = false;
			btnAutoResize.Enabled = true;
            _selectionExternal = false;
           
            _lvRefList = new Hashtable();
            _columnSorter = new ColumnSorter();
			// The buttons here raise ResultsView, ResultsFind and ResultsEmail through this same
			// singleton, so these handlers run whether a request starts in this control or
			// anywhere else that raises them.
			DelegateHandler.Instance.StartSearch += new StartSearchDelegate(handleStartSearch);
            DelegateHandler.Instance.SearchAddItem += new SearchAddItemDelegate(handleSearchAddItem);
            DelegateHandler.Instance.EndSearch += new EndSearchDelegate(handleEndSearch);
			DelegateHandler.Instance.ResultsView += new ResultsViewDelegate(handleResultsView);
            DelegateHandler.Instance.ResultsFind += new ResultsFindDelegate(handleResultsFind);
            DelegateHandler.Instance.ResultsEmail += new ResultsEmailDelegate(handleResultsEmail);
			DelegateHandler.Instance.CloseProgram += new CloseProgramDelegate(handleCloseProgram);
            DelegateHandler.Instance.SendEmail += new SendEmailDelegate(handleSendEmail);
			DelegateHandler.Instance.AutoResizeChanged += new AutoResizeChangedDelegate(handleAutoResizeChanged);
			DelegateHandler.Instance.CopyToClipboard += new CopyToClipboardDelegate(handleCopyToClipboard);
            DelegateHandler.Instance.ViewerToResultsSelection += new ViewerToResultsSelectionDelegate(handleViewerSelectionChange);

            _processEmail = new ProcessEmail();
			_defaultMediaImages = new Hashtable();
			// These images are the fallbacks that getThumbnail uses for media other than pictures,
			// and for pictures whose own thumbnail cannot be made.
			_defaultMediaImages[SearchFlags.Image] = CommonUtils.LoadMediaImage(SearchFlags.Image);
			_defaultMediaImages[SearchFlags.Video] = CommonUtils.LoadMediaImage(SearchFlags.Video);
			_defaultMediaImages[SearchFlags.Audio] = CommonUtils.LoadMediaImage(SearchFlags.Audio);
			_defaultMediaImages[SearchFlags.Text] = CommonUtils.LoadMediaImage(SearchFlags.Text);
            _tempDir = FindItDirectory.GetAppTempDirectory();
			
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the image list and the tooltip, so disposing it releases both.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ResultsControl));
			this.imageListResults = new System.Windows.Forms.ImageList(this.components);
			this.timerSearchListen = new System.Timers.Timer();
			this.lblResultsCount = new System.Windows.Forms.Label();
			this.btnView = new TalviLia.WinForms.ImageButton();
			this.btnFind = new TalviLia.WinForms.ImageButton();
			this.btnMail = new TalviLia.WinForms.ImageButton();
			this.toolTipButton = new System.Windows.Forms.ToolTip(this.components);
			this.btnAutoResize = new TalviLia.WinForms.ImageButton();
			this.lvResults = new System.Windows.Forms.ListView();
			this.chFile = new System.Windows.Forms.ColumnHeader();
			this.chDate = new System.Windows.Forms.ColumnHeader();
			this.chPath = new System.Windows.Forms.ColumnHeader();
			((System.ComponentModel.ISupportInitialize)(this.timerSearchListen)).BeginInit();
			this.SuspendLayout();
			// 
			// imageListResults
			// 
			this.imageListResults.ImageSize = new System.Drawing.Size(64, 64);
			this.imageListResults.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListResults.ImageStream")));
			this.imageListResults.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// timerSearchListen
			// 
			this.timerSearchListen.Interval = 500;
			this.timerSearchListen.SynchronizingObject = this;
			this.timerSearchListen.Elapsed += new System.Timers.ElapsedEventHandler(this.timerSearchListen_Elapsed);
			// 
			// lblResultsCount
			// 
			this.lblResultsCount.AutoSize = true;
			this.lblResultsCount.Font = new System.Drawing.Font("Trebuchet MS", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblResultsCount.Location = new System.Drawing.Point(10, 37);
			this.lblResultsCount.Name = "lblResultsCount";
			this.lblResultsCount.Size = new System.Drawing.Size(107, 17);
			this.lblResultsCount.TabIndex = 1;
			this.lblResultsCount.Text = "Found: 0 Pictures";
			this.lblResultsCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnView
			// 
			this.btnView.AllowDrag = false;
			this.btnView.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnView.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(160)), ((System.Byte)(200)));
			this.btnView.Checked = false;
			this.btnView.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnView.Location = new System.Drawing.Point(8, 268);
			this.btnView.Name = "btnView";
            this.btnView.NormalDisabledImage = ((System.Drawing.Image)(resources.GetObject("btnView.NormalDisabledImage")));
            this.btnView.NormalEnterImage = ((System.Drawing.Image)(resources.GetObject("btnView.NormalEnterImage")));
            this.btnView.NormalLeaveImage = ((System.Drawing.Image)(resources.GetObject("btnView.NormalLeaveImage")));
            this.btnView.NormalPressImage = ((System.Drawing.Image)(resources.GetObject("btnView.NormalPressImage")));
			this.btnView.Size = new System.Drawing.Size(40, 40);
			this.btnView.TabIndex = 2;
			this.btnView.TabStop = false;
			this.btnView.Text = "imageButton1";
            this.toolTipButton.SetToolTip(this.btnView, "View picture in Explorer");
			this.btnView.Click += new System.EventHandler(this.btnView_Click);
			// 
			// btnFind
			// 
			this.btnFind.AllowDrag = false;
			this.btnFind.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnFind.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(160)), ((System.Byte)(200)));
			this.btnFind.Checked = false;
			this.btnFind.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnFind.Location = new System.Drawing.Point(56, 268);
			this.btnFind.Name = "btnFind";
            this.btnFind.NormalDisabledImage = ((System.Drawing.Image)(resources.GetObject("btnFind.NormalDisabledImage")));
            this.btnFind.NormalEnterImage = ((System.Drawing.Image)(resources.GetObject("btnFind.NormalEnterImage")));
            this.btnFind.NormalLeaveImage = ((System.Drawing.Image)(resources.GetObject("btnFind.NormalLeaveImage")));
            this.btnFind.NormalPressImage = ((System.Drawing.Image)(resources.GetObject("btnFind.NormalPressImage")));
			this.btnFind.Size = new System.Drawing.Size(40, 40);
			this.btnFind.TabIndex = 3;
			this.btnFind.TabStop = false;
            this.toolTipButton.SetToolTip(this.btnFind, "Find picture in computer");
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// btnMail
			// 
			this.btnMail.AllowDrag = false;
			this.btnMail.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnMail.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(160)), ((System.Byte)(200)));
			this.btnMail.Checked = false;
			this.btnMail.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnMail.Location = new System.Drawing.Point(104, 268);
			this.btnMail.Name = "btnMail";
            this.btnMail.NormalDisabledImage = ((System.Drawing.Image)(resources.GetObject("btnMail.NormalDisabledImage")));
            this.btnMail.NormalEnterImage = ((System.Drawing.Image)(resources.GetObject("btnMail.NormalEnterImage")));
            this.btnMail.NormalLeaveImage = ((System.Drawing.Image)(resources.GetObject("btnMail.NormalLeaveImage")));
            this.btnMail.NormalPressImage = ((System.Drawing.Image)(resources.GetObject("btnMail.NormalPressImage")));
			this.btnMail.Size = new System.Drawing.Size(40, 40);
			this.btnMail.TabIndex = 4;
			this.btnMail.TabStop = false;
			this.btnMail.Text = "imageButton1";
            this.toolTipButton.SetToolTip(this.btnMail, "Email picture");
			this.btnMail.Click += new System.EventHandler(this.btnMail_Click);
			// 
			// btnAutoResize
			// 
			this.btnAutoResize.AllowDrag = false;
			this.btnAutoResize.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnAutoResize.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(160)), ((System.Byte)(200)));
			this.btnAutoResize.Checked = true;
            this.btnAutoResize.CheckedDisabledImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.CheckedDisabledImage")));
            this.btnAutoResize.CheckedEnterImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.CheckedEnterImage")));
            this.btnAutoResize.CheckedLeaveImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.CheckedLeaveImage")));
            this.btnAutoResize.CheckedPressImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.CheckedPressImage")));
			this.btnAutoResize.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnAutoResize.Location = new System.Drawing.Point(152, 268);
			this.btnAutoResize.Name = "btnAutoResize";
            this.btnAutoResize.NormalDisabledImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.NormalDisabledImage")));
            this.btnAutoResize.NormalEnterImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.NormalEnterImage")));
            this.btnAutoResize.NormalLeaveImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.NormalLeaveImage")));
            this.btnAutoResize.NormalPressImage = ((System.Drawing.Image)(resources.GetObject("btnAutoResize.NormalPressImage")));
			this.btnAutoResize.Size = new System.Drawing.Size(40, 40);
			this.btnAutoResize.TabIndex = 5;
			this.btnAutoResize.TabStop = false;
			this.toolTipButton.SetToolTip(this.btnAutoResize, "Automatically resize picture on copy enabled");
			this.btnAutoResize.Click += new System.EventHandler(this.btnAutoResize_Click);
			// 
			// lvResults
			// 
			this.lvResults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lvResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.chFile,
																						this.chDate,
																						this.chPath});
			this.lvResults.FullRowSelect = true;
			this.lvResults.HideSelection = false;
			this.lvResults.Location = new System.Drawing.Point(8, 56);
			this.lvResults.Name = "lvResults";
			this.lvResults.Size = new System.Drawing.Size(296, 201);
			this.lvResults.TabIndex = 6;
			this.lvResults.View = System.Windows.Forms.View.Details;
			this.lvResults.Click += new System.EventHandler(this.lvResults_Click);
			this.lvResults.DoubleClick += new System.EventHandler(this.lvResults_DoubleClick);
			this.lvResults.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvResults_ColumnClick);
			this.lvResults.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvResults_MouseMove);
			this.lvResults.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvResults_ItemDrag);
			this.lvResults.SelectedIndexChanged += new System.EventHandler(this.lvResults_SelectedIndexChanged);
			// 
			// chFile
			// 
			this.chFile.Text = "File";
			this.chFile.Width = 125;
			// 
			// chDate
			// 
			this.chDate.Text = "Date";
			this.chDate.Width = 80;
			// 
			// chPath
			// 
			this.chPath.Text = "Location";
			this.chPath.Width = 200;
			// 
			// ResultsControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.lvResults);
			this.Controls.Add(this.btnAutoResize);
			this.Controls.Add(this.btnMail);
			this.Controls.Add(this.btnFind);
			this.Controls.Add(this.btnView);
			this.Controls.Add(this.lblResultsCount);
			this.Name = "ResultsControl";
			this.Size = new System.Drawing.Size(312, 312);
			this.Load += new System.EventHandler(this.ResultsControl_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ResultsControl_Paint);
			((System.ComponentModel.ISupportInitialize)(this.timerSearchListen)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// For an image it first tries a thumbnail of the file itself and falls back to the default
		/// picture image when that returns null. Audio, text and video always get a thumbnail of
		/// their default image, and any other media type returns null.
		/// </summary>
		private Image getThumbnail(SearchItem item)
		{
			Image img = null;
			switch(item.MediaType)
			{
				case SearchFlags.Image:
					img = CommonUtils.CreateImageThumbnail(item.Filepath);
                    if (img == null)
                    {
                        img = CommonUtils.CreateImageThumbnail((Image)_defaultMediaImages[SearchFlags.Image]);
                    }
					break;
			
				case SearchFlags.Audio:
				case SearchFlags.Text:
				case SearchFlags.Video:
					img = CommonUtils.CreateImageThumbnail((Image)_defaultMediaImages[item.MediaType]);
					break;

			}
			return img;

		}

		private void handleStartSearch(object sender)
		{
            // WMIAccess raises this on its search thread; the controls change on the UI thread
            if (InvokeRequired) { BeginInvoke(new StartSearchDelegate(handleStartSearch), sender); return; }
            // Clearing _lvRefList resets the row keys, so the first result of the new search is
            // key 0 again.
            lvResults.Enabled = false;
            _lvRefList.Clear();
            lblResultsCount.Text = "Found: 0 Pictures";
            lvResults.Items.Clear();
            lvResults.Enabled = true;
			lvResults.Refresh();
		}

        private void handleSearchAddItem(object sender, SearchItem searchItem)
        {
            if (InvokeRequired) { BeginInvoke(new SearchAddItemDelegate(handleSearchAddItem), sender, searchItem); return; }
            ListViewItem lvi = new ListViewItem();
            lvi.Text = searchItem.Filename;
            lvi.SubItems.Add(searchItem.DateCreated.ToShortDateString());
            lvi.SubItems.Add(searchItem.Path);
            lvi.Tag = searchItem;
            // The key is the count before the add, so rows get 0, 1, 2… in arrival order, whatever
            // later sorting does to their display order.
            _lvRefList.Add(_lvRefList.Count, lvi);
            lvResults.Items.Add(lvi);
            // 1 result gives "Found: 1 Picture", while 0 or 2 give "Found: 0 Pictures" and "Found:
            // 2 Pictures".
            string strResult;
            strResult = "Found: ";
            strResult += lvResults.Items.Count.ToString();
            strResult += " Picture";
            if (lvResults.Items.Count != 1)
            {
                strResult += "s";
            }
            lblResultsCount.Text = strResult;
        }

		/// <summary>
		/// The only effect is to re-enable the auto-resize button, which the constructor has
		/// already enabled.
		/// </summary>
		private void handleEndSearch(object sender)
		{
            if (InvokeRequired) { BeginInvoke(new EndSearchDelegate(handleEndSearch), sender); return; }
				btnAutoResize.Enabled = true;
		}

		/// <summary>
		/// Only the first selected row is opened. Process.Start on a file path lets the shell open
		/// it with its associated program.
		/// </summary>
		private void handleResultsView(object sender)
		{
			if(lvResults.SelectedItems.Count > 0)
			{
                ListViewItem lvi = lvResults.SelectedItems[0];
				SearchItem item = lvi.Tag as SearchItem;
				try
				{
					Process.Start(item.Filepath);
				}
				catch(Win32Exception err)
				{
					// For these two native error codes the file is passed to shell32's
					// OpenAs_RunDLL, which asks the user which program to use. Any other
					// Win32Exception is swallowed.
					if((err.NativeErrorCode == -2147221003) || 
						(err.NativeErrorCode == 1155))
					{
						Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL "+item.Filepath);
					}
				}
			}
		}

		/// <summary>
		/// Opens the row's folder (item.Path, not the file) through the shell, and any
		/// Win32Exception is ignored.
		/// </summary>
		private void handleResultsFind(object sender)
		{
			if(lvResults.SelectedItems.Count > 0)
			{
                ListViewItem lvi = lvResults.SelectedItems[0];
                SearchItem item = lvi.Tag as SearchItem;
				try
				{
					Process.Start(item.Path);
				}
				catch(Win32Exception) {}
			}
		}

        /// <summary>
        /// Unlike View and Find, this passes every selected row. The form is shown without
        /// blocking, and sending waits for a separate SendEmail event.
        /// </summary>
        private void handleResultsEmail(object sender)
        {
            _processEmail.Clear();
            foreach (ListViewItem lvi in lvResults.SelectedItems)
            {
                SearchItem item = lvi.Tag as SearchItem;
                _processEmail.AddItem(item);
            }
            _processEmail.BringToFront();
            _processEmail.Show();
        }

        /// <summary>
        /// Up to 50 items inclusive are processed, and 51 or more only shows the warning. The lists
        /// are new before the worker starts because the worker clears and fills them. ShowDialog
        /// blocks, so the attachment loop reads the lists only after the dialog returns.
        /// </summary>
        private void handleSendEmail (object sender)
        {
            int nItems = _processEmail.RetItems.Count;
            if (nItems > 0)
            {
                // limit the number of pictures
                if (nItems <= 50)
                {
                    // create the attachments
                    _arrEmailAttachments = new ArrayList();
                    _arrEmailFilenames = new ArrayList();
                    SendEmailHelper sendEmailHelper = new SendEmailHelper();
                    string subject = string.Empty;
                    string body = string.Empty;
                    Thread emailProcessThread = new Thread(new ThreadStart(handleEmailProcessAsync));
                    emailProcessThread.Name = "Process Email";
                    ProgressDlg progressDlg = new ProgressDlg(emailProcessThread, 1);
                    progressDlg.Text = "Resizing Images";
                    progressDlg.ShowDialog();

                    // idx pairs each attachment path with the filename at the same position in
                    // _arrEmailFilenames.
                    int idx = 0;
                    string filename;
                    foreach (string attach in _arrEmailAttachments)
                    {
                        filename = _arrEmailFilenames[idx] as string;
                        sendEmailHelper.AddAttachment(attach, filename);
                        idx++;
                    }
                    // Nothing is sent and the chosen set is kept when every file was skipped or
                    // the run was cancelled, and it is also kept when the mail client fails.
                    if (_arrEmailAttachments.Count > 0)
                    {
                        subject = "Check these files out!";
                        body = "I attached some files for you to look at";
                        // A return of 0 is the only case that empties the chosen set.
                        if (sendEmailHelper.SendEmail(subject, body) == 0)
                        {
                            // clear the list of things to email
                            _processEmail.Clear();
                        }
                    }
                }
                else
                {
                    MessageBox.Show("You selected " + nItems + " pictures to be attached to Email. "  
                        + Application.ProductName + " allows a maximum of 50 pictures. Please reduce the number of pictures selected and try again.", "Too many pictures selected");
                
                }
            }
        }

        /// <summary>
        /// Runs on the "Process Email" thread and talks to the progress dialog only through
        /// DelegateHandler notifications. With an empty item list the loop never runs, so the
        /// division is never reached.
        /// </summary>
        public void handleEmailProcessAsync()
        {
            _arrEmailAttachments.Clear();
            _arrEmailFilenames.Clear();
            
            ArrayList arrItems = _processEmail.RetItems;
            ImageEmailQuality imageQuality = _processEmail.ImageQuality;            
            bool cancel = false;
            // The cancel value from this first report is overwritten before it is ever read.
            DelegateHandler.Instance.ProgressDlgUpdateNotify(this, "Resizing Images", 0, out cancel);

            long numTotal = arrItems.Count;
            long numDone = 0;
            int prevPercent = 0;

            string strFilepath;
            foreach (SearchItem item in arrItems)
            {
                // process image
                strFilepath = item.Filepath;
                numDone++;
                // Long arithmetic, and a report only when the integer percent changes. With 3
                // items the reports are 33, 66 and 100. With 250 items the first item gives
                // 100/250 = 0, so it sends no report, and the third gives 1.
                int percentDone = (int)(100 * numDone / numTotal);
                if (percentDone != prevPercent)
                {
                    prevPercent = percentDone;
                    DelegateHandler.Instance.ProgressDlgUpdateNotify(
                        this, "Resizing " + item.Filename, prevPercent, out cancel);
                }

                // Only pictures are re-encoded at the chosen quality and rotation, which may give
                // a different path. Other media are attached as they are.
                if (item.MediaType == SearchFlags.Image)
                {
                    strFilepath = CommonUtils.ProcessImage(item.Filepath, imageQuality, item.RotateAngle);
                }

                bool addAttachment = true;
                if (File.Exists(strFilepath))
                {
                    FileInfo fi = new FileInfo(strFilepath);
                    // Above 1048576 bytes (1 MiB) the user is asked from this worker thread with a
                    // Yes/No box, and No skips the file.
                    if (fi.Length > (1048576))
                    {
                        DialogResult dlgResult = MessageBox.Show(fi.Name + " is larger than 1 Megabyte in size. This will make it unsuitable to send by email. Are you sure you want to add it as an attachment?", "Large file", MessageBoxButtons.YesNo);
                        if (dlgResult == DialogResult.No)
                        {
                            addAttachment = false;
                        }
                    }
                }
                else
                {
                    // A path that does not exist, including a missing processed copy, is skipped
                    // without a message.
                    addAttachment = false;
                }
                // add to list to be attached
                if (addAttachment)
                {
                    _arrEmailAttachments.Add(strFilepath);
                    // The attachment name comes from the original file, so it stays the same even
                    // when strFilepath points at a processed copy.
                    FileInfo fi2 = new FileInfo(item.Filepath);
                    string strBaseFilename = fi2.Name;
                    _arrEmailFilenames.Add(strBaseFilename);
                }

                // Cancel is checked after each item. Clearing the attachments is enough for
                // handleSendEmail to send nothing, because it loops over that list.
                DelegateHandler.Instance.ProgressDlgGetCancelNotify(this, out cancel);
                if (cancel)
                {
                    _arrEmailAttachments.Clear();
                    break;
                }
            }
            // This runs on both the finished and the cancelled path.
            DelegateHandler.Instance.ProgressDlgHideNotify(this);
        }
		private void handleCloseProgram(object sender)
		{
            timerSearchListen.Stop();
            timerSearchListen.Enabled = false;
        }

		/// <summary>
		/// Brings the button state and tooltip back in line with Prefs after the setting changes
		/// elsewhere.
		/// </summary>
		private void handleAutoResizeChanged(object sender)
		{
			btnAutoResize.Checked = Prefs.Instance.AutoResizeImageOn;
            if (Prefs.Instance.AutoResizeImageOn)
            {
                toolTipButton.SetToolTip(btnAutoResize, "Automatically resize picture on copy is enabled.\nMaximum Dimensions: " + Prefs.Instance.AutoResizeImageSize.Width + " x " + Prefs.Instance.AutoResizeImageSize.Height);
            }
            else
            {
                toolTipButton.SetToolTip(btnAutoResize, "Automatically resize picture on copy is disabled.");
            }
		}
		/// <summary>
		/// Copies only the first selected row. When auto-resize is on, the bitmap comes from the
		/// resized copy and not from the original file.
		/// </summary>
		private void handleCopyToClipboard(object sender)
		{			
			if(lvResults.SelectedItems.Count > 0)
			{
                ListViewItem lvi = lvResults.SelectedItems[0];
				SearchItem item = lvi.Tag as SearchItem;
				try
				{
					string strFilepath = item.Filepath;
					if(Prefs.Instance.AutoResizeImageOn)
					{
						Size szResize = Prefs.Instance.AutoResizeImageSize;

                        strFilepath =
                            CommonUtils.ProcessImage(item.Filepath, szResize.Width, szResize.Height,item.RotateAngle);
					}
					// The clipboard gets a copy, so the file is not held open while it is there
					Bitmap img;
					using (Bitmap file = new Bitmap(strFilepath))
					{
						img = new Bitmap(file);
					}
                    DataObject data = new DataObject(img);
					// With copy set to false the data is not kept on the clipboard after the
					// application exits. Any exception in this block is ignored, and nothing is
					// copied.
					Clipboard.SetDataObject(data, false);
				}
				catch{}
			}
		}

        /// <summary>
        /// arrSelItems holds _lvRefList keys. Clearing and setting Selected both raise
        /// SelectedIndexChanged, which the flag keeps from being echoed back. An empty list just
        /// clears the selection, and the view scrolls to the first listed row.
        /// </summary>
        private void handleViewerSelectionChange(object sender, ArrayList arrSelItems)
        {
            // tell what is selected in the viewer on the results
            _selectionExternal = true;
            lvResults.SelectedItems.Clear();
            if (_lvRefList.Count > 0)
            {
                if (arrSelItems.Count > 0)
                {
                    foreach (int item in arrSelItems)
                    {
                        _selectionExternal = true;
                        ListViewItem lvi = _lvRefList[item] as ListViewItem;
                        lvi.Selected = true;
                    }
                    _selectionExternal = true;
                    {
                        int n = (int)arrSelItems[0];
                        ListViewItem lvi = _lvRefList[n] as ListViewItem;
                        lvResults.EnsureVisible(lvi.Index);
                        lvResults.Refresh();
                    }
                }
            }
            _selectionExternal = false;
        }
		/// <summary>
		/// Fills the rounded outline, then a 30 px title band clipped to that outline so the top
		/// corners stay round. It draws the title image, fills the button strip starting 9 px below
		/// the list, and draws the border last so it sits on top.
		/// </summary>
		private void paintBackground(Graphics g)
		{
			Pen penDark = new Pen(Color.Black, 2);
            SolidBrush sbBkgnd = new SolidBrush(Color.FromArgb(250, 250, 253));
            SolidBrush sbTitleBkgnd = new SolidBrush(Color.FromArgb(255, 60, 90, 130));    
            Rectangle regionBounds = new Rectangle(0, 0, this.ClientRectangle.Right - 1, this.ClientRectangle.Bottom - 1);
			GraphicsPath rcRgn = CommonUtils.GetRoundedRectanglePath(regionBounds, 3);
            g.FillPath(sbBkgnd, rcRgn);
            g.SetClip(rcRgn);	 // restrict drawing area
            g.FillRectangle(sbTitleBkgnd, 0, 0, ClientRectangle.Right - 1, 30);
            g.ResetClip();         // restore drawing area
			g.DrawLine(penDark, 0, 30, this.ClientRectangle.Right, 30);
			// The title image is loaded on every paint and disposed below.
			Image resultsTitle = CommonUtils.LoadMediaImage("Results.png");
			g.DrawImage(resultsTitle, 10, 4, resultsTitle.Width, resultsTitle.Height); 
			SolidBrush colourControls = new SolidBrush(Color.FromArgb(128,160,200));
			g.FillRectangle(colourControls, 1, lvResults.Bottom + 9, this.Width - 3, this.Height - lvResults.Bottom + 8);
            g.DrawLine(penDark, 0, lvResults.Bottom + 8, this.Width, lvResults.Bottom + 8);
			g.DrawPath(penDark, rcRgn);

			// What this paint made is released with it
			penDark.Dispose();
			sbBkgnd.Dispose();
			sbTitleBkgnd.Dispose();
			rcRgn.Dispose();
			resultsTitle.Dispose();
			colourControls.Dispose();
		}
		private void ResultsControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Anti-aliasing is set before painting so the rounded corners come out smooth.
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			paintBackground(e.Graphics);
		}

		/// <summary>
		/// Gives the button and tooltip their starting state from the saved preference.
		/// </summary>
		private void ResultsControl_Load(object sender, System.EventArgs e)
		{
			btnAutoResize.Checked = Prefs.Instance.AutoResizeImageOn;
            if (Prefs.Instance.AutoResizeImageOn)
            {
                toolTipButton.SetToolTip(btnAutoResize, "Automatically resize picture on copy is enabled.\nDimension: " + Prefs.Instance.AutoResizeImageSize.Width + " x " + Prefs.Instance.AutoResizeImageSize.Height);
            }
            else
            {
                toolTipButton.SetToolTip(btnAutoResize, "Automatically resize picture on copy is disabled.");
            }
		}

        private void timerSearchListen_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

		/// <summary>
		/// Flips the stored preference, then makes the button's check state and tooltip match it.
		/// </summary>
		private void btnAutoResize_Click(object sender, System.EventArgs e)
		{
			Prefs.Instance.AutoResizeImageOn = !Prefs.Instance.AutoResizeImageOn;
			btnAutoResize.Invalidate();
			if(Prefs.Instance.AutoResizeImageOn)
			{
                toolTipButton.SetToolTip(btnAutoResize, "Automatically resize picture on copy is enabled.\nDimension: " + Prefs.Instance.AutoResizeImageSize.Width + " x " + Prefs.Instance.AutoResizeImageSize.Height);
                btnAutoResize.Checked = true;
            }
			else
			{
				toolTipButton.SetToolTip(btnAutoResize, "Automatically resize picture on copy is disabled.");
                btnAutoResize.Checked = false;
			}
						
		}

		/// <summary>
		/// Goes through DelegateHandler so that the same handleResultsView runs as for a
		/// double-click.
		/// </summary>
		private void btnView_Click(object sender, System.EventArgs e)
		{
            DelegateHandler.Instance.ResultsViewNotify(this);
        }

		private void btnFind_Click(object sender, System.EventArgs e)
		{
            DelegateHandler.Instance.ResultsFindNotify(this);
        }

		private void btnMail_Click(object sender, System.EventArgs e)
		{
            DelegateHandler.Instance.ResultsEmailNotify(this);
        }

        /// <summary>
        /// When rows are selected, the first one goes to the viewer and the buttons are enabled. An
        /// empty selection leaves the buttons as they are, because lvResults_Click disables them.
        /// Unless the change came from the viewer, every selected SearchItem.Index is sent on,
        /// which may be an empty list.
        /// </summary>
        private void lvResults_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvResults.SelectedItems.Count > 0)
            {
                ListViewItem lvi = lvResults.SelectedItems[0];
                SearchItem item = lvi.Tag as SearchItem;
                DelegateHandler.Instance.ViewerChangeItemNotify(this, item);
                btnView.Enabled = true;
                btnFind.Enabled = true;
                btnMail.Enabled = true;
                DelegateHandler.Instance.SelectionChangedNotify(this, true);
            }
            if (!_selectionExternal)
            {
                ArrayList arrIdx = new ArrayList();
                foreach (ListViewItem lvi in lvResults.SelectedItems)
                {                    
                    SearchItem item = lvi.Tag as SearchItem;
                    arrIdx.Add(item.Index);
                }
                DelegateHandler.Instance.ResultsToViewerSelectionNotify(this, arrIdx);
            }
        }

        private void lvResults_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// A click that leaves nothing selected sends the viewer a blank SearchItem and an empty
        /// selection, disables the action buttons and reports that nothing is selected.
        /// </summary>
        private void lvResults_Click(object sender, EventArgs e)
        {
            // if no list selections then deselect handler
            if (lvResults.SelectedItems.Count == 0)
            {
                SearchItem item = new SearchItem("", SearchFlags.Image);
                DelegateHandler.Instance.ViewerChangeItemNotify(this, item);
                btnView.Enabled = false;
                btnFind.Enabled = false;
                btnMail.Enabled = false;
                string strResult;
                strResult = "Found: ";
                strResult += lvResults.Items.Count.ToString();
                strResult += " Picture";
                if (lvResults.Items.Count != 1)
                {
                    strResult += "s";
                }
                lblResultsCount.Text = strResult;
                ArrayList arrIdx = new ArrayList();
                DelegateHandler.Instance.ResultsToViewerSelectionNotify(this, arrIdx);
                DelegateHandler.Instance.SelectionChangedNotify(this, false);
            }
        }

        /// <summary>
        /// Every click sets the clicked column on the single sorter.
        /// </summary>
        private void lvResults_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Set the ListViewItemSorter property to the column sorter.
            lvResults.ListViewItemSorter = _columnSorter;
            _columnSorter.CurrentColumn = e.Column;

            // Call the sort method to manually sort.
            lvResults.Sort();

            // Reset the ListViewItemSorter property to null.
            lvResults.ListViewItemSorter = null;
        }

        private void lvResults_DoubleClick(object sender, EventArgs e)
        {
            DelegateHandler.Instance.ResultsViewNotify(this);
        }

        /// <summary>
        /// Packs the SearchItems of all selected rows into a SearchDataObject and starts a
        /// copy-only drag.
        /// </summary>
        private void lvResults_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (lvResults.SelectedItems.Count > 0)
            {
                SearchDataObject obj = new SearchDataObject();
                ArrayList objList = new ArrayList();
                foreach (ListViewItem lvi in lvResults.SelectedItems)
                {
                    SearchItem item = lvi.Tag as SearchItem;
                    objList.Add(item);
                }
                if (objList.Count > 0)
                {
                    obj.SetCustomData(objList);

                    DoDragDrop(obj, DragDropEffects.Copy);
                }
            }
        }

	}
}
