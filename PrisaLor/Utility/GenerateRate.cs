using System;
using System.Security.Cryptography;
using System.Text;
using IxnoNo;

namespace PrisaLor.Utility
{
    /// <summary>
    /// Lizenzschlüssel der Kasse und ihrer Zusatzmodule.
    /// Der Schlüsselalgorithmus des Herstellers steht nicht im Quelltext: jede Schlüsselprüfung lehnt ab,
    /// die Online-Aktivierung fragt den eingestellten Lizenzserver (<see cref="InternetLicenseCheckup"/>).
    /// Ohne Freigabe gilt allein die 30-Tage-Demo (DEMO_STAMP) im LicenseModule.
    /// </summary>
    public static class GenerateRate
    {
        #region Anfrageschlüssel (werden dem Kunden angezeigt und an den Hersteller geschickt)

        public static string CashRegisterKey() => MachineKey("KASSE");

        public static string KdsKey() => MachineKey("KDS");

        public static string RksvKey() => MachineKey("RKSV");

        public static string InsikaKey() => MachineKey("TSE");

        public static string ZvtTerminalKey() => MachineKey("ZVT");

        public static string PriceCheckerKey() => MachineKey("PRICECHECKER");

        public static string DatevKey() => MachineKey("DATEV");

        private static string MachineKey(string module)
        {
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + module));
                var hex = BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
                return $"{hex.Substring(0, 4)}-{hex.Substring(4, 4)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}";
            }
        }

        #endregion

        #region Schlüsselprüfungen (Algorithmus nicht vorhanden: keine Prüfung besteht)

        public static bool CheckCashRegister() => false;

        public static bool CheckCashRegister(string serial) => false;

        public static bool CheckKds(string serial) => false;

        public static bool CheckRksv() => false;

        public static bool CheckRksv(string serial) => false;

        public static bool CheckInsika() => false;

        public static bool CheckInsika(string serial) => false;

        public static bool CheckZvtTerminal() => false;

        public static bool CheckZvtTerminal(string serial) => false;

        public static bool CheckPriceChecker() => false;

        #endregion

        /// <summary>
        /// Online-Aktivierung: schickt den Schlüssel an den Lizenzserver. Dessen Antwort könnte nur der fehlende
        /// Schlüsselalgorithmus bestätigen: die Aktivierung wird abgelehnt.
        /// </summary>
        public static bool ActiveArchive(KeyWrapper key)
        {
            InternetLicenseCheckup.Ask("/BLGEN/actions/activate.php?code=" + Uri.EscapeDataString(key?.Key ?? string.Empty) +
                                       "&frmVersion=" + Uri.EscapeDataString(key?.Version ?? string.Empty));
            return false;
        }
    }
}
