using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace FindIt
{
	/// <summary>
	/// Pictures, paths and image processing shared by the forms and controls.
	/// </summary>
	public class CommonUtils
	{
		// The results list's thumbnail size
		private const int THUMB_SIZE = 64;

		// Bounding boxes for the email qualities; Original keeps the picture's own size
		private const int EMAIL_THUMBNAIL_SIZE = 160;
		private const int EMAIL_INTERNET_SIZE = 640;

		/// <summary>
		/// Loads one of the program's own pictures (src/Media). Each call returns a new Image, so
		/// the thumbnail thread and the UI thread never draw the same object.
		/// </summary>
		public static Image LoadMediaImage(string name)
		{
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("FindIt.Media." + name);
			// The stream stays open for the life of the Bitmap, as GDI+ requires.
			return new Bitmap(stream);
		}

		/// <summary>
		/// The default picture of a media type, such as DefaultImage.png.
		/// </summary>
		public static Image LoadMediaImage(SearchFlags type)
		{
			return LoadMediaImage("Default" + type.ToString() + ".png");
		}

		/// <summary>
		/// Builds four quarter arcs clockwise from the top-left corner; the path adds the straight
		/// edges between them.
		/// </summary>
		public static GraphicsPath GetRoundedRectanglePath(Rectangle rect, int radius)
		{
			int d = radius * 2;
			Rectangle rArc = new Rectangle(rect.Location, new Size(d, d));
			GraphicsPath path = new GraphicsPath();
			
			path.AddArc(rArc, 180, 90);
			rArc.X = rect.Right - d;
			path.AddArc(rArc, 270, 90);
			rArc.Y = rect.Bottom - d;
			path.AddArc(rArc, 0, 90);
			rArc.X = rect.Left;
			path.AddArc(rArc, 90, 90);
			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// A copy of the picture scaled to fit width x height with its aspect kept.
		/// </summary>
		public static Image CreateImageThumbnail(Image image, int width, int height)
		{
			return resize(image, scaleToFit(image.Size, width, height, true));
		}

		public static Image CreateImageThumbnail(Image image)
		{
			return CreateImageThumbnail(image, THUMB_SIZE, THUMB_SIZE);
		}

		/// <summary>
		/// Null when the file can't be read as a picture.
		/// </summary>
		public static Image CreateImageThumbnail(string filepath)
		{
			try
			{
				using (Image image = new Bitmap(filepath))
				{
					return CreateImageThumbnail(image);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Turns a clockwise angle of 0, 90, 180 or 270 into its RotateFlipType.
		/// </summary>
		public static RotateFlipType GetRotateFlipType(int angle)
		{
			switch (angle)
			{
				case 90:
					return RotateFlipType.Rotate90FlipNone;
				case 180:
					return RotateFlipType.Rotate180FlipNone;
				case 270:
					return RotateFlipType.Rotate270FlipNone;
				default:
					return RotateFlipType.RotateNoneFlipNone;
			}
		}

		/// <summary>
		/// Writes the picture rotated by angle, then scaled down (never up) to fit maxWidth x
		/// maxHeight, to a temporary file in its own format and returns that file's path. A bound
		/// of 0 leaves that side unbounded. The file is deleted when the program closes. When the
		/// picture can't be read, no file is written at the returned path.
		/// </summary>
		public static string ProcessImage(string filepath, int maxWidth, int maxHeight, int angle)
		{
			// The name differs from the source's, since the drag copies the result back under the
			// source's own name in the same folder.
			string tempFilepath = Path.Combine(FindItDirectory.GetAppTempDirectory(),
				Path.GetFileNameWithoutExtension(filepath) + "_temp" + Path.GetExtension(filepath));
			tempFilepath = TempFileHolder.Instance.CreateTempFileName(tempFilepath);
			try
			{
				using (Image source = new Bitmap(filepath))
				{
					ImageFormat format = source.RawFormat;
					source.RotateFlip(GetRotateFlipType(angle));

					int width = (maxWidth > 0) ? maxWidth : source.Width;
					int height = (maxHeight > 0) ? maxHeight : source.Height;
					using (Image result = resize(source, scaleToFit(source.Size, width, height, false)))
					{
						result.Save(tempFilepath, format);
					}
				}
				TempFileHolder.Instance.AddFile(tempFilepath);
			}
			catch (Exception)
			{
				// The email worker leaves out an attachment whose file is missing
			}
			return tempFilepath;
		}

		public static string ProcessImage(string filepath, ImageEmailQuality quality, int angle)
		{
			switch (quality)
			{
				case ImageEmailQuality.Thumbnail:
					return ProcessImage(filepath, EMAIL_THUMBNAIL_SIZE, EMAIL_THUMBNAIL_SIZE, angle);
				case ImageEmailQuality.Internet:
					return ProcessImage(filepath, EMAIL_INTERNET_SIZE, EMAIL_INTERNET_SIZE, angle);
				default:
					return ProcessImage(filepath, 0, 0, angle);
			}
		}

		private static Image resize(Image image, Size size)
		{
			Bitmap result = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(image, 0, 0, size.Width, size.Height);
			}
			return result;
		}

		/// <summary>
		/// The largest size with the same aspect that fits width x height; without enlarge, a size
		/// that already fits is kept.
		/// </summary>
		private static Size scaleToFit(Size size, int width, int height, bool enlarge)
		{
			double scale = Math.Min((double) width / size.Width, (double) height / size.Height);
			if (scale >= 1 && !enlarge)
			{
				return size;
			}
			return new Size(Math.Max(1, (int) (size.Width * scale)), Math.Max(1, (int) (size.Height * scale)));
		}
	}
}
