/*
 * Builds the repeat-receipt request: password from the configuration, service byte 01, and a TLV
 * list. Tag 1F01 in that list names which receipt to repeat, and optional from and to indexes go
 * in tags 1F02 and 1F03. Serialization writes the tag and then the base fields, which include that
 * list.
 */
using QUALARA.Configuration.App;
using System;
using System.Collections.Generic;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTRepeatReceiptCommand : ZVTBaseCommand
    {
        /// <summary>
        /// Each value is written as the single byte of tag 1F01.
        /// </summary>
        public enum RepeatReceiptParam
        {
            LastReceipt = 0x01,
            PaymentReceiptMerchant = 0x02,
            PaymentReceiptCustomer = 0x03,
            LastReconciliation = 0x04,
            TransactionInfo = 0x05,
            SalesInfo = 0x06
        }

        public static readonly byte[] Tag = { 0x06, 0x20 };

        public ZVTRepeatReceiptCommand(RepeatReceiptParam param, int? from = null, int? to = null)
        {
            password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;

            serviceByte = new byte[] { 0x01 };

            var list = new TLVList();

            var tlvTag31 = new TLVTag(new byte[] { 0x1F, 0x01 }, new byte[] { (byte)param });
            list.AddTag(tlvTag31);

            if (from.HasValue)
            {
                // Indexes are two bytes big-endian, keeping only the low 16 bits: from = 300 gives
                // 01 2C. An absent index leaves its tag out entirely.
                var tlvTag31FromIndex = new TLVTag(new byte[] { 0x1F, 0x02 }, new byte[] { (byte)((from >> 8) & 0xFF), (byte)(from & 0xFF) });
                list.AddTag(tlvTag31FromIndex);
            }

            if (to.HasValue)
            {
                var tlvTag31ToIndex = new TLVTag(new byte[] { 0x1F, 0x03 }, new byte[] { (byte)((to >> 8) & 0xFF), (byte)(to & 0xFF) });
                list.AddTag(tlvTag31ToIndex);
            }

            tlvConatainer = list.ToBERTLV();
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Repeat Receipt\n");

            sb.Append(base.GetTrace());

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            var dataFields = new List<byte>();
            dataFields.AddRange(GetTag());

            dataFields.AddRange(base.ToByteArray());

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }
    }
}
