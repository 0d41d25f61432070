namespace QUALARA.Configuration.App.Sections.MDB
{
    /// <summary>
    /// D&A mode
    /// </summary>
    public enum DetectAndAuthorizeMode
    {
        /// <summary>
        /// automatic mode
        /// </summary>
        AUTOMATIC = 0x00,
        /// <summary>
        /// D&A is enabled. The logic wait only one check mechanism before approving a transaction.
        /// </summary>
        ON,
        /// <summary>
        /// D&A is disabled.
        /// </summary>
        OFF
    }
}
