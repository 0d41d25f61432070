namespace QUALARA.Configuration.App.Sections.MDB
{
    /// <summary>
    /// En mode
    /// </summary>
    public enum EnableMode : int
    {
        /// <summary>
        /// Flexible Enable - Transaction can be approved if En and Ex are both active
        /// </summary>
        FULLY_AUTOMATIC = 0x00,
        /// <summary>
        /// Note will be displayed. Enable can be activated if reader state is idle
        /// </summary>
        AUTOMATIC_ON,
        /// <summary>
        /// Note will be displayed. Enable will be force to be on
        /// </summary>
        FORCE_ON,
        /// <summary>
        /// Note will be displayed. Enable will be force to be off
        /// </summary>
        FORCE_OFF,
        /// <summary>
        /// Enable disabled in the application. Ex disabled too
        /// </summary>
        APPLICATION_OFF
    }
}
