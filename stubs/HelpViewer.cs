// Stand-in for the maker's help viewer (BravaLor.PTGControls.HelpViewer). A browser isn't rebuilt:
// a small form owned by the main window shows the local help page's text, or names the remote
// address where there is no local page.
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BravaLor.PTGControls.HelpViewer
{
	public class HelpViewer
	{
		public static void LaunchHelp(Form owner, string localHelp, string remoteHelp)
		{
			string text = "Help is at " + remoteHelp;
			if (File.Exists(localHelp))
			{
				text = WebUtility.HtmlDecode(Regex.Replace(File.ReadAllText(localHelp), "<[^>]*>", "")).Trim();
			}
			TextBox textBox = new TextBox();
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			textBox.TabStop = false;
			textBox.ScrollBars = ScrollBars.Vertical;
			textBox.Dock = DockStyle.Fill;
			textBox.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");

			Form form = new Form();
			form.Text = owner.Text + " Help";
			form.Size = new Size(480, 400);
			form.Controls.Add(textBox);
			form.Show(owner);
		}
	}
}
