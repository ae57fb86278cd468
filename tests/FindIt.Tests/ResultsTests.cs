/*
 * Tests the results panel against pictures that App.Pictures writes to this run's folder and
 * App.Search finds. Private handlers are called directly. Drags are checked by asking a
 * SearchDataObject for its file list, as a drop target would. Tests that turn on auto-resize in
 * the process-wide Prefs turn it off again in finally, so later tests start without it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FindIt;
using Xunit;

namespace FindIt.Tests
{
	/// <summary>
	/// The results panel: sort, copy, drag and auto-resize.
	/// </summary>
	[Collection("App")]
	public class ResultsTests : IDisposable
	{
		/// <summary>
		/// A dialog that a failed test leaves open would hold up every later test.
		/// </summary>
		public void Dispose()
		{
			// Application.OpenForms lists forms in the order they opened, so reversing the list
			// closes a nested dialog before the one that opened it.
			foreach (Form open in App.OpenForms().Where(f => f.Visible && f.Modal).Reverse())
				App.UI(() => open.Close());
		}

		[Fact]
		public void ColumnsSortByFileNameByDateAndByLocation()
		{
			// The folders z, y and x make the location order the reverse of the file-name order.
			string dir = App.Pictures("sort", 20, 20, Path.Combine("z", "a.jpg"), Path.Combine("y", "b.jpg"), Path.Combine("x", "c.jpg"));
			// The dates' short text sorts otherwise than the dates themselves
			File.SetLastWriteTime(Path.Combine(dir, "y", "b.jpg"), new DateTime(2010, 9, 5));
			File.SetLastWriteTime(Path.Combine(dir, "x", "c.jpg"), new DateTime(2011, 10, 1));
			File.SetLastWriteTime(Path.Combine(dir, "z", "a.jpg"), new DateTime(2012, 2, 1));
			App.Search(dir, "");

			// Column 0 sorts by name. Column 1 sorts by date, where 2010, 2011 and 2012 give b, c,
			// a. Column 2 sorts by location, where x/c, y/b and z/a give c, b, a.
			Assert.Equal(new[] { "a.jpg", "b.jpg", "c.jpg" }, SortBy(0));
			Assert.Equal(new[] { "b.jpg", "c.jpg", "a.jpg" }, SortBy(1));
			Assert.Equal(new[] { "c.jpg", "b.jpg", "a.jpg" }, SortBy(2));
		}

		private static string[] SortBy(int column)
		{
			App.Call(App.Results, "lvResults_ColumnClick", App.List, new ColumnClickEventArgs(column));
			return App.ListedNames();
		}

		[Fact]
		public void CopyPutsTheFirstSelectedPictureOnTheClipboardResizedWhenAutoResizeIsOn()
		{
			string dir = App.Pictures("copy", 400, 300, "c1.jpg", "c2.jpg");
			App.Search(dir, "");
			App.Select("c1.jpg", "c2.jpg");
			Prefs.Instance.AutoResizeImageOn = true;
			// Fitting 400 x 300 into 100 x 100 keeps its ratio: the factor is 0.25, which gives
			// 100 x 75.
			Prefs.Instance.AutoResizeImageSize = new Size(100, 100);
			try
			{
				App.UI(() => App.Field<MenuItem>(App.Form, "menuCopy").PerformClick());
				// Mono keeps the picture under its type's name, where .NET also offers it as Bitmap
				Assert.Equal(new Size(100, 75), App.UI(() => ((Bitmap) Clipboard.GetDataObject().GetData(typeof(Bitmap))).Size));
			}
			finally
			{
				Prefs.Instance.AutoResizeImageOn = false;
			}
		}

		[Fact]
		public void DraggedPicturesAreRotatedOrResizedCopiesUnderTheirOwnNamesElseTheOriginals()
		{
			string dir = App.Pictures("drag", 400, 300, "d1.jpg", "d2.png");
			App.Search(dir, "");
			// Ordered by file name, so items[0] is d1.jpg and items[1] is d2.png.
			SearchItem[] items = App.UI(() => App.List.Items.Cast<ListViewItem>().Select(i => (SearchItem) i.Tag).OrderBy(i => i.Filename).ToArray());

			// With no rotation and no resize, the original files themselves are dropped.
			Assert.Equal(new[] { Path.Combine(dir, "d1.jpg"), Path.Combine(dir, "d2.png") }, Drop(items));

			items[0].RotateAngle = 90;
			string[] rotated = Drop(items);
			Assert.Equal("d1.jpg", Path.GetFileName(rotated[0]));
			Assert.NotEqual(dir, Path.GetDirectoryName(rotated[0]));
			// A 90° turn swaps width and height, so 400 x 300 becomes 300 x 400.
			Assert.Equal(new Size(300, 400), PictureSize(rotated[0]));
			Assert.Equal(Path.Combine(dir, "d2.png"), rotated[1]);

			Prefs.Instance.AutoResizeImageOn = true;
			Prefs.Instance.AutoResizeImageSize = new Size(200, 200);
			try
			{
				// items[0] is still rotated: its 300 x 400 copy fits 200 x 200 at half size,
				// giving 150 x 200, while d2's 400 x 300 becomes 200 x 150.
				string[] resized = Drop(items);
				Assert.Equal(new Size(150, 200), PictureSize(resized[0]));
				Assert.Equal(new Size(200, 150), PictureSize(resized[1]));
				Assert.Equal("d2.png", Path.GetFileName(resized[1]));
			}
			finally
			{
				Prefs.Instance.AutoResizeImageOn = false;
			}
		}

		[Fact]
		public void AProcessedCopyBesideAStaleTemporaryFileGetsANameOfItsOwn()
		{
			string dir = App.Pictures("stale", 400, 300, "s.jpg");
			// This file is left in the program's temporary folder under the name that a processed
			// copy of s.jpg would take.
			string stale = Path.Combine(FindItDirectory.GetAppTempDirectory(), "s_temp.jpg");
			File.WriteAllText(stale, "left by an earlier run");

			string copy = CommonUtils.ProcessImage(Path.Combine(dir, "s.jpg"), 200, 200, 0);
			// The file is deleted before the asserts, so a failed assert does not leave it behind.
			File.Delete(stale);
			Assert.NotEqual(stale, copy);
			Assert.Equal(FindItDirectory.GetAppTempDirectory(), Path.GetDirectoryName(copy));
			// Fitting 400 x 300 into 200 x 200 gives 200 x 150.
			Assert.Equal(new Size(200, 150), PictureSize(copy));
		}

		/// <summary>
		/// The files that a drop target receives from a drag of these items.
		/// </summary>
		private static string[] Drop(SearchItem[] items)
		{
			SearchDataObject data = new SearchDataObject();
			data.SetCustomData(new ArrayList(items));
			// As Mono's X11 drag source asks for them
			return (string[]) data.GetData(DataFormats.FileDrop, true);
		}

		private static Size PictureSize(string path)
		{
			using (Image image = Image.FromFile(path))
			{
				return image.Size;
			}
		}

		[Fact]
		public void TheAutoSizeDialogSetsAutoResizeAndTheToggleButtonAndItsTooltipFollow()
		{
			Control button = App.Field<Control>(App.Results, "btnAutoResize");
			Func<string> tooltip = () => App.Field<ToolTip>(App.Results, "toolTipButton").GetToolTip(button);
			// As at a first start: no size yet, and the toggle button turns auto-resize on at 0 x 0
			Prefs.Instance.AutoResizeImageOn = false;
			Prefs.Instance.AutoResizeImageSize = Size.Empty;
			App.Call(App.Results, "btnAutoResize_Click", button, EventArgs.Empty);

			Form dialog = OpenAutoSizeDialog();
			App.Click(dialog, "OK");
			// The refusal of the 0 x 0 size comes in a message box, found by its form's type name.
			// The dialog stays open behind it and auto-resize stays on.
			Form refusal = App.WaitForForm(f => f.GetType().Name == "MessageBoxForm");
			App.Click(refusal, "OK");
			App.WaitFor(() => !refusal.Visible);
			Assert.True(App.UI(() => dialog.Visible));
			Assert.True(Prefs.Instance.AutoResizeImageOn);

			// Unchecked, the size does not matter
			App.UI(() => App.Field<CheckBox>(dialog, "chkAutoResize").Checked = false);
			App.Click(dialog, "OK");
			App.WaitFor(() => !dialog.Visible);
			Assert.False(Prefs.Instance.AutoResizeImageOn);
			// The toggle button's Checked state and its tooltip follow the preference.
			Assert.False(App.UI(() => ((TalviLia.WinForms.ImageButton) button).Checked));
			Assert.Contains("disabled", App.UI(tooltip));

			dialog = OpenAutoSizeDialog();
			App.UI(() =>
			{
				App.Field<CheckBox>(dialog, "chkAutoResize").Checked = true;
				App.Field<TextBox>(dialog, "txtWidth").Text = "300";
				App.Field<TextBox>(dialog, "txtHeight").Text = "200";
			});
			App.Click(dialog, "OK");
			App.WaitFor(() => !dialog.Visible);
			Assert.True(Prefs.Instance.AutoResizeImageOn);
			Assert.Equal(new Size(300, 200), Prefs.Instance.AutoResizeImageSize);
			Assert.True(App.UI(() => ((TalviLia.WinForms.ImageButton) button).Checked));
			Assert.Contains("300 x 200", App.UI(tooltip));

			// The toggle turns auto-resize off again, which also leaves it off for the tests that
			// follow.
			App.Call(App.Results, "btnAutoResize_Click", button, EventArgs.Empty);
			Assert.False(Prefs.Instance.AutoResizeImageOn);
		}

		/// <summary>
		/// Posted because the dialog is modal; this returns once the dialog is visible.
		/// </summary>
		private static Form OpenAutoSizeDialog()
		{
			App.Post(App.Form, "menuAutoSizeImage_Click", null, EventArgs.Empty);
			return App.WaitForForm(f => f is AutoResizeImageDlg);
		}
	}
}
