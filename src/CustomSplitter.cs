using System.Windows.Forms;

namespace FindIt
{
	/// <summary>
	/// The splitter between the main window's left and right panels.
	/// </summary>
	public class CustomSplitter : Splitter
	{
	}
}
