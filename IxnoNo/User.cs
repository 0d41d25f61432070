using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IxnoNo
{
    /// <summary>
    /// A user (waiter, cashier, administrator) of the register (settings.tbl_personal)
    /// </summary>
    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string MagneticKey { get; set; }
        public float Discount { get; set; }
        public int Status { get; set; }
        public bool Active { get; set; }

        /// <summary>
        /// The rights of the user, UserSetting1..N as list index 0..N-1
        /// </summary>
        public List<bool> Settings { get; set; } = new List<bool>();

        // Rechte aus den UserSettings (Index = UserSetting-Nummer - 1)
        public bool CanCancelOrders => HasSetting(0);
        public bool CanInstantlyCancel => HasSetting(1);
        public bool CanRelocateOrder => HasSetting(2);
        public bool CanManageCash => HasSetting(5);
        public bool CanPrintReceipt => HasSetting(6);
        public bool CanUseOffice => HasSetting(7);
        public bool CanUseSplitPayment => HasSetting(9);
        public bool CanUseNumericKeys => HasSetting(10);
        public bool EnableInputInSalespage => HasSetting(11);

        /// <summary>
        /// Seiten und Kassen senden die Rechte unvollständig oder gar nicht: die fehlenden Rechte sind nicht gesetzt,
        /// damit jeder gebundene Benutzer alle UserSetting-Spalten (und danach Status, aktiv, MagneticKey) schreibt.
        /// </summary>
        [OnDeserialized]
        internal void FillSettings(StreamingContext context)
        {
            if (Settings == null) Settings = new List<bool>();
            while (Settings.Count < Constants.UserSettingsArrayLength) Settings.Add(false);
        }

        private bool HasSetting(int index)
        {
            return Settings != null && index < Settings.Count && Settings[index];
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
