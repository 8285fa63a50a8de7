using System;
using System.Threading;
using System.Windows.Forms;

namespace UsbApp
{
	static class Program
	{
		/// <summary>
		/// Static field keeps the named mutex alive for the whole run.
		/// </summary>
		private static Mutex mutex;
		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main(String[] args)
		{
			bool createNew;
			mutex = new Mutex(true, "GarroTor", out createNew);

			// A second copy exits silently.
			if (!createNew)
			{
				//Die Anwendung läuft bereits
			}
			else
			{
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new fMain());
			}
		}
	}
}
