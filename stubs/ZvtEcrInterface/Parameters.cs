// Stand-in für die TLV-Parameter der Wiffzack CardTerminalLibrary (ZVT-Anwendungsschicht, nicht erhältlich), geschrieben
// aus den Aufrufern PosDeviceListener EcPaymentResponse.Register und Fenviza EcModal.Register: new TLVItem(new TLV.TLVTag(TagValue.X), daten),
// SubItems.
// Ein TLVItem wird BER-TLV-kodiert in den TLV-Container (BMP 06) der Registrierung gelegt.
using System.Collections.Generic;
using System.Linq;
using QUALARA.Configuration;

namespace Wiffzack.Devices.CardTerminals.Protocols.ZVT.ApplicationLayer.Parameters
{
    /// <summary>ZVT-TLV-Tags (Tag-Nummer als Wert).</summary>
    public enum TagValue
    {
        RegistrationConfigurationByte = 0x1F73, // Wert gewählt: aus den Aufrufern nicht ersichtlich
        PAT_OPT = 0x1F74 // Container der PAT-Optionen (Fenviza EcModal.Register); Wert gewählt wie oben
    }

    public static class TLV
    {
        public class TLVTag
        {
            public TLVTag(TagValue tag)
            {
                Tag = tag;
            }

            public TagValue Tag { get; }

            public byte[] ToBytes()
            {
                var value = (int)Tag;
                return value > 0xFF ? new[] { (byte)(value >> 8), (byte)value } : new[] { (byte)value };
            }
        }
    }

    public class TLVItem
    {
        public TLVItem(TLV.TLVTag tag, byte[] value)
        {
            Tag = tag;
            Value = value;
            SubItems = new List<TLVItem>();
        }

        public TLV.TLVTag Tag { get; }
        public byte[] Value { get; }
        public List<TLVItem> SubItems { get; }

        /// <summary>BER-TLV: Tag, Länge, Wert bzw. die Unterelemente hintereinander.</summary>
        public byte[] ToBerTlv()
        {
            var value = SubItems.Any() ? SubItems.SelectMany(i => i.ToBerTlv()).ToArray() : Value ?? new byte[0];
            return new TLVTag(Tag.ToBytes(), value).ToBERTLV();
        }
    }
}

namespace Wiffzack.Diagnostic.Log
{
    /// <summary>Protokollstufe des ZVT-Clients; bei All (= MaxLevel) schreibt er jede ZVT-Nachricht in den übergebenen TextWriter.</summary>
    public enum LogLevel
    {
        All,
        MaxLevel = All
    }
}
