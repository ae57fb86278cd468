/*
 * Checks that both help entry points and the About box show the expected content, calling the main
 * form's private handlers through App.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FindIt;
using Xunit;

namespace FindIt.Tests
{
	/// <summary>
	/// Help and About.
	/// </summary>
	[Collection("App")]
	public class HelpAboutTests
	{
		[Fact]
		public void TheHelpButtonAndTheHelpMenuShowTheHelpPage()
		{
			// Beside this test run, not beside the test host that is the entry program here
			typeof(FindItMainForm).GetField("_localHelp", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(App.Form, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help", "PicToGoHelp.htm"));

			App.Call(App.Form, "btnHelp_Click", null, EventArgs.Empty);
			App.Call(App.Form, "menuPTGHelp_Click", null, EventArgs.Empty);
			Form[] pages = App.UI(() => App.Form.OwnedForms.Where(f => f.Visible).ToArray());
			Assert.Equal(2, pages.Length);
			foreach (Form page in pages)
			{
				Assert.Contains("Searching for pictures", App.UI(() => page.Controls.OfType<TextBox>().Single().Text));
				App.UI(() => page.Close());
			}
		}

		[Fact]
		public void AboutShowsTheProductAndItsVersionAndCloses()
		{
			// Posted, because the About box is modal and Call would not return until it closed.
			App.Post(App.Form, "menuAbout_Click", null, EventArgs.Empty);
			Form about = App.WaitForForm(f => f is AboutBox);
			Assert.Equal("Picture To Go™", App.UI(() => App.Field<Label>(about, "lblProduct").Text));
			Assert.Equal("Version 1.0.0", App.UI(() => App.Field<Label>(about, "lblVersion").Text));
			App.Click(about, "OK");
			App.WaitFor(() => !about.Visible);
		}
	}
}
