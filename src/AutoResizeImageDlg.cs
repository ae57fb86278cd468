/*
 * Edits two Prefs settings, the auto-resize switch and its largest size. The constructor copies
 * them into the controls, and the OK handler checks the text, writes the settings back and raises
 * AutoResizeChangedNotify so that listeners see the change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FindIt
{
	/// <summary>
	/// Tools > Auto-Size Image: turns auto-resize on or off and sets the largest width and height
	/// that a copied or dragged picture keeps.
	/// </summary>
	public class AutoResizeImageDlg : Form
	{
		private CheckBox chkAutoResize;
		private Label lblWidth;
		private TextBox txtWidth;
		private Label lblHeight;
		private TextBox txtHeight;
		private Button btnOK;
		private Button btnCancel;

		public AutoResizeImageDlg()
		{
			InitializeComponent();
			chkAutoResize.Checked = Prefs.Instance.AutoResizeImageOn;
			txtWidth.Text = Prefs.Instance.AutoResizeImageSize.Width.ToString();
			txtHeight.Text = Prefs.Instance.AutoResizeImageSize.Height.ToString();
		}

		private void InitializeComponent()
		{
			this.chkAutoResize = new System.Windows.Forms.CheckBox();
			this.lblWidth = new System.Windows.Forms.Label();
			this.txtWidth = new System.Windows.Forms.TextBox();
			this.lblHeight = new System.Windows.Forms.Label();
			this.txtHeight = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkAutoResize
			// 
			this.chkAutoResize.Location = new System.Drawing.Point(16, 12);
			this.chkAutoResize.Name = "chkAutoResize";
			this.chkAutoResize.Size = new System.Drawing.Size(260, 24);
			this.chkAutoResize.TabIndex = 0;
			this.chkAutoResize.Text = "Automatically resize pictures on copy";
			// 
			// lblWidth
			// 
			this.lblWidth.Location = new System.Drawing.Point(16, 48);
			this.lblWidth.Name = "lblWidth";
			this.lblWidth.Size = new System.Drawing.Size(110, 20);
			this.lblWidth.Text = "Maximum width:";
			// 
			// txtWidth
			// 
			this.txtWidth.Location = new System.Drawing.Point(130, 46);
			this.txtWidth.Name = "txtWidth";
			this.txtWidth.Size = new System.Drawing.Size(70, 20);
			this.txtWidth.TabIndex = 1;
			// 
			// lblHeight
			// 
			this.lblHeight.Location = new System.Drawing.Point(16, 78);
			this.lblHeight.Name = "lblHeight";
			this.lblHeight.Size = new System.Drawing.Size(110, 20);
			this.lblHeight.Text = "Maximum height:";
			// 
			// txtHeight
			// 
			this.txtHeight.Location = new System.Drawing.Point(130, 76);
			this.txtHeight.Name = "txtHeight";
			this.txtHeight.Size = new System.Drawing.Size(70, 20);
			this.txtHeight.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(120, 112);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(201, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// AutoResizeImageDlg
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 148);
			this.Controls.Add(this.chkAutoResize);
			this.Controls.Add(this.lblWidth);
			this.Controls.Add(this.txtWidth);
			this.Controls.Add(this.lblHeight);
			this.Controls.Add(this.txtHeight);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutoResizeImageDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Auto-Size Image";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Stores the settings and tells the results panel. The size is stored when both values are
		/// positive whole numbers; otherwise, with auto-resize checked, the dialog says so and stays
		/// open, and with it unchecked the stored size is kept.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The && chain stops at the first failing test, so a 0, a negative number or
			// non-numeric text in either box sends control to the else branch.
			int width, height;
			if (int.TryParse(txtWidth.Text, out width) && width > 0 &&
				int.TryParse(txtHeight.Text, out height) && height > 0)
			{
				Prefs.Instance.AutoResizeImageSize = new Size(width, height);
			}
			else if (chkAutoResize.Checked)
			{
				MessageBox.Show("The maximum width and height must be whole numbers greater than 0.", Text);
				return;
			}
			Prefs.Instance.AutoResizeImageOn = chkAutoResize.Checked;
			DelegateHandler.Instance.AutoResizeChangedNotify(this);
			// btnOK has no DialogResult of its own, so only this line closes the dialog, and the
			// early return above keeps it open.
			DialogResult = DialogResult.OK;
		}
	}
}
