/*
 * Lists the reader levels. The first four members take the values 0 to 3, and every later member
 * is an alias that shares one of those values.
 */
namespace QUALARA.Configuration.App.Sections.MDB
{
    public enum ReaderLevelType
    {
        Level1,
        Level2,
        Level3,
        Level3Exp,

        // Namen anderer Quellstände derselben Stufen (nicht in XML geschrieben)
        [System.Xml.Serialization.XmlIgnore]
        One = Level1,
        [System.Xml.Serialization.XmlIgnore]
        Two = Level2,
        [System.Xml.Serialization.XmlIgnore]
        Three = Level3,
        [System.Xml.Serialization.XmlIgnore]
        Four = Level3Exp,
        // 32-Bit-Preise (Expanded Currency Mode)
        [System.Xml.Serialization.XmlIgnore]
        Level2Plus = Level3Exp,
        /// <summary>
        /// Equals Level3Exp, value 3, and not Level3.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        LEVEL_3 = Level3Exp,
        [System.Xml.Serialization.XmlIgnore]
        Level3_Euro = Level3Exp
    }
}
