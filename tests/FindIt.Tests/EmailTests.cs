using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FindIt;
using FindIt.Dialogs;
using Xunit;

namespace FindIt.Tests
{
	/// <summary>
	/// Email: the chosen pictures at a quality, through the progress dialog, to the mail
	/// client's stand-in, which prints the message on standard output.
	/// </summary>
	[Collection("App")]
	public class EmailTests
	{
		/// <summary>
		/// These libc calls work on raw file descriptors, so anything written to descriptor 1 is
		/// caught at the operating-system level, whatever code writes it.
		/// </summary>
		[DllImport("libc")]
		private static extern int open(string path, int flags, int mode);

		[DllImport("libc")]
		private static extern int dup(int fd);

		[DllImport("libc")]
		private static extern int dup2(int fd, int fd2);

		[DllImport("libc")]
		private static extern int close(int fd);

		/// <summary>
		/// What the mail client printed on standard output while the action ran.
		/// </summary>
		private static string MailClient(Action action)
		{
			// The name is new for each call, so the file starts empty even though open is not
			// asked to truncate it.
			string file = Path.Combine(App.Dir, Guid.NewGuid().ToString("N") + ".out");
			int output = open(file, 0x41 /* O_WRONLY | O_CREAT */, 420 /* 0644 */);
			// dup keeps a copy of the real standard output so that finally can put it back, and
			// dup2 then makes descriptor 1 refer to the file.
			int saved = dup(1);
			dup2(output, 1);
			try
			{
				action();
				// The send runs on the UI thread once the progress dialog has closed
				App.UI(() => true);
			}
			finally
			{
				// Standard output is restored and both extra descriptors are closed before the
				// file is read, even when the action throws.
				dup2(saved, 1);
				close(saved);
				close(output);
			}
			return File.ReadAllText(file);
		}

		private static ProcessEmail Send(params string[] names)
		{
			App.Select(names);
			App.UI(() => App.Field<MenuItem>(App.Form, "menuEmail").PerformClick());
			ProcessEmail form = (ProcessEmail) App.WaitForForm(f => f is ProcessEmail);
			App.UI(() => App.Field<ComboBox>(form, "cbQuality").SelectedItem = ImageEmailQuality.Thumbnail);
			App.Click(form, "Send");
			return form;
		}

		private static string[] Attachments(string mail)
		{
			// Each matching line reads "Attachment: name (path)", which is the form the tests
			// parse.
			return mail.Split('\n').Where(l => l.StartsWith("Attachment: ")).ToArray();
		}

		[Fact]
		public void TheChosenPicturesAreSentResizedToTheQualityAndABrokenOneIsLeftOut()
		{
			// 1000 x 800 has the same 5:4 ratio as the expected 160 x 128, so the size check also
			// shows that the aspect ratio is kept.
			string dir = App.Pictures("email", 1000, 800, "e1.jpg", "e2.png");
			// A text file with a picture's extension is found by the search but cannot be read as
			// a picture, so only two attachments are expected.
			File.WriteAllText(Path.Combine(dir, "e3.jpg"), "not a picture");
			App.Search(dir, "");

			ProcessEmail form = null;
			string mail = MailClient(() =>
			{
				form = Send("e1.jpg", "e2.png", "e3.jpg");
				App.WaitFor(() => form.RetItems.Count == 0);
			});

			Assert.Contains("Subject: Check these files out!", mail);
			// Sorting puts e1.jpg before e2.png, whatever order they were attached in.
			string[] attachments = Attachments(mail).OrderBy(a => a).ToArray();
			Assert.Equal(2, attachments.Length);
			foreach (string attachment in attachments)
			{
				// The path is the text between the first '(' and the closing ')'.
				string path = attachment.Substring(attachment.IndexOf('(') + 1).TrimEnd(')');
				using (Image image = Image.FromFile(path))
				{
					Assert.Equal(new Size(160, 128), image.Size);
				}
			}
			Assert.StartsWith("Attachment: e1.jpg (", attachments[0]);
			Assert.StartsWith("Attachment: e2.png (", attachments[1]);
		}

		[Fact]
		public void CancelInTheProgressDialogSendsNothingAndTheNextSendGoesThrough()
		{
			string[] names = Enumerable.Range(1, 40).Select(i => "cancel" + i + ".jpg").ToArray();
			// Forty large pictures keep the progress dialog open long enough for Cancel to be
			// clicked.
			string dir = App.Pictures("cancel", 1500, 1500, names);
			App.Search(dir, "");

			ProcessEmail form = null;
			string mail = MailClient(() =>
			{
				form = Send(names);
				Form progress = App.WaitForForm(f => f is ProgressDlg);
				App.Click(progress, "Cancel");
				App.WaitFor(() => !progress.Visible, 60);
			});
			Assert.DoesNotContain("MAPISendMail", mail);
			// After the cancel, the form still holds all 40 chosen items.
			Assert.Equal(40, App.UI(() => form.RetItems.Count));

			mail = MailClient(() =>
			{
				Send(names[0]);
				App.WaitFor(() => form.RetItems.Count == 0);
			});
			Assert.Single(Attachments(mail));
		}

		[Fact]
		public void MoreThanFiftyPicturesAreRefused()
		{
			string[] names = Enumerable.Range(1, 51).Select(i => "many" + i + ".png").ToArray();
			// 51 is one over the limit, and pictures of 8 x 8 are quick to write.
			string dir = App.Pictures("many", 8, 8, names);
			App.Search(dir, "");

			string mail = MailClient(() =>
			{
				Send(names);
				Form refusal = App.WaitForForm(f => f.Text == "Too many pictures selected");
				App.Click(refusal, "OK");
				App.WaitFor(() => !refusal.Visible);
			});
			Assert.DoesNotContain("MAPISendMail", mail);
		}

		[Fact]
		public void APictureOverOneMegabyteIsAttachedOnlyWhenTheUserAgrees()
		{
			string dir = App.Pictures("large", 100, 100, "small.png");
			// Random bytes hardly compress, so this 1000 x 1000 24-bit PNG stays near its raw
			// 3,000,000 bytes, well over one megabyte.
			using (Bitmap noise = new Bitmap(1000, 1000, PixelFormat.Format24bppRgb))
			{
				BitmapData data = noise.LockBits(new Rectangle(0, 0, 1000, 1000), ImageLockMode.WriteOnly, noise.PixelFormat);
				// Stride is the row length in bytes, padding included: at 3 bytes a pixel a row is
				// 3000 bytes, already a multiple of 4. The fixed seed gives the same picture on
				// each run.
				byte[] bytes = new byte[data.Stride * 1000];
				new Random(1).NextBytes(bytes);
				Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
				noise.UnlockBits(data);
				noise.Save(Path.Combine(dir, "large.png"), ImageFormat.Png);
			}
			App.Search(dir, "");

			string mail = MailClient(() =>
			{
				App.Select("small.png", "large.png");
				App.UI(() => App.Field<MenuItem>(App.Form, "menuEmail").PerformClick());
				ProcessEmail form = (ProcessEmail) App.WaitForForm(f => f is ProcessEmail);
				App.UI(() => App.Field<ComboBox>(form, "cbQuality").SelectedItem = ImageEmailQuality.Original);
				Assert.Equal(2, App.UI(() => form.RetItems.Count));
				App.Click(form, "Send");
				Form question = App.WaitForForm(f => f.Text == "Large file");
				App.Click(question, "No");
				App.WaitFor(() => form.RetItems.Count == 0);
			});
			// Split(' ')[1] takes the file name from "Attachment: small.png (...)". Answering No
			// to the question leaves large.png out.
			Assert.Equal(new[] { "small.png" }, Attachments(mail).Select(a => a.Split(' ')[1]));
		}
	}
}
