/*
 * Runs a worker behind a modal progress dialog. The constructor subscribes to the three
 * DelegateHandler progress events, Shown starts the worker and Closed unsubscribes. Updates and
 * the hide request are queued onto the UI thread with BeginInvoke, while _cancel is read directly
 * on the worker's thread, which is why it is volatile.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace FindIt.Dialogs
{
	/// <summary>
	/// Runs a worker thread behind a modal dialog that shows its progress and lets the user
	/// cancel it. The worker reports through DelegateHandler's ProgressDlg notifications, which
	/// arrive on its own thread.
	/// </summary>
	public class ProgressDlg : Form
	{
		private Thread _worker;
		private volatile bool _cancel;

		private Label lblTask;
		private ProgressBar progressBar;
		private Button btnCancel;

		public ProgressDlg(Thread worker, int tasks)
		{
			InitializeComponent();
			_worker = worker;
			// Allows 100 per task. For example, 3 tasks give a maximum of 300, and each update
			// sets the value to percentComplete, capped at that maximum.
			progressBar.Maximum = 100 * tasks;

			DelegateHandler.Instance.ProgressDlgUpdate += new ProgressDlgUpdateDelegate(handleProgressDlgUpdate);
			DelegateHandler.Instance.ProgressDlgGetCancel += new ProgressDlgGetCancelDelegate(handleProgressDlgGetCancel);
			DelegateHandler.Instance.ProgressDlgHide += new ProgressDlgHideDelegate(handleProgressDlgHide);
		}

		private void InitializeComponent()
		{
			this.lblTask = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTask
			// 
			this.lblTask.Location = new System.Drawing.Point(12, 12);
			this.lblTask.Name = "lblTask";
			this.lblTask.Size = new System.Drawing.Size(300, 18);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(12, 36);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(300, 20);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(237, 68);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// ProgressDlg
			// 
			this.ClientSize = new System.Drawing.Size(324, 104);
			this.ControlBox = false;
			this.Controls.Add(this.lblTask);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Shown += new System.EventHandler(this.ProgressDlg_Shown);
			this.Closed += new System.EventHandler(this.ProgressDlg_Closed);
			this.ResumeLayout(false);
		}

		private void ProgressDlg_Shown(object sender, System.EventArgs e)
		{
			// The worker starts only once the dialog is shown, so its first BeginInvoke call
			// already has a window handle.
			_worker.Start();
		}

		/// <summary>
		/// A new dialog is made for each run, so this one stops listening: a stale listener would
		/// answer the next dialog's cancel question.
		/// </summary>
		private void ProgressDlg_Closed(object sender, System.EventArgs e)
		{
			DelegateHandler.Instance.ProgressDlgUpdate -= new ProgressDlgUpdateDelegate(handleProgressDlgUpdate);
			DelegateHandler.Instance.ProgressDlgGetCancel -= new ProgressDlgGetCancelDelegate(handleProgressDlgGetCancel);
			DelegateHandler.Instance.ProgressDlgHide -= new ProgressDlgHideDelegate(handleProgressDlgHide);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			_cancel = true;
			btnCancel.Enabled = false;
		}

		private void handleProgressDlgUpdate(object sender, string task, int percentComplete, out bool cancel)
		{
			BeginInvoke(new MethodInvoker(delegate
			{
				lblTask.Text = task + " (" + percentComplete + "%)";
				progressBar.Value = Math.Min(percentComplete, progressBar.Maximum);
			}));
			// The worker gets the answer at once, without waiting for the queued UI update to run.
			cancel = _cancel;
		}

		private void handleProgressDlgGetCancel(object sender, out bool cancel)
		{
			cancel = _cancel;
		}

		private void handleProgressDlgHide(object sender)
		{
			BeginInvoke(new MethodInvoker(Close));
		}
	}
}
