/*
 * Checks the start state, the licence prompt, preferences saved at exit, menu enabling and the
 * File > Exit path on the shared running form. Exit cancels the close through an extra Closing
 * handler, so later tests still find the form open while the form's own closing work still runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FindIt;
using Xunit;

namespace FindIt.Tests
{
	/// <summary>
	/// Start, unlock, preferences, menus and exit.
	/// </summary>
	[Collection("App")]
	public class StartTests
	{
		[Fact]
		public void StartsBehindTheLicencePromptAsDemoWithTheSavedBounds()
		{
			Assert.Equal("Picture To Go™ - DEMO", App.UI(() => App.Form.Text));
			Assert.True(App.UI(() => App.Field<Control>(App.Form, "btnUnlock").Visible));
			// The window must open at the location and size the preferences held.
			Assert.Equal(new Rectangle(App.SavedLocation, App.SavedSize), App.StartBounds);
		}

		[Fact]
		public void UnlockShowsThePromptAgainAndNoKeyUnlocks()
		{
			App.Post(App.Form, "btnUnlock_Click", null, EventArgs.Empty);
			Form prompt = App.WaitForPrompt();
			// Answering Yes with no key leaves the demo title and the Unlock button.
			App.Click(prompt, "Yes");
			App.WaitFor(() => !prompt.Visible);
			Assert.Equal("Picture To Go™ - DEMO", App.UI(() => App.Form.Text));
			Assert.True(App.UI(() => App.Field<Control>(App.Form, "btnUnlock").Visible));
		}

		[Fact]
		public void PreferencesSavedAtExitAreLoadedAtTheNextStart()
		{
			Rectangle bounds = new Rectangle(50, 60, 720, 600);
			App.UI(() => App.Form.Bounds = bounds);
			Prefs.Instance.AutoResizeImageOn = true;
			Prefs.Instance.AutoResizeImageSize = new Size(320, 240);
			Prefs.Instance.ViewerMode = ViewerModeType.Thumbnail;
			Exit();

			// The values are overwritten before Load, so the assertions pass only if Load reads
			// back what Exit saved.
			Prefs.Instance.AppSize = Size.Empty;
			Prefs.Instance.AutoResizeImageOn = false;
			Prefs.Instance.ViewerMode = ViewerModeType.Full;
			Prefs.Instance.Load();

			Assert.Equal(bounds, new Rectangle(Prefs.Instance.AppLocation, Prefs.Instance.AppSize));
			Assert.Equal(FormWindowState.Normal, Prefs.Instance.AppWindowState);
			Assert.True(Prefs.Instance.AutoResizeImageOn);
			Assert.Equal(new Size(320, 240), Prefs.Instance.AutoResizeImageSize);
			Assert.Equal(ViewerModeType.Thumbnail, Prefs.Instance.ViewerMode);
			// Restored so that later tests start in full view without auto-resize.
			Prefs.Instance.AutoResizeImageOn = false;
			Prefs.Instance.ViewerMode = ViewerModeType.Full;
		}

		[Fact]
		public void MenusFollowTheSelectionAndTheSearchAndExitStopsTheSearchAndDeletesTemporaryFiles()
		{
			string dir = App.Pictures("menus", 40, 30, "m1.jpg");
			App.Search(dir, "");
			App.Select();
			Popup("menuTools");
			Popup("menuEdit");
			// With nothing selected, View, Find, Email and Copy stay disabled after the menus'
			// popup handlers have run.
			Assert.False(App.UI(() => Menu("menuView").Enabled || Menu("menuFind").Enabled || Menu("menuEmail").Enabled));
			Assert.False(App.UI(() => Menu("menuCopy").Enabled));

			App.Select("m1.jpg");
			Popup("menuTools");
			Popup("menuEdit");
			Assert.True(App.UI(() => Menu("menuView").Enabled && Menu("menuFind").Enabled && Menu("menuEmail").Enabled));
			Assert.True(App.UI(() => Menu("menuCopy").Enabled));

			// A temporary processed copy; the check after Exit proves that it gets deleted.
			string temp = CommonUtils.ProcessImage(Path.Combine(dir, "m1.jpg"), 10, 10, 90);
			Assert.True(File.Exists(temp));
			Control search = App.Field<Control>(App.Form, "searchControl1");
			App.UI(() => App.Field<RadioButton>(search, "rbAllDrives").Checked = true);
			App.Call(search, "StartSearch");
			App.WaitFor(() => WMIAccess.Instance.IsBusy);
			Popup("menuTools");
			// While the search runs, the Tools menu offers to stop it.
			Assert.Equal("Stop &Search", App.UI(() => Menu("menuSearch").Text));

			Exit();
			App.WaitFor(() => !WMIAccess.Instance.IsBusy);
			Assert.False(File.Exists(temp));
			// Exit stopped the search, so the menu text goes back to &Search.
			App.WaitFor(() => Menu("menuSearch").Text == "&Search");
		}

		private static MenuItem Menu(string name)
		{
			return App.Field<MenuItem>(App.Form, name);
		}

		private static void Popup(string menu)
		{
			// Runs a menu's popup handler without opening the menu; the tests call this before
			// reading the items' enabled state or text.
			App.Call(Menu(menu), "OnPopup", EventArgs.Empty);
		}

		/// <summary>
		/// File > Exit, with the close itself cancelled afterwards so that the program runs on
		/// for the other tests: the main form's own Closing handler has run by then.
		/// </summary>
		private static void Exit()
		{
			// The handler is removed right after the click so that it cannot block a later real
			// close.
			CancelEventHandler keepOpen = (s, e) => e.Cancel = true;
			App.UI(() => App.Form.Closing += keepOpen);
			App.UI(() => Menu("menuExit").PerformClick());
			App.UI(() => App.Form.Closing -= keepOpen);
		}
	}
}
