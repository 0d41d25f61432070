namespace QUALARA.Configuration.App.Sections.MDB
{
    /// <summary>
    /// MSAM Activation Mode
    /// </summary>
    public enum MsamActivationMode : int
    {
        /// <summary>
        /// MSAM is not active ( only works for PC2A with D&A )
        /// </summary>
        NO_MSAM_ACTIVATION = 0x00,
        /// <summary>
        /// MSAM activation performed by reader at start and before any sale occurs ( only works for PC2A with D&A )
        /// </summary>
        ACTIVATION_AT_START = 0x01,
        /// <summary>
        /// MSAM activation performed by reader At start and after the end of sale the next time the device has no balance ( only works for PC2A with D&A )
        /// </summary>
        ACTIVATION_ON_DEMAND = 0x02,
        /// <summary>
        /// MSAM activation must be performed by the application ( PC1A device type )
        /// </summary>
        ACTIVATION_EXTERNAL = 0x03,

        // Namen anderer Quellstände (nicht in XML geschrieben)
        [System.Xml.Serialization.XmlIgnore]
        NoMsamActivation = NO_MSAM_ACTIVATION,
        [System.Xml.Serialization.XmlIgnore]
        ActivationAtStart = ACTIVATION_AT_START,
        [System.Xml.Serialization.XmlIgnore]
        ActivationOnDemand = ACTIVATION_ON_DEMAND,
        [System.Xml.Serialization.XmlIgnore]
        ActivationExternal = ACTIVATION_EXTERNAL,
        [System.Xml.Serialization.XmlIgnore]
        MSAM_NO_ACTIVATION = NO_MSAM_ACTIVATION,
        [System.Xml.Serialization.XmlIgnore]
        MSAM_ACTIVATION_AT_START = ACTIVATION_AT_START,
        [System.Xml.Serialization.XmlIgnore]
        MSAM_ACTIVATION_ON_DEMAND = ACTIVATION_ON_DEMAND,
        [System.Xml.Serialization.XmlIgnore]
        MSAM_ACTIVATION_EXTERN = ACTIVATION_EXTERNAL
    }
}
