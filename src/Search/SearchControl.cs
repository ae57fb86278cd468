/*
 * Search panel that starts or stops a WMIAccess search and shows its progress. StartSearch, which
 * is also the Search button's handler, cancels a running search or turns the chosen place into a
 * folder for SearchFilterArgs, so one button serves as both Search and Stop. The constructor
 * subscribes to the StartSearch, SearchTask and EndSearch events on DelegateHandler, and Dispose
 * unsubscribes. Those handlers queue their control changes onto the UI thread, and
 * SearchControl_Paint draws the rounded panel and its title bar.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FindIt.Search
{
	/// <summary>
	/// The search panel: what to look for and where, the Search / Stop button, and while a search
	/// runs the busy bar and the folder being searched.
	/// </summary>
	public class SearchControl : System.Windows.Forms.UserControl
	{
		private Label lblSearchFor;
		private TextBox txtSearch;
		private RadioButton rbMyDocuments;
		private RadioButton rbAllDrives;
		private RadioButton rbCustom;
		private TextBox txtFolder;
		private Button btnBrowse;
		private Button btnSearch;
		private BusyBar busyBar1;
		private Label lblTask;
		private FolderBrowserDialog folderBrowserDialog1;

		public SearchControl()
		{
			InitializeComponent();
			// ResizeRedraw repaints the whole panel on every resize, because the outline and the
			// title bar are drawn from the client size.
			SetStyle(ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer
				| ControlStyles.ResizeRedraw, true);

			DelegateHandler.Instance.StartSearch += new StartSearchDelegate(handleStartSearch);
			DelegateHandler.Instance.SearchTask += new SearchTaskDelegate(handleSearchTask);
			DelegateHandler.Instance.EndSearch += new EndSearchDelegate(handleEndSearch);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Removing the handlers drops the singleton's references to this control, so later
				// search events don't call into a disposed control.
				DelegateHandler.Instance.StartSearch -= new StartSearchDelegate(handleStartSearch);
				DelegateHandler.Instance.SearchTask -= new SearchTaskDelegate(handleSearchTask);
				DelegateHandler.Instance.EndSearch -= new EndSearchDelegate(handleEndSearch);
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			Color panelColor = Color.FromArgb(100, 100, 110);
			this.lblSearchFor = new System.Windows.Forms.Label();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.rbMyDocuments = new System.Windows.Forms.RadioButton();
			this.rbAllDrives = new System.Windows.Forms.RadioButton();
			this.rbCustom = new System.Windows.Forms.RadioButton();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnSearch = new System.Windows.Forms.Button();
			this.busyBar1 = new FindIt.Search.BusyBar();
			this.lblTask = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			// 
			// lblSearchFor
			// 
			this.lblSearchFor.BackColor = panelColor;
			this.lblSearchFor.Location = new System.Drawing.Point(8, 35);
			this.lblSearchFor.Name = "lblSearchFor";
			this.lblSearchFor.Size = new System.Drawing.Size(210, 16);
			this.lblSearchFor.Text = "Search for (*.* for all pictures):";
			// 
			// txtSearch
			// 
			this.txtSearch.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtSearch.ForeColor = System.Drawing.SystemColors.WindowText;
			this.txtSearch.Location = new System.Drawing.Point(8, 52);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(210, 20);
			this.txtSearch.TabIndex = 0;
			// 
			// rbMyDocuments
			// 
			this.rbMyDocuments.BackColor = panelColor;
			this.rbMyDocuments.Checked = true;
			this.rbMyDocuments.Location = new System.Drawing.Point(8, 76);
			this.rbMyDocuments.Name = "rbMyDocuments";
			this.rbMyDocuments.Size = new System.Drawing.Size(210, 18);
			this.rbMyDocuments.TabIndex = 1;
			this.rbMyDocuments.Text = "My Documents";
			// 
			// rbAllDrives
			// 
			this.rbAllDrives.BackColor = panelColor;
			this.rbAllDrives.Location = new System.Drawing.Point(8, 94);
			this.rbAllDrives.Name = "rbAllDrives";
			this.rbAllDrives.Size = new System.Drawing.Size(210, 18);
			this.rbAllDrives.TabIndex = 2;
			this.rbAllDrives.Text = "All drives";
			// 
			// rbCustom
			// 
			this.rbCustom.BackColor = panelColor;
			this.rbCustom.Location = new System.Drawing.Point(8, 112);
			this.rbCustom.Name = "rbCustom";
			this.rbCustom.Size = new System.Drawing.Size(62, 18);
			this.rbCustom.TabIndex = 3;
			this.rbCustom.Text = "Folder:";
			// 
			// txtFolder
			// 
			this.txtFolder.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.txtFolder.ForeColor = System.Drawing.SystemColors.WindowText;
			this.txtFolder.Location = new System.Drawing.Point(72, 111);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(118, 20);
			this.txtFolder.TabIndex = 4;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnBrowse.BackColor = System.Drawing.SystemColors.Control;
			this.btnBrowse.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnBrowse.Location = new System.Drawing.Point(194, 110);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 21);
			this.btnBrowse.TabIndex = 5;
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnSearch
			// 
			this.btnSearch.BackColor = System.Drawing.SystemColors.Control;
			this.btnSearch.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnSearch.Location = new System.Drawing.Point(8, 138);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(70, 24);
			this.btnSearch.TabIndex = 6;
			this.btnSearch.Text = "Search";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// busyBar1
			// 
			this.busyBar1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.busyBar1.Location = new System.Drawing.Point(86, 145);
			this.busyBar1.Name = "busyBar1";
			this.busyBar1.Size = new System.Drawing.Size(132, 10);
			// 
			// lblTask
			// 
			this.lblTask.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.lblTask.BackColor = panelColor;
			this.lblTask.Location = new System.Drawing.Point(8, 168);
			this.lblTask.Name = "lblTask";
			this.lblTask.Size = new System.Drawing.Size(210, 16);
			// 
			// SearchControl
			// 
			this.Controls.Add(this.lblSearchFor);
			this.Controls.Add(this.txtSearch);
			this.Controls.Add(this.rbMyDocuments);
			this.Controls.Add(this.rbAllDrives);
			this.Controls.Add(this.rbCustom);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnSearch);
			this.Controls.Add(this.busyBar1);
			this.Controls.Add(this.lblTask);
			this.Name = "SearchControl";
			this.Size = new System.Drawing.Size(226, 190);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SearchControl_Paint);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Stops the running search, or starts one with the text and the place chosen here.
		/// </summary>
		public void StartSearch()
		{
			// While a search is busy the button reads Stop, so this call cancels the search
			// instead of starting a second one.
			if (WMIAccess.Instance.IsBusy)
			{
				WMIAccess.Instance.CancelSearch();
				return;
			}

			string searchDir;
			if (rbAllDrives.Checked)
			{
				// WMIAccess reads an empty folder as every drive
				searchDir = string.Empty;
			}
			else if (rbCustom.Checked)
			{
				searchDir = txtFolder.Text.Trim();
				if (searchDir.Length == 0)
				{
					MessageBox.Show("Please choose the folder to search.", Application.ProductName);
					return;
				}
			}
			else
			{
				// My Documents, the default choice, is the Personal special folder.
				searchDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			// The media type comes from WMIAccess.MediaMode, and the search text is passed
			// untrimmed.
			WMIAccess.Instance.SearchActiveDrives(
				new SearchFilterArgs(WMIAccess.Instance.MediaMode, txtSearch.Text, searchDir));
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			StartSearch();
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				txtFolder.Text = folderBrowserDialog1.SelectedPath;
				// Picking a folder also selects the Folder option, so the next search uses that
				// folder.
				rbCustom.Checked = true;
			}
		}

		/// <summary>
		/// The search notifications come on the search thread: the controls are changed on the
		/// UI thread.
		/// </summary>
		private void runOnUIThread(MethodInvoker method)
		{
			// BeginInvoke throws when the control has no handle, so updates that arrive before the
			// handle exists or after it is destroyed are dropped.
			if (IsHandleCreated)
			{
				BeginInvoke(method);
			}
		}

		private void handleStartSearch(object sender)
		{
			runOnUIThread(delegate
			{
				busyBar1.IsActive = true;
				btnSearch.Text = "Stop";
			});
		}

		private void handleSearchTask(object sender, string task)
		{
			runOnUIThread(delegate { lblTask.Text = task; });
		}

		private void handleEndSearch(object sender)
		{
			runOnUIThread(delegate
			{
				busyBar1.IsActive = false;
				btnSearch.Text = "Search";
				lblTask.Text = string.Empty;
			});
		}

		private void SearchControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Pen penDark = new Pen(Color.Black, 2);
			SolidBrush sbBkgnd = new SolidBrush(Color.FromArgb(100, 100, 110));
			SolidBrush sbTitleBkgnd = new SolidBrush(Color.FromArgb(255, 60, 90, 130));
			// One pixel short on the right and bottom, so the 2 px outline stays inside.
			Rectangle regionBounds = new Rectangle(0, 0, ClientRectangle.Right - 1, ClientRectangle.Bottom - 1);
			GraphicsPath rcRgn = CommonUtils.GetRoundedRectanglePath(regionBounds, 3);
			e.Graphics.FillPath(sbBkgnd, rcRgn);
			e.Graphics.SetClip(rcRgn);
			// Clipping to the rounded path keeps the title bar's top corners rounded.
			e.Graphics.FillRectangle(sbTitleBkgnd, 0, 0, ClientRectangle.Right - 1, 30);
			e.Graphics.ResetClip();
			// The divider is drawn after ResetClip, so it spans the full width along the title
			// bar's bottom edge.
			e.Graphics.DrawLine(penDark, 0, 30, ClientRectangle.Right, 30);
			Font titleFont = new Font("Trebuchet MS", 12, FontStyle.Bold | FontStyle.Italic);
			e.Graphics.DrawString("Search", titleFont, Brushes.White, 10, 5);
			e.Graphics.DrawPath(penDark, rcRgn);
		}
	}
}
