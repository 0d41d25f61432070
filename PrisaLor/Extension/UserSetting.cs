namespace PrisaLor.Extension
{
    /// <summary>
    /// Stellen in User.Settings (UserSetting1..12 in settings.tbl_personal, ab 0 gezählt)
    /// </summary>
    public enum UserSetting
    {
        /// <summary>
        /// Stornieren von Bestellungen und Belegen, Settings[0]
        /// </summary>
        CancelOrders = 0,

        /// <summary>
        /// Zugang zum Büro (Backoffice-Seiten), Settings[7]
        /// </summary>
        AccessToDeskIDs = 7
    }
}
