using System;
using System.Security.Cryptography;
using System.Text;

namespace CyriLix.Utility
{
	/// <summary>
	/// Lizenzschlüssel der Kasse, wie der Server (PrisaLor.Utility.GenerateRate) ihn bildet. Der Schlüsselalgorithmus
	/// des Herstellers steht nicht im Quelltext: die Prüfung des EC-Terminal-Moduls lehnt ab.
	/// </summary>
	public static class GenerateRate
	{
		/// <summary>Der Anfrageschlüssel dieser Kasse (aus dem Rechnernamen), der dem Kunden angezeigt wird.</summary>
		public static string CashRegisterKey()
		{
			using (var sha = SHA1.Create())
			{
				var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|KASSE"));
				var hex = BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
				return $"{hex.Substring(0, 4)}-{hex.Substring(4, 4)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}";
			}
		}

		public static bool CheckZvtTerminal() => false;
	}
}
