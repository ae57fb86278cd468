/*
 * Runs the main window of a search program. A search control and a results list sit on the left of
 * a split panel, and a preview pane sits on the right. Menu commands go to these controls either
 * by direct calls or through DelegateHandler notifications. The constructor loads Prefs and
 * subscribes to DelegateHandler events. Load checks the unlock state and restores saved window
 * bounds, and Closing cancels any running search, deletes temp files and saves the bounds back to
 * Prefs. The form paints its own background, header and shadows around panelMain.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using BravaLor.PTGControls.HelpViewer;
using BravaLor.Security;
using FindIt.Search;
using FindIt.Results;
using FindIt.Preview;

namespace FindIt
{
	public class FindItMainForm : Form
	{
		/// <summary>
		/// Win32 import that reports whether a virtual key is down at the moment of the call.
		/// </summary>
		[DllImport("user32")]
		public static extern short GetAsyncKeyState(int vKey);

        private string _remoteHelp = "http://www.software-vendor.example/help/4097/PicToGoHelp.aspx";
        /// <summary>
        /// Built from the startup directory and passed with _remoteHelp to HelpViewer.LaunchHelp by
        /// both the help button and the help menu item.
        /// </summary>
        private string _localHelp = Application.StartupPath + @"\help\PicToGoHelp.htm";

		/// <summary>
		/// Singleton kept so menuTools_Popup can read IsBusy when the menu opens.
		/// </summary>
		WMIAccess _wmiAccess;
		private MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuAbout;
		private Panel panelMain;
		private FindIt.Search.SearchControl searchControl1;
		private FindIt.Results.ResultsControl resultsControl1;
		private FindIt.Preview.PreviewControl previewControl1;
		private CustomPanel customPanelLeft;
		private CustomSplitter customSplitter1;
		private CustomPanel customPanelRight;
		private MenuItem menuTools;
		private MenuItem menuView;
		private MenuItem menuFind;
		private MenuItem menuEmail;
		private MenuItem menuSearch;
		private MenuItem menuToolsSeparator;
		private MenuItem menuToolsSeparator2;
		private MenuItem menuAutoSizeImage;
		private MenuItem menuCopy;
		private CustomButton btnHelp;
		private ToolTip toolTip1;
        private MenuItem menuPTGHelp;
        private CustomButton btnUnlock;
		private System.ComponentModel.IContainer components;

		public FindItMainForm()
		{
			InitializeComponent();
			
			// With Opaque set the background is not erased first, so FindItMainForm_Paint must
			// cover the whole client area. ResizeRedraw repaints on every resize, and DoubleBuffer
			// draws off-screen to avoid flicker.
			SetStyle(ControlStyles.Opaque | ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer, true);	
			// Must load before FindItMainForm_Load reads AppSize, AppLocation and AppWindowState.
			Prefs.Instance.Load();
			_wmiAccess = WMIAccess.Instance;

			// Shown by default and hidden only when already unlocked. Load and btnUnlock_Click
			// also hide it after a successful key prompt.
			btnUnlock.Visible = true;
			if (Security.IsUnlocked(4097))
			{
				btnUnlock.Visible = false;
			}

			// Lets other controls move focus to themselves. When a search ends, the Search menu
			// text is reset, undoing the "Stop &Search" that menuTools_Popup may have set.
			DelegateHandler.Instance.SetActiveControl += new SetActiveControlDelegate(handleSetActiveControl);
			DelegateHandler.Instance.EndSearch += new EndSearchDelegate(handleEndSearch);
		}
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FindItMainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuCopy = new System.Windows.Forms.MenuItem();
			this.menuTools = new System.Windows.Forms.MenuItem();
			this.menuSearch = new System.Windows.Forms.MenuItem();
			this.menuToolsSeparator = new System.Windows.Forms.MenuItem();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.menuFind = new System.Windows.Forms.MenuItem();
			this.menuEmail = new System.Windows.Forms.MenuItem();
			this.menuToolsSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuAutoSizeImage = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuPTGHelp = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.panelMain = new System.Windows.Forms.Panel();
			this.customPanelRight = new CustomPanel();
			this.previewControl1 = new FindIt.Preview.PreviewControl();
			this.customSplitter1 = new CustomSplitter();
			this.customPanelLeft = new CustomPanel();
			this.resultsControl1 = new FindIt.Results.ResultsControl();
			this.searchControl1 = new FindIt.Search.SearchControl();
			this.btnHelp = new CustomButton();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.btnUnlock = new CustomButton();
			this.panelMain.SuspendLayout();
			this.customPanelRight.SuspendLayout();
			this.customPanelLeft.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuFile,
																					  this.menuEdit,
																					  this.menuTools,
																					  this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuExit});
			this.menuFile.Text = "&File";
			// 
			// menuExit
			// 
			this.menuExit.Index = 0;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuEdit
			// 
			this.menuEdit.Index = 1;
			this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuCopy});
			this.menuEdit.Text = "&Edit";
			this.menuEdit.Popup += new System.EventHandler(this.menuEdit_Popup);
			// 
			// menuCopy
			// 
			this.menuCopy.Index = 0;
			this.menuCopy.Text = "&Copy";
			this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
			// 
			// menuTools
			// 
			this.menuTools.Index = 2;
			this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuSearch,
																					  this.menuToolsSeparator,
																					  this.menuView,
																					  this.menuFind,
																					  this.menuEmail,
																					  this.menuToolsSeparator2,
																					  this.menuAutoSizeImage});
			this.menuTools.Text = "&Tools";
			this.menuTools.Popup += new System.EventHandler(this.menuTools_Popup);
			// 
			// menuSearch
			// 
			this.menuSearch.Index = 0;
			this.menuSearch.Text = "&Search";
			this.menuSearch.Click += new System.EventHandler(this.menuSearch_Click);
			// 
			// menuToolsSeparator
			// 
			this.menuToolsSeparator.Index = 1;
			this.menuToolsSeparator.Text = "-";
			// 
			// menuView
			// 
			this.menuView.Index = 2;
			this.menuView.Text = "&View";
			this.menuView.Click += new System.EventHandler(this.menuView_Click);
			// 
			// menuFind
			// 
			this.menuFind.Index = 3;
			this.menuFind.Text = "&Find";
			this.menuFind.Click += new System.EventHandler(this.menuFind_Click);
			// 
			// menuEmail
			// 
			this.menuEmail.Index = 4;
			this.menuEmail.Text = "&Email";
			this.menuEmail.Click += new System.EventHandler(this.menuEmail_Click);
			// 
			// menuToolsSeparator2
			// 
			this.menuToolsSeparator2.Index = 5;
			this.menuToolsSeparator2.Text = "-";
			// 
			// menuAutoSizeImage
			// 
			this.menuAutoSizeImage.Index = 6;
			this.menuAutoSizeImage.Text = "Auto-Size Image...";
			this.menuAutoSizeImage.Click += new System.EventHandler(this.menuAutoSizeImage_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 3;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuPTGHelp,
                                                                                      this.menuAbout});
			this.menuHelp.Text = "&Help";
			// 
			// menuPTGHelp
			// 
			this.menuPTGHelp.Index = 0;
			this.menuPTGHelp.Text = "Picture To Go Help...";
			this.menuPTGHelp.Click += new System.EventHandler(this.menuPTGHelp_Click);
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 1;
			this.menuAbout.Text = "&About...";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);	
			// 
			// panelMain
			// 
			this.panelMain.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.panelMain.Controls.Add(this.customPanelRight);
			this.panelMain.Controls.Add(this.customSplitter1);
			this.panelMain.Controls.Add(this.customPanelLeft);
			this.panelMain.Location = new System.Drawing.Point(16, 48);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(648, 488);
			this.panelMain.TabIndex = 0;
			// 
			// customPanelRight
			// 
			this.customPanelRight.BackColor = System.Drawing.Color.DarkBlue;
			this.customPanelRight.Controls.Add(this.previewControl1);
			this.customPanelRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.customPanelRight.Location = new System.Drawing.Point(253, 0);
			this.customPanelRight.Name = "customPanelRight";
			this.customPanelRight.Size = new System.Drawing.Size(395, 488);
			this.customPanelRight.TabIndex = 2;
			// 
			// previewControl1
			// 
			this.previewControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.previewControl1.BackColor = System.Drawing.Color.AliceBlue;
			this.previewControl1.Location = new System.Drawing.Point(8, 11);
			this.previewControl1.Name = "previewControl1";
			this.previewControl1.SearchRightBorder = 0;
			this.previewControl1.Size = new System.Drawing.Size(376, 469);
			this.previewControl1.TabIndex = 0;
			// 
			// customSplitter1
			// 
			this.customSplitter1.Location = new System.Drawing.Point(250, 0);
			this.customSplitter1.MinExtra = 360;
			this.customSplitter1.MinSize = 240;
			this.customSplitter1.Name = "customSplitter1";
			this.customSplitter1.Size = new System.Drawing.Size(3, 488);
			this.customSplitter1.TabIndex = 1;
			this.customSplitter1.TabStop = false;
			this.customSplitter1.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.customSplitter1_SplitterMoving);
			// 
			// customPanelLeft
			// 
			this.customPanelLeft.BackColor = System.Drawing.Color.DarkBlue;
			this.customPanelLeft.Controls.Add(this.resultsControl1);
			this.customPanelLeft.Controls.Add(this.searchControl1);
			this.customPanelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.customPanelLeft.Location = new System.Drawing.Point(0, 0);
			this.customPanelLeft.Name = "customPanelLeft";
			this.customPanelLeft.Size = new System.Drawing.Size(250, 488);
			this.customPanelLeft.TabIndex = 0;			
			// 
			// resultsControl1
			// 
			this.resultsControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.resultsControl1.BackColor = System.Drawing.Color.GhostWhite;
			this.resultsControl1.Location = new System.Drawing.Point(15, 208);
			this.resultsControl1.Name = "resultsControl1";
			this.resultsControl1.Size = new System.Drawing.Size(224, 272);
			this.resultsControl1.TabIndex = 1;
			// 
			// searchControl1
			// 
			this.searchControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.searchControl1.BackColor = System.Drawing.Color.GhostWhite;
			this.searchControl1.ForeColor = System.Drawing.Color.GhostWhite;
			this.searchControl1.Location = new System.Drawing.Point(14, 10);
			this.searchControl1.Name = "searchControl1";
			this.searchControl1.Size = new System.Drawing.Size(226, 190);
			this.searchControl1.TabIndex = 0;
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnHelp.BackColor = System.Drawing.Color.FromArgb(80, 80, 80);
			this.btnHelp.ClickImage = ((System.Drawing.Image)(resources.GetObject("btnHelp.ClickImage")));
			this.btnHelp.DisabledImage = null;
			this.btnHelp.HighlightImage = ((System.Drawing.Image)(resources.GetObject("btnHelp.HighlightImage")));
			this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
			this.btnHelp.Location = new System.Drawing.Point(627, 13);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(35, 35);
			this.btnHelp.TabIndex = 1;
			this.toolTip1.SetToolTip(this.btnHelp, "Picture To Go Help");
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnUnlock
			// 
			this.btnUnlock.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnUnlock.BackColor = System.Drawing.Color.FromArgb(80, 80, 80);
			this.btnUnlock.ClickImage = ((System.Drawing.Image)(resources.GetObject("btnUnlock.ClickImage")));
			this.btnUnlock.DisabledImage = null;
			this.btnUnlock.HighlightImage = ((System.Drawing.Image)(resources.GetObject("btnUnlock.HighlightImage")));
			this.btnUnlock.Image = ((System.Drawing.Image)(resources.GetObject("btnUnlock.Image")));
			this.btnUnlock.Location = new System.Drawing.Point(600, 13);
			this.btnUnlock.Name = "btnUnlock";
			this.btnUnlock.Size = new System.Drawing.Size(24, 34);
			this.btnUnlock.TabIndex = 2;
			this.btnUnlock.Text = "customButton1";
			this.toolTip1.SetToolTip(this.btnUnlock, "Unlock Picture To Go");
			this.btnUnlock.Click += new System.EventHandler(this.btnUnlock_Click);
			// 
			// FindItMainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(680, 569);
			this.Controls.Add(this.btnUnlock);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.panelMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(600, 560);
			this.Name = "FindItMainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
			this.Text = "Picture To Go™";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FindItMainForm_Closing);
			this.Load += new System.EventHandler(this.FindItMainForm_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FindItMainForm_Paint);
			this.panelMain.ResumeLayout(false);
			this.customPanelRight.ResumeLayout(false);
			this.customPanelLeft.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		[STAThread]
		static void Main() 
		{
			// Registered before the form runs, so unhandled UI-thread exceptions go to
			// handleException.
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(handleException);
			Application.EnableVisualStyles();
			Application.DoEvents();
			SingleApplication.Run(new FindItMainForm());
		}

		private static void handleException(object sender, System.Threading.ThreadExceptionEventArgs e) 
		{
			// ObjectDisposedException is dropped silently. Every other exception is shown with its
			// full ToString, including the stack trace.
			if (e.Exception is ObjectDisposedException) 
			{
				// Ignore
				return;
			}
			MessageBox.Show(Application.ProductName + " has generated an error: \n" + e.Exception.ToString());
		}    

		private void handleSetActiveControl(object sender) 
		{
			// The sender must be a Control, or the cast throws.
			ActiveControl = ((Control)sender);
		}

		private void handleEndSearch(object sender)
		{
			menuSearch.Text = "&Search";
		}
		
		private void FindItMainForm_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			Image backgroundImageMarble = CommonUtils.LoadMediaImage("MarbleBackground.jpg");
			Image ptglogo = CommonUtils.LoadMediaImage("PictureToGo.png");
			Image bclogo = CommonUtils.LoadMediaImage("GalteNexSmallLogo.png");
			SolidBrush sbShadow = new SolidBrush(Color.FromArgb(50, 0, 0, 0));
			SolidBrush sbBlack = new SolidBrush(Color.Black);
			Bitmap bmMarbleTexture = new Bitmap(backgroundImageMarble);

			SolidBrush sbGrayHeader = new SolidBrush(Color.FromArgb(80, 80, 80));
			TextureBrush mtb = new TextureBrush(bmMarbleTexture);
			// Black band across the top 100 pixels, with the marble texture tiled over everything
			// below it.
			e.Graphics.FillRectangle(sbBlack, 0, 0, Width, 100);
			e.Graphics.FillRectangle(mtb, 0, 100, Width, Height - 100);

			// With the designer layout (panelMain.Top 48), the height is 23 and the rectangle
			// spans y 12 to 71. It runs behind the panel, so only its upper 36 pixels and rounded
			// top show as a header.
			int ptgRegionHeight = panelMain.Top - 25;
			Rectangle rectToFill = new Rectangle(panelMain.Left, panelMain.Top - 36, 
				panelMain.Width + 1, ptgRegionHeight + 36);
			rectToFill.Offset(-1, 0);
			GraphicsPath path = CommonUtils.GetRoundedRectanglePath(rectToFill, 3);
			
			e.Graphics.FillPath(sbGrayHeader, path);

			e.Graphics.DrawImage(bclogo, rectToFill.Left - 3, rectToFill.Top - 5, 
				bclogo.Width, bclogo.Height);
			
			e.Graphics.DrawImage(ptglogo, bclogo.Width + 12, rectToFill.Top + 2, ptglogo.Width, ptglogo.Height);
			
			// Three strips of widths 1, 2 and 3 start at the panel's right edge, each at alpha 50.
			// The column nearest the edge gets three layers and the outer one gets one, so the
			// shadow fades outward.
			for (int i = 0; i < 3; i++)
			{
				Rectangle rect = new Rectangle(panelMain.Right, panelMain.Top, i+1, panelMain.Height);
				e.Graphics.FillRectangle(sbShadow, rect);
			}

			// With the designer sizes this is 569 - 48 - 488 - 10 = 23 pixels of footer.
			int restOfSpace = ClientRectangle.Height - panelMain.Top - panelMain.Height - 10;
			Rectangle rectShadow = new Rectangle(panelMain.Left, panelMain.Bottom - 20, panelMain.Width, 
				restOfSpace + 20);

			// The clip starts at the panel's bottom, so the rounded rectangle's upper corners,
			// which begin 20 pixels higher, are hidden and only its lower curve shows. The clip
			// stays in force for the DrawString below.
			Rectangle rectShadowClip = new Rectangle(panelMain.Left, panelMain.Bottom, 
				panelMain.Width + 3, restOfSpace + 3);
			e.Graphics.SetClip(rectShadowClip);
			GraphicsPath g = CommonUtils.GetRoundedRectanglePath(rectShadow, 14);
			e.Graphics.FillPath(sbBlack, g);
			// Each pass shifts the shape 1 pixel down and right and fills it with the translucent
			// brush, building a soft edge. The previous path is disposed before it is replaced.
			for (int i = 0; i < 3; i++)
			{
				rectShadow.Offset(1, 1);
				g.Dispose();
				g = CommonUtils.GetRoundedRectanglePath(rectShadow, 20);
				e.Graphics.FillPath(sbShadow, g);			
			}

			Font f = new Font("Trebuchet MS", 8);
			SolidBrush sb = new SolidBrush(Color.Gray);
			string s = "Copyright 2005, Example Software LLC, All Rights Reserved";

			e.Graphics.DrawString(s, f, sb, panelMain.Left + 20, panelMain.Bottom + 3);

			// What this paint made is released with it
			backgroundImageMarble.Dispose();
			ptglogo.Dispose();
			bclogo.Dispose();
			sbShadow.Dispose();
			sbBlack.Dispose();
			mtb.Dispose();
			bmMarbleTexture.Dispose();
			sbGrayHeader.Dispose();
			path.Dispose();
			g.Dispose();
			f.Dispose();
			sb.Dispose();
		}

		private void FindItMainForm_Load(object sender, EventArgs e)
		{
			Text = Application.ProductName + "™";
			// If the product is locked, a key prompt is shown. A false return closes the form. A
			// true return with the product still locked continues in demo mode with a title
			// suffix.
			if (!Security.IsUnlocked(4097))
			{
				if (Security.PromptForKey(4097, Application.ProductName + "™", "http://www.software-vendor.example?i=4097"))
				{
					if (!Security.IsUnlocked(4097))
					{
						Text = Application.ProductName + "™ - DEMO";
					}
					else
					{
						btnUnlock.Visible = false;
					}
				}
				else
				{
					Close();
					return;
				}
			}
			// Bounds are restored only when both saved dimensions are positive. Otherwise the form
			// keeps WindowsDefaultBounds.
			if (Prefs.Instance.AppSize.Width > 0)
			{
				if (Prefs.Instance.AppSize.Height > 0)
				{
					Size = Prefs.Instance.AppSize;
					Location = Prefs.Instance.AppLocation;
					WindowState = Prefs.Instance.AppWindowState;
				}
			}
		}
		
		private void FindItMainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Stops the search and notifies listeners of the close before temp files are deleted
			// and preferences saved.
			WMIAccess.Instance.CancelSearch();
			
			DelegateHandler.Instance.CloseProgramNotify(this);
			TempFileHolder.Instance.DeleteFiles();
			
			Prefs p = Prefs.Instance;

			// Store the window state before forcing Normal, so the Location and Size read below
			// are the restored bounds, not the maximized or minimized ones. A minimized window is
			// stored as Normal, so the next start is not minimized.
			p.AppWindowState = (WindowState == FormWindowState.Minimized) ? FormWindowState.Normal : WindowState;
			this.WindowState = FormWindowState.Normal;
			
			p.AppLocation = Location;
			p.AppSize = Size;
			p.Persist();
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}


		private void menuSearch_Click(object sender, System.EventArgs e)
		{
			searchControl1.StartSearch();
		}

		private void menuView_Click(object sender, System.EventArgs e)
		{
			DelegateHandler.Instance.ResultsViewNotify(this);
		}

		private void menuFind_Click(object sender, System.EventArgs e)
		{
			DelegateHandler.Instance.ResultsFindNotify(this);
		}

		private void menuEmail_Click(object sender, System.EventArgs e)
		{
			DelegateHandler.Instance.ResultsEmailNotify(this);
		}

		private void menuTools_Popup(object sender, System.EventArgs e)
		{
			// Decided each time the menu opens, so the item toggles between starting and stopping
			// a search.
			if (_wmiAccess.IsBusy)
			{
				menuSearch.Text = "Stop &Search";
			}
			else
			{
				menuSearch.Text = "&Search";
			}

			// View, Find and Email are enabled only while the results list has a selection.
			if (resultsControl1.HasSelection)
			{
				menuView.Enabled = true;
				menuFind.Enabled = true;
				menuEmail.Enabled = true;
			}
			else
			{
				menuView.Enabled = false;
				menuFind.Enabled = false;
				menuEmail.Enabled = false;
			}
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			AboutBox aboutBox = new AboutBox();
			aboutBox.ShowDialog();
		}

		private void menuPrefs_Click(object sender, System.EventArgs e)
		{
		}

		private void menuAutoSizeImage_Click(object sender, System.EventArgs e)
		{
			AutoResizeImageDlg autoResizeImageDlg = new AutoResizeImageDlg();
			autoResizeImageDlg.ShowDialog();
		}

		private void customSplitter1_SplitterMoving(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
		}
		
		private void customPanelLeft_Resize(object sender, EventArgs e)
		{
			this.Update();
			this.Invalidate();
		}

		private void menuCopy_Click(object sender, System.EventArgs e)
		{
			DelegateHandler.Instance.CopyToClipboardNotify(this);
		}

		private void menuEdit_Popup(object sender, System.EventArgs e)
		{
			// Copy follows the same selection rule as the Tools items.
			if (resultsControl1.HasSelection)
			{
				menuCopy.Enabled = true;
			}
			else
			{
				menuCopy.Enabled = false;
			}
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			HelpViewer.LaunchHelp(this, _localHelp, _remoteHelp);
		}

        private void menuPTGHelp_Click(object sender, System.EventArgs e)
        {
            // Same call as btnHelp_Click, so both entries open identical help.
            HelpViewer.LaunchHelp(this, _localHelp, _remoteHelp);
        }


		private void btnUnlock_Click(object sender, System.EventArgs e)
		{
			// The prompt's return value is ignored. The unlock state is read again afterwards, and
			// only a successful unlock hides the button and drops any "DEMO" title suffix.
			Security.PromptForKey(4097, Application.ProductName + "™",
				"http://www.software-vendor.example?i=4097");
			if (Security.IsUnlocked(4097))
			{
				btnUnlock.Visible = false;
				Text = Application.ProductName + "™";
			}
		}
	}
}
