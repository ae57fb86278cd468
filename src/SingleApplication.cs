using System.Threading;
using System.Windows.Forms;

namespace FindIt
{
	/// <summary>
	/// Runs the main form as the one running instance of the program: a start that finds the
	/// named mutex already held by another instance ends at once.
	/// </summary>
	public class SingleApplication
	{
		public static void Run(Form form)
		{
			bool createdNew;
			using (Mutex mutex = new Mutex(true, "FindIt.SingleApplication." + Application.ProductName, out createdNew))
			{
				if (createdNew)
				{
					Application.Run(form);
					mutex.ReleaseMutex();
				}
			}
		}
	}
}
