/*
 * Drives the search panel against a generated folder of four small pictures, three named with
 * "cat" and one of those in a subfolder, and checks the count label and the listed names. The
 * tests cover subfolder matching, suffix, path-prefix and match-all rules, a missing folder, a
 * blank custom folder, an all-drives search with Stop, and a new search replacing a running one.
 * The "App" collection keeps xUnit from running these tests in parallel with the other classes, so
 * each test can use the one shared form and WMIAccess instance.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FindIt;
using FindIt.Search;
using Xunit;

namespace FindIt.Tests
{
	/// <summary>
	/// Searching through the search panel and the matching rules WMIAccess holds.
	/// </summary>
	[Collection("App")]
	public class SearchTests
	{
		/// <summary>
		/// Built once for the class; cat3.jpg under "sub" is what proves that subfolders are
		/// searched.
		/// </summary>
		private static readonly string Folder = App.Pictures("search", 20, 20,
			"cat1.jpg", "cat2.png", Path.Combine("sub", "cat3.jpg"), "dog.jpg");

		[Fact]
		public void SearchListsTheMatchingPicturesOfTheFolderAndItsSubfolders()
		{
			Assert.Equal("Found: 3 Pictures", App.Search(Folder, "cat"));
			// The names are sorted so the assertion does not depend on the order in which results
			// arrive.
			Assert.Equal(new[] { "cat1.jpg", "cat2.png", "cat3.jpg" }, App.ListedNames().OrderBy(n => n));
		}

		[Theory]
		[InlineData("*2.png", new[] { "cat2.png" })]
		[InlineData("{0}/sub*", new[] { "cat3.jpg" })]
		[InlineData("", new[] { "cat1.jpg", "cat2.png", "cat3.jpg", "dog.jpg" })]
		[InlineData("*.*", new[] { "cat1.jpg", "cat2.png", "cat3.jpg", "dog.jpg" })]
		public void TextRulesMatchTheEndTheStartOrEveryPicture(string text, string[] expected)
		{
			// {0} becomes the folder, so the second rule matches only paths starting with that
			// folder's "sub"; an empty rule and *.* both match all four files.
			App.Search(Folder, string.Format(text, Folder));
			Assert.Equal(expected, App.ListedNames().OrderBy(n => n));
		}

		[Fact]
		public void AFolderThatDoesNotExistFindsNothingAndTheProgramCarriesOn()
		{
			App.Search(Folder, "cat");
			Assert.Equal("Found: 0 Pictures", App.Search(Path.Combine(Folder, "missing"), "cat"));
			// Searching again proves that a failed folder leaves the panel able to search.
			Assert.Equal("Found: 3 Pictures", App.Search(Folder, "cat"));
		}

		[Fact]
		public void ACustomSearchWithNoFolderIsRefusedInsteadOfSearchingAllDrives()
		{
			App.Search(Folder, "cat");
			Control search = App.Field<Control>(App.Form, "searchControl1");
			App.UI(() => App.Field<TextBox>(search, "txtFolder").Text = " ");
			// Posted rather than called, so the test can go on to wait for the message box while
			// it is open.
			App.Post(search, "StartSearch");
			Form message = App.WaitForForm(f => f.GetType().Name == "MessageBoxForm");
			Assert.False(WMIAccess.Instance.IsBusy);
			App.Click(message, "OK");
			App.WaitFor(() => !message.Visible);
			// The refused search leaves the three results of the earlier search listed.
			Assert.Equal(3, App.ListedNames().Length);
		}

		[Fact]
		public void ASearchOfAllDrivesShowsItsProgressAndStopEndsIt()
		{
			SearchControl search = App.Field<SearchControl>(App.Form, "searchControl1");
			App.UI(() => App.Field<RadioButton>(search, "rbAllDrives").Checked = true);
			App.Call(search, "StartSearch");
			App.WaitFor(() => App.Field<BusyBar>(search, "busyBar1").IsActive
				&& App.Field<Label>(search, "lblTask").Text.StartsWith("/")
				&& App.Field<Button>(search, "btnSearch").Text == "Stop");

			App.UI(() => App.Field<Button>(search, "btnSearch").PerformClick());
			App.WaitFor(() => !WMIAccess.Instance.IsBusy && !App.Field<BusyBar>(search, "busyBar1").IsActive
				&& App.Field<Label>(search, "lblTask").Text == "" && App.Field<Button>(search, "btnSearch").Text == "Search");
		}

		[Fact]
		public void ANewSearchStopsTheOneStillRunningAndListsOnlyItsOwnPictures()
		{
			SearchControl search = App.Field<SearchControl>(App.Form, "searchControl1");
			WMIAccess.Instance.SearchActiveDrives(new SearchFilterArgs(SearchFlags.Image, "", string.Empty));
			App.WaitFor(() => App.Field<Label>(search, "lblTask").Text.StartsWith("/"));

			Thread next = new Thread(() => WMIAccess.Instance.SearchActiveDrives(new SearchFilterArgs(SearchFlags.Image, "cat", Folder)));
			next.Start();
			// If the second search has not returned within ten seconds, the drive walk is
			// cancelled before failing, so it does not run on into later tests.
			if (!next.Join(10000))
			{
				WMIAccess.Instance.CancelSearch();
				Assert.Fail("The new search waited for the whole walk of the drives");
			}
			App.WaitFor(() => !WMIAccess.Instance.IsBusy && App.Field<Button>(search, "btnSearch").Text == "Search");
			Assert.Equal("Found: 3 Pictures", App.UI(() => App.Field<Label>(App.Results, "lblResultsCount").Text));
			Assert.Equal(new[] { "cat1.jpg", "cat2.png", "cat3.jpg" }, App.ListedNames().OrderBy(n => n));
		}
	}
}
