// Stand-in for the maker's licence check (BravaLor.Security), whose licence server this machine
// can't reach. Like any stand-in for a licence server it always refuses: nothing is unlocked and
// no key unlocks. The prompt only asks whether to go on in demo mode or to quit.
using System.Windows.Forms;

namespace BravaLor.Security
{
	public class Security
	{
		public static bool IsUnlocked(int productId)
		{
			return false;
		}

		/// <summary>
		/// True to go on in demo mode, false to quit.
		/// </summary>
		public static bool PromptForKey(int productId, string productName, string url)
		{
			return MessageBox.Show(productName + " is not unlocked, and no key can unlock it here.\n"
				+ "Unlock keys: " + url + "\n\nContinue in demo mode?", productName,
				MessageBoxButtons.YesNo) == DialogResult.Yes;
		}
	}
}
