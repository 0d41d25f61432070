namespace PrisaLor.Extension
{
    /// <summary>
    /// Stellen in User.Settings (UserSetting1..12 in settings.tbl_personal, ab 0 gezählt)
    /// </summary>
    public enum UserSetting
    {
        /// <summary>
        /// Zugang zum Büro (Backoffice-Seiten), Settings[7]
        /// </summary>
        AccessToDeskIDs = 7
    }
}
