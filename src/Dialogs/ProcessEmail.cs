/*
 * Collects the pictures chosen for email and the quality to send them at. The results panel fills
 * the form through Clear and AddItem. Send hides it and raises SendEmailNotify with the form as
 * sender, so RetItems and ImageQuality can be read from that sender.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FindIt.Dialogs
{
	/// <summary>
	/// Lists the pictures chosen for email and the quality to send them at. The results panel
	/// makes one and reuses it: Send and closing only hide it.
	/// </summary>
	public class ProcessEmail : Form
	{
		/// <summary>
		/// Kept in step with lbItems, since Clear and AddItem change both, so each list holds the
		/// same SearchItems in the same order.
		/// </summary>
		private ArrayList _items;

		private Label lblItems;
		private ListBox lbItems;
		private Label lblQuality;
		private ComboBox cbQuality;
		private Button btnSend;
		private Button btnCancel;

		/// <summary>
		/// The chosen SearchItems.
		/// </summary>
		public ArrayList RetItems
		{
			get { return _items; }
		}

		public ImageEmailQuality ImageQuality
		{
			// The cast always has a value to read, because the list is a DropDownList filled only
			// with ImageEmailQuality values and preset to Internet.
			get { return (ImageEmailQuality) cbQuality.SelectedItem; }
		}

		public ProcessEmail()
		{
			InitializeComponent();
			_items = new ArrayList();
			cbQuality.Items.AddRange(new object[] {
				ImageEmailQuality.Thumbnail, ImageEmailQuality.Internet, ImageEmailQuality.Original});
			cbQuality.SelectedItem = ImageEmailQuality.Internet;
		}

		private void InitializeComponent()
		{
			this.lblItems = new System.Windows.Forms.Label();
			this.lbItems = new System.Windows.Forms.ListBox();
			this.lblQuality = new System.Windows.Forms.Label();
			this.cbQuality = new System.Windows.Forms.ComboBox();
			this.btnSend = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblItems
			// 
			this.lblItems.Location = new System.Drawing.Point(12, 10);
			this.lblItems.Name = "lblItems";
			this.lblItems.Size = new System.Drawing.Size(260, 18);
			this.lblItems.Text = "Pictures to email:";
			// 
			// lbItems
			// 
			this.lbItems.Location = new System.Drawing.Point(12, 30);
			this.lbItems.Name = "lbItems";
			this.lbItems.Size = new System.Drawing.Size(268, 134);
			this.lbItems.TabIndex = 0;
			// 
			// lblQuality
			// 
			this.lblQuality.Location = new System.Drawing.Point(12, 176);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(80, 18);
			this.lblQuality.Text = "Picture size:";
			// 
			// cbQuality
			// 
			this.cbQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbQuality.Location = new System.Drawing.Point(96, 173);
			this.cbQuality.Name = "cbQuality";
			this.cbQuality.Size = new System.Drawing.Size(120, 21);
			this.cbQuality.TabIndex = 1;
			// 
			// btnSend
			// 
			this.btnSend.Location = new System.Drawing.Point(124, 206);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(75, 24);
			this.btnSend.TabIndex = 2;
			this.btnSend.Text = "Send";
			this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(205, 206);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ProcessEmail
			// 
			this.AcceptButton = this.btnSend;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 242);
			this.Controls.Add(this.lblItems);
			this.Controls.Add(this.lbItems);
			this.Controls.Add(this.lblQuality);
			this.Controls.Add(this.cbQuality);
			this.Controls.Add(this.btnSend);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProcessEmail";
			this.ShowInTaskbar = false;
			this.Text = "Email Pictures";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ProcessEmail_Closing);
			this.ResumeLayout(false);
		}

		public void Clear()
		{
			_items.Clear();
			lbItems.Items.Clear();
		}

		public void AddItem(SearchItem item)
		{
			_items.Add(item);
			lbItems.Items.Add(item);
		}

		private void btnSend_Click(object sender, System.EventArgs e)
		{
			// Hides the form before notifying, so the dialog is already gone while the email is
			// being prepared.
			Hide();
			DelegateHandler.Instance.SendEmailNotify(this);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Hide();
		}

		/// <summary>
		/// Closing only hides the form, so that the next Show works.
		/// </summary>
		private void ProcessEmail_Closing(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			Hide();
		}
	}
}
