using System.IO;
using System.Windows.Forms;

namespace FindIt
{
	/// <summary>
	/// The program's own folders.
	/// </summary>
	public class FindItDirectory
	{
		/// <summary>
		/// The folder for the program's temporary files, created when missing.
		/// </summary>
		public static string GetAppTempDirectory()
		{
			string tempDir = Path.Combine(Path.GetTempPath(), Application.ProductName);
			Directory.CreateDirectory(tempDir);
			return tempDir;
		}
	}
}
