using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;

namespace FindIt.Preview
{
	/// <summary>
	/// Reads a picture's EXIF property items: the date it was taken and its size.
	/// </summary>
	public class EXIFHelper
	{
		private const int PropertyTagExifDTOrig = 0x9003;
		private const int PropertyTagExifPixXDim = 0xA002;
		private const int PropertyTagExifPixYDim = 0xA003;

		private string _dateTaken;
		private int _imageWidth;
		private int _imageHeight;

		/// <summary>
		/// The date and time the picture was taken, as readable text; empty where it has none.
		/// </summary>
		public string DateTaken { get { return _dateTaken; } }
		public int ImageWidth { get { return _imageWidth; } }
		public int ImageHeight { get { return _imageHeight; } }

		public EXIFHelper(Image image)
		{
			_dateTaken = string.Empty;
			_imageWidth = image.Width;
			_imageHeight = image.Height;

			foreach (PropertyItem item in image.PropertyItems)
			{
				switch (item.Id)
				{
					case PropertyTagExifDTOrig:
						_dateTaken = formatDate(decodeValue(item).ToString());
						break;
					case PropertyTagExifPixXDim:
						_imageWidth = Convert.ToInt32(decodeValue(item));
						break;
					case PropertyTagExifPixYDim:
						_imageHeight = Convert.ToInt32(decodeValue(item));
						break;
				}
			}
		}

		/// <summary>
		/// The item's first value, read by its type code: text for strings and undefined bytes, a
		/// number for the others (a rational as its quotient).
		/// </summary>
		private static object decodeValue(PropertyItem item)
		{
			byte[] v = item.Value;
			switch ((EXIFPropertyTypes) item.Type)
			{
				case EXIFPropertyTypes.ExifTypeUnsignedByte:
					return v[0];
				case EXIFPropertyTypes.ExifTypeSignedByte:
					return (sbyte) v[0];
				case EXIFPropertyTypes.ExifTypeUnsignedChar:
					return BitConverter.ToUInt16(v, 0);
				case EXIFPropertyTypes.ExifTypeSignedChar:
					return BitConverter.ToInt16(v, 0);
				case EXIFPropertyTypes.ExifTypeUnsignedInt:
					return BitConverter.ToUInt32(v, 0);
				case EXIFPropertyTypes.ExifTypeSignedInt:
					return BitConverter.ToInt32(v, 0);
				case EXIFPropertyTypes.ExifTypeUnsignedRational:
					return (double) BitConverter.ToUInt32(v, 0) / BitConverter.ToUInt32(v, 4);
				case EXIFPropertyTypes.ExifTypeSignedRational:
					return (double) BitConverter.ToInt32(v, 0) / BitConverter.ToInt32(v, 4);
				case EXIFPropertyTypes.ExifTypeFloat:
					return BitConverter.ToSingle(v, 0);
				case EXIFPropertyTypes.ExifTypeDouble:
					return BitConverter.ToDouble(v, 0);
				default:
					// ExifTypeString and ExifTypeUndefined: the text ends at the first NUL
					return Encoding.ASCII.GetString(v).Split('\0')[0];
			}
		}

		/// <summary>
		/// EXIF writes dates as "yyyy:MM:dd HH:mm:ss"; text in any other form is shown as it is.
		/// </summary>
		private static string formatDate(string exifDate)
		{
			DateTime date;
			if (DateTime.TryParseExact(exifDate.Trim(), "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			{
				return date.ToString("g");
			}
			return exifDate.Trim();
		}
	}
}
