/*
 * Exercises the preview pane on one folder holding a 1600 x 1200 JPEG, sixty 30 x 20 PNGs, a
 * copied photo with EXIF data and a text file named broken.jpg. Tests switch views by calling the
 * preview's button handlers. They then read its private fields or paint it into a bitmap to check
 * scaling, placeholders, rotation, thumbnails, tooltips, the date taken and keyboard moves. Views
 * are chosen explicitly because the viewer mode lives in the shared preferences.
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
	/// The viewer: full view, rotation and thumbnails.
	/// </summary>
	[Collection("App")]
	public class ViewerTests
	{
		/// <summary>
		/// Both App.Pictures calls use "viewer", so every file ends up in the one directory that is
		/// returned.
		/// </summary>
		private static readonly string Folder = makeFolder();

		private static string makeFolder()
		{
			string dir = App.Pictures("viewer", 1600, 1200, "big.jpg");
			App.Pictures("viewer", 30, 20, Enumerable.Range(1, 60).Select(i => "small" + i.ToString("00") + ".png").ToArray());
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "exif.jpg"), Path.Combine(dir, "exif.jpg"));
			// Has a picture extension but cannot be loaded, for the placeholder check.
			File.WriteAllText(Path.Combine(dir, "broken.jpg"), "not a picture");
			return dir;
		}

		private static ScrollableControl ScrollControl { get { return App.Field<ScrollableControl>(App.Preview, "previewScrollControl1"); } }

		private static void ShowView(string button)
		{
			App.Call(App.Preview, button, null, EventArgs.Empty);
		}

		/// <summary>
		/// The colour at the middle of the viewer as painted now.
		/// </summary>
		private static Color MiddleColour()
		{
			return App.UI(() =>
			{
				using (Bitmap b = new Bitmap(ScrollControl.Width, ScrollControl.Height))
				{
					using (Graphics g = Graphics.FromImage(b))
					{
						// Paints the full view into an off-screen bitmap the size of the viewer,
						// so its middle pixel can be read.
						App.Call(App.Preview, "paintFullScreen", g);
					}
					return b.GetPixel(b.Width / 2, b.Height / 2);
				}
			});
		}

		[Fact]
		public void FullViewShowsTheSelectedPictureScaledWithItsDetailsAndPlaceholdersOtherwise()
		{
			ShowView("btnFullView_Click");
			App.Search(Folder, "");
			App.Select();
			App.Call(App.Results, "lvResults_Click", App.List, EventArgs.Empty);
			// The colour with nothing selected, used below as the empty-view placeholder.
			Color empty = MiddleColour();

			App.Select("big.jpg");
			Assert.Equal(new Size(1600, 1200), App.UI(() => App.Field<Image>(App.Preview, "_image").Size));
			Size shown = App.UI(() => new Size(App.Field<int>(App.Preview, "_imageWidth"), App.Field<int>(App.Preview, "_imageHeight")));
			// The picture leaves at least 20 pixels spare each way and keeps its 4:3 shape; the
			// ratio is compared to one decimal place, so 800 x 600 gives 1.33.
			Assert.True(shown.Width <= App.UI(() => ScrollControl.Width) - 20 && shown.Height <= App.UI(() => ScrollControl.Height) - 20);
			Assert.Equal(4.0 / 3, (double) shown.Width / shown.Height, 1);

			App.Select("exif.jpg");
			App.UI(() => App.Preview.Refresh());
			SearchItem item = App.Field<SearchItem>(App.Preview, "_item");
			// The date is expected in the current culture's short date and time format.
			Assert.Equal(new DateTime(2021, 7, 4, 15, 30, 0).ToString("g"), item.DateTaken);

			App.Select("broken.jpg");
			Assert.Null(App.UI(() => App.Field<Image>(App.Preview, "_image")));
			Color broken = MiddleColour();
			Assert.NotEqual(empty, broken);
			// A picture that fails to load paints NoImage.png, and an empty selection paints
			// BigTruck.png, each compared by its top-left pixel.
			Assert.Equal(((Bitmap) CommonUtils.LoadMediaImage("NoImage.png")).GetPixel(0, 0).ToArgb(), broken.ToArgb());
			Assert.Equal(((Bitmap) CommonUtils.LoadMediaImage("BigTruck.png")).GetPixel(0, 0).ToArgb(), empty.ToArgb());
		}

		[Fact]
		public void RotateButtonsTurnTheShownPictureBothWays()
		{
			ShowView("btnFullView_Click");
			App.Search(Folder, "big");
			App.Select("big.jpg");
			Func<Image> image = () => App.Field<Image>(App.Preview, "_image");

			// A clockwise turn swaps the size from 1600 x 1200 to 1200 x 1600.
			App.Call(App.Preview, "btnRotateClockwise_Click", null, EventArgs.Empty);
			Assert.Equal(new Size(1200, 1600), App.UI(() => image().Size));
			// The red band along the top is now along the right side
			Assert.Equal(Color.Red.ToArgb() & 0xF0F0F0, App.UI(() => ((Bitmap) image()).GetPixel(1150, 800)).ToArgb() & 0xF0F0F0);

			// One clockwise turn and two counterclockwise turns leave a net quarter turn back,
			// stored as 270, with the band now on the left near x = 50.
			App.Call(App.Preview, "btnRotateCounterClockwise_Click", null, EventArgs.Empty);
			App.Call(App.Preview, "btnRotateCounterClockwise_Click", null, EventArgs.Empty);
			Assert.Equal(270, App.Field<SearchItem>(App.Preview, "_item").RotateAngle);
			// The 0xF0F0F0 mask drops alpha and the low four bits of each channel, so small JPEG
			// changes in the red do not fail the comparison.
			Assert.Equal(Color.Red.ToArgb() & 0xF0F0F0, App.UI(() => ((Bitmap) image()).GetPixel(50, 800)).ToArgb() & 0xF0F0F0);
		}

		[Fact]
		public void ThumbnailsAreMadeWithTooltipsAndADoubleClickReturnsToTheFullView()
		{
			App.Search(Folder, "exif");
			ShowView("btnThumbnailView_Click");
			SearchItem item = App.UI(() => (SearchItem) App.List.Items[0].Tag);
			// Thumbnails are filled in later, so the test waits before checking that the 80 x 60
			// photo became 60 x 45.
			App.WaitFor(() => item.ThumbNail != null);
			Assert.Equal(new Size(60, 45), item.ThumbNail.Size);

			// Point 30, 30 lies in the first cell, which holds the only picture.
			App.Call(App.Preview, "previewScrollControl1_MouseMove", ScrollControl, new MouseEventArgs(MouseButtons.None, 0, 30, 30, 0));
			string tooltip = App.UI(() => App.Field<ToolTip>(App.Preview, "toolTipViewer").GetToolTip(ScrollControl));
			Assert.Equal("exif.jpg\n80 x 60\n" + new DateTime(2021, 7, 4, 15, 30, 0).ToString("g"), tooltip);

			App.Call(App.Preview, "previewScrollControl1_MouseDown", ScrollControl, new MouseEventArgs(MouseButtons.Left, 1, 30, 30, 0));
			// The real cursor is also placed on the first cell before the double click is sent.
			App.UI(() => Cursor.Position = ScrollControl.PointToScreen(new Point(30, 30)));
			App.Call(App.Preview, "previewScrollControl1_DoubleClick", ScrollControl, EventArgs.Empty);
			Assert.Equal(ViewerModeType.Full, Prefs.Instance.ViewerMode);
			Assert.Equal(new Size(80, 60), App.UI(() => App.Field<Image>(App.Preview, "_image").Size));
		}

		[Fact]
		public void AThumbnailPickedInTheViewerShowsItsOwnDateTakenAndNoOtherPicturesDate()
		{
			ShowView("btnFullView_Click");
			App.Search(Folder, "*.jpg");
			App.Select("exif.jpg");
			App.UI(() => App.Preview.Refresh());
			ShowView("btnThumbnailView_Click");
			SearchItem[] items = App.UI(() => App.List.Items.Cast<ListViewItem>().Select(i => (SearchItem) i.Tag).ToArray());
			App.WaitFor(() => items.All(i => i.ThumbNail != null));
			SearchItem big = items.Single(i => i.Filename == "big.jpg");
			int columns = App.UI(() => App.Field<int>(App.Preview, "_cellWidthCount"));

			App.Call(App.Preview, "previewScrollControl1_MouseDown", ScrollControl,
				new MouseEventArgs(MouseButtons.Left, 1, big.Index % columns * 80 + 30, big.Index / columns * 80 + 30, 0));
			App.UI(() => App.Preview.Refresh());
			ShowView("btnFullView_Click");
			App.UI(() => App.Preview.Refresh());
			// big.jpg must show an empty date taken, not the exif.jpg date that was read just
			// before.
			Assert.Equal("", big.DateTaken);
			Assert.Equal(new DateTime(2021, 7, 4, 15, 30, 0).ToString("g"), items.Single(i => i.Filename == "exif.jpg").DateTaken);
		}

		[Fact]
		public void ThumbnailKeysMoveTheSelectionAndTheResultsListFollowsBothWays()
		{
			App.Search(Folder, "small");
			ShowView("btnThumbnailView_Click");
			Func<string> listed = () => App.UI(() => App.List.SelectedItems.Cast<ListViewItem>().Single().Text);
			Func<int[]> grid = () => App.UI(() => App.Field<ArrayList>(App.Preview, "_selectedItems").Cast<int>().ToArray());
			string[] arrival = App.ListedNames();
			int columns = App.UI(() => App.Field<int>(App.Preview, "_cellWidthCount"));

			App.Call(App.Preview, "previewScrollControl1_MouseDown", ScrollControl, new MouseEventArgs(MouseButtons.Left, 1, 30, 30, 0));
			Assert.Equal(arrival[0], listed());
			// false steps forward and true steps back; names follow row order, so one step down
			// adds the column count to the index.
			App.Call(App.Preview, "handleKeyLeftRight", ScrollControl, false);
			Assert.Equal(arrival[1], listed());
			App.Call(App.Preview, "handleKeyUpDown", ScrollControl, false);
			Assert.Equal(arrival[1 + columns], listed());
			App.Call(App.Preview, "handleKeyLeftRight", ScrollControl, true);
			Assert.Equal(arrival[columns], listed());

			Func<int> scrolled = () => App.UI(() => -ScrollControl.AutoScrollPosition.Y);
			App.Call(App.Preview, "previewScrollControl1_KeyDown", ScrollControl, new KeyEventArgs(Keys.Home));
			Assert.Equal(0, scrolled());
			App.Call(App.Preview, "previewScrollControl1_KeyDown", ScrollControl, new KeyEventArgs(Keys.PageDown));
			int page = scrolled();
			// PageDown scrolls one viewer height from the top, and PageUp from the end goes back
			// by the same amount.
			Assert.Equal(App.UI(() => ScrollControl.Height), page);
			App.Call(App.Preview, "previewScrollControl1_KeyDown", ScrollControl, new KeyEventArgs(Keys.End));
			int end = scrolled();
			Assert.True(end > page);
			App.Call(App.Preview, "previewScrollControl1_KeyDown", ScrollControl, new KeyEventArgs(Keys.PageUp));
			Assert.Equal(end - page, scrolled());

			App.Select(arrival[7]);
			// Selecting in the results list moves the grid's selection to the same index.
			Assert.Equal(new[] { 7 }, grid());

			// A key the grid does not take goes on to the form: Alt, then T, opens the Tools menu
			Action<int, Keys> key = (message, keys) => App.Call(ScrollControl, "ProcessCmdKey",
				Message.Create(IntPtr.Zero, message, (IntPtr) (keys & Keys.KeyCode), IntPtr.Zero), keys);
			bool opened = false;
			EventHandler popup = (sender, e) => opened = true;
			MenuItem tools = App.Field<MenuItem>(App.Form, "menuTools");
			tools.Popup += popup;
			// Alt alone, then T with Alt held, then Escape to close the menu; the popup handler
			// records that Tools opened.
			key(0x104, Keys.Menu | Keys.Alt);
			key(0x104, Keys.T | Keys.Alt);
			key(0x100, Keys.Escape);
			tools.Popup -= popup;
			Assert.True(opened);

			// A grid narrower than one column still lays the thumbnails out, one to a row
			int width = App.UI(() => ScrollControl.Width);
			// At width 90 only one 80-pixel cell fits, so the grid must drop to a single column.
			App.Form.BeginInvoke((Action) (() => ScrollControl.Width = 90));
			App.WaitFor(() => App.Field<int>(App.Preview, "_cellWidthCount") == 1);
			App.UI(() => ScrollControl.Width = width);
			// Leaves the viewer in full view for the tests that follow.
			ShowView("btnFullView_Click");
		}
	}
}
