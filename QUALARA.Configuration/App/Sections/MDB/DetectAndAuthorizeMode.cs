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
        OFF,

        // Namen anderer Quellstände (nicht in XML geschrieben)
        [System.Xml.Serialization.XmlIgnore]
        Auto = AUTOMATIC,
        [System.Xml.Serialization.XmlIgnore]
        AUTO = AUTOMATIC,
        [System.Xml.Serialization.XmlIgnore]
        On = ON,
        [System.Xml.Serialization.XmlIgnore]
        Off = OFF
    }
}
