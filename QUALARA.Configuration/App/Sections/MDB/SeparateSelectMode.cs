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
