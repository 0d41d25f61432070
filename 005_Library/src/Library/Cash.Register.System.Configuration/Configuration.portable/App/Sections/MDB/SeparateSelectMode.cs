namespace QUALARA.Configuration.App.Sections.MDB
{
    /// <summary>
    /// Separate selection mode
    /// </summary>
    public enum SeparateSelectMode
    {
        /// <summary>
        /// device-menu selection with the revaluations
        /// </summary>
        AUTOMATIC = 0x00,
        /// <summary>
        /// manual as option with revaluations
        /// </summary>
        ON,
        /// <summary>
        /// no device-menu selection with the manual
        /// </summary>
        OFF
    }
}
