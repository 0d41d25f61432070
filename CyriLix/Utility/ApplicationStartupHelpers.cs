using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CyriLix.Utility
{
	public static class ApplicationStartupHelpers
	{
		/// <summary>
		/// Startet den Geräte-Listener (PosDeviceListener, Port 8005: Druck, Kassenlade, TSE, EC-Terminal) neben der Kasse,
		/// wenn er noch nicht läuft.
		/// </summary>
		public static void StartServer()
		{
			if (Process.GetProcesses().Any(process => process.ProcessName.Contains("PosDeviceListener")))
			{
				return;
			}
			var listener = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PosDeviceListener.exe");
			if (!File.Exists(listener))
			{
				return;
			}
			Process.Start(new ProcessStartInfo
			{
				FileName = listener,
				WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
				WindowStyle = ProcessWindowStyle.Hidden,
				UseShellExecute = false,
				CreateNoWindow = true
			});
		}
	}
}
