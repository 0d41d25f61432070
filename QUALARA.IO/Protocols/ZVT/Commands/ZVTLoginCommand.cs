/*
 * Builds the login message for the payment terminal from the login settings and the global ZVT
 * configuration. The constructor sets the base-class password, config byte, currency and service
 * byte. It then assembles a block of TLV fields in a fixed order into tlvConatainer. ToByteArray
 * prefixes the tag to the base-class serialization and passes the buffer to AddZVTLength.
 */
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.ZVT;
using System;
using System.Collections.Generic;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTLoginCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x00 };
        /// <summary>
        /// Read once in the constructor, from the application configuration singleton, and used
        /// there for the password, currency and encoding.
        /// </summary>
        private ZVTConfiguration _zvtConfig;

        public ZVTLoginCommand(ZVTLogInConfiguration logInConfig)
        {
            this._zvtConfig = AppConfig.getInstance().ZVTConfiguration;
            this.password = _zvtConfig.ZVTPassword;

            this.configByte = new byte[] { logInConfig.ConfigByte };
            this.cc = _zvtConfig.Currency;
            this.serviceByte = new byte[] { logInConfig.ServiceByte };

            // Packs two decimal digits into one byte: 40 columns gives 0x40 and 8 lines gives
            // 0x08. Values above 99 do not produce two decimal digits.
            byte columns = (byte)((logInConfig.DisplayColumns % 10) + ((logInConfig.DisplayColumns / 10) << 4));
            byte lines = (byte)((logInConfig.DisplayLines % 10) + ((logInConfig.DisplayLines / 10) << 4));
            TLVTag displayField = new TLVTag(new byte[] { 0x10 }, new byte[] { columns, lines });

            byte receiptWidth = (byte)((logInConfig.ReceiptWidth % 10) + ((logInConfig.ReceiptWidth / 10) << 4));
            TLVTag receiptWidthField = new TLVTag(new byte[] { 0x12 }, new byte[] { receiptWidth });

            // The value is written high byte first, so MaxAPDU 1024 becomes 0x04, 0x00.
            TLVTag maximumApduField = new TLVTag(new byte[] { 0x1a }, new byte[] { (byte)(logInConfig.MaxAPDU >> 8), (byte)(logInConfig.MaxAPDU & 0xff) });
            // ReceiptParameter, and EMVConfigParam below, must each hold at least two bytes;
            // otherwise the indexing throws.
            TLVTag receiptParamField = new TLVTag(new byte[] { 0x1f, 0x04 }, new byte[] { logInConfig.ReceiptParameter[0], logInConfig.ReceiptParameter[1] });
            TLVTag transParamField = new TLVTag(new byte[] { 0x1f, 0x05 }, new byte[] { logInConfig.TransactionParameterByte });

            // Encoding names other than the five listed leave this byte at 0. The names are
            // compared exactly, so "utf-8" does not match "UTF-8".
            byte encByte = 0;
            if (this._zvtConfig.Encoding == "ISO-8859-1")
            {
                encByte = 0x01;
            }
            else if (this._zvtConfig.Encoding == "ISO-8859-2")
            {
                encByte = 0x02;
            }
            else if (this._zvtConfig.Encoding == "Windows-1252")
            {
                encByte = 0x20;
            }
            else if (this._zvtConfig.Encoding == "UTF-8")
            {
                encByte = 0xfe;
            }
            else if (this._zvtConfig.Encoding == "CP437")
            {
                encByte = 0xff;
            }

            TLVTag encodingField = new TLVTag(new byte[] { 0x27 }, new byte[] { 0x14, 0x01, encByte });

            TLVList tlvList = new TLVList();
            // Four two-byte entries under tag 0x15, wrapped together as the value of tag 0x28.
            tlvList.AddTag(new TLVTag(new byte[] { 0x15 }, new byte[] { 0x44, 0x45 }));
            tlvList.AddTag(new TLVTag(new byte[] { 0x15 }, new byte[] { 0x45, 0x4e }));
            tlvList.AddTag(new TLVTag(new byte[] { 0x15 }, new byte[] { 0x46, 0x52 }));
            tlvList.AddTag(new TLVTag(new byte[] { 0x15 }, new byte[] { 0x49, 0x54 }));
            TLVTag offeredLanguageField = new TLVTag(new byte[] { 0x28 }, tlvList.ToBERTLV());

            TLVTag tagConfigurationField = new TLVTag(new byte[] { 0x40 }, new byte[] { logInConfig.EMVConfigParam[0], logInConfig.EMVConfigParam[1] });

            List<byte> ptConfig = new List<byte>();
            // Nine fixed four-byte entries under tag 0x26. One more entry is appended below,
            // depending on UsePrintTextBlock.
            List<byte> tlvBytes = new List<byte>
            {
                0x0A, 0x02, 0x04, 0x0F,
                0x0A, 0x02, 0x06, 0x0F,
                0x0A, 0x02, 0x06, 0x1E,
                0x0A, 0x02, 0x04, 0xFF,
                0x0A, 0x02, 0x06, 0xD8,
                0x0A, 0x02, 0x06, 0xDB,
                0x0A, 0x02, 0x06, 0xD9,
                0x0A, 0x02, 0x06, 0xDA,
                0x0A, 0x02, 0x06, 0xDD
            };

            if (logInConfig.UsePrintTextBlock)
            {
                tlvBytes.AddRange(new byte[] { 0x0A, 0x02, 0x06, 0xD3 });
            }
            else
            {
                tlvBytes.AddRange(new byte[] { 0x0A, 0x02, 0x06, 0xD1 });
            }

            TLVTag displayGraphicalTextLines = new TLVTag(new byte[] { 0x26 }, tlvBytes.ToArray());

            // The display-size field is included only when a cashier display is configured. All
            // other fields follow in this fixed order.
            if (logInConfig.CashierDisplayAvailable)
            {
                ptConfig.AddRange(displayField.ToBERTLV());
            }

            ptConfig.AddRange(receiptWidthField.ToBERTLV());
            ptConfig.AddRange(maximumApduField.ToBERTLV());
            ptConfig.AddRange(displayGraphicalTextLines.ToBERTLV());
            ptConfig.AddRange(encodingField.ToBERTLV());
            ptConfig.AddRange(offeredLanguageField.ToBERTLV());
            ptConfig.AddRange(tagConfigurationField.ToBERTLV());
            ptConfig.AddRange(receiptParamField.ToBERTLV());
            ptConfig.AddRange(transParamField.ToBERTLV());
            // The finished block replaces any TLV content the base class held before.
            this.tlvConatainer = ptConfig.ToArray();
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            if (GetTag().Equals(Tag))
            {
                builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                builder.Append(" Login\n");
            }

            builder.Append(base.GetTrace());

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        /// <summary>
        /// Writes the tag first, then the base-class bytes built from the fields set in the
        /// constructor, then runs AddZVTLength on the whole buffer.
        /// </summary>
        public override byte[] ToByteArray()
        {
            List<byte> br_buf = new List<byte>();
            br_buf.AddRange(GetTag());
            br_buf.AddRange(base.ToByteArray());
            AddZVTLength(br_buf);

            return br_buf.ToArray();
        }
    }
}
