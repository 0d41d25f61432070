/*
 * Builds the payment request. The constructor fills amount, currency, payment type and status-info
 * counter from the application configuration, and the properties add an optional preselected AID,
 * tip flag and tip amount. ToByteArray turns those options into extra BER-TLV tags and appends
 * them for the moment to any container a subclass set. It then lets the base serialize and
 * restores the container. Subclasses reuse this path and change only the tag and the preset
 * container.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.ZVT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTPayCommand : ZVTBaseCommand
    {
        private ZVTConfiguration _zvtConfig;
        private byte[] _preselectedAID;
        private byte[] _tipAmount;
        private bool _isPartialApprovalAllowed;

        public static readonly byte[] Tag = { 0x06, 0x01 };

        public ZVTPayCommand(string amount)
        {
            _zvtConfig = AppConfig.getInstance().ZVTConfiguration;

            Amount = amount;

            cc = _zvtConfig.Currency;

            // When issue of goods is disabled, the status-info counter is forced to 01; otherwise
            // it is left unchanged.
            if (!_zvtConfig.IssueOfGoods)
                maxStatusinfoCounter = new byte[] { 0x01 };

            paymentType = new[] { _zvtConfig.PaymentType };

            _preselectedAID = null;
            IsTipable = false;
            _tipAmount = null;

            _isPartialApprovalAllowed = _zvtConfig.IsPartialApprovalAllowed;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            // Array Equals compares references, so the Payment header is written only when GetTag
            // returns this exact array. Subclasses that return their own tag skip it and write
            // their own header.
            if (GetTag().Equals(Tag))
            {
                sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
                sb.Append(" Payment\n");
            }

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

            var tlvList = new TLVList();
            // The container is saved here and restored after base serialization, so repeated calls
            // do not keep appending the same option tags.
            var originalContainer = tlvConatainer;

            if (_preselectedAID != null)
                tlvList.Add(new TLVTag(new byte[] { 0x43 }, _preselectedAID));

            if (IsTipable)
                tlvList.Add(new TLVTag(new byte[] { 0x1F, 0x13 }, new byte[] { 0x01 }));

            if (_tipAmount != null && TipAmount != "0.00")
            {
                var tipAmount = _tipAmount.ConvertToHexString();
                var amount = this.amount.ConvertToHexString();

                // The tip tag is included only when the tip's hex text compares less than or equal
                // to the amount's, so a tip above the amount is dropped.
                if (tipAmount.CompareTo(amount) < 0 || tipAmount.CompareTo(amount) == 0)
                    tlvList.Add(new TLVTag(new byte[] { 0x1F, 0x36 }, _tipAmount));
            }

            if (_isPartialApprovalAllowed)
                tlvList.Add(new TLVTag(new byte[] { 0x1F, 0x70 }, new byte[] { 0x01 }));

            if (tlvList.Count != 0)
            {
                if (tlvConatainer != null && tlvConatainer.Length != 0)
                {
                    var temp = new List<byte>();
                    temp.AddRange(tlvConatainer);
                    temp.AddRange(tlvList.ToBERTLV());

                    tlvConatainer = temp.ToArray();
                }
                else
                {
                    tlvConatainer = tlvList.ToBERTLV();
                }
            }

            dataFields.AddRange(base.ToByteArray());
            tlvConatainer = originalContainer;

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }

        public byte[] PreselectedAID
        {
            get { return _preselectedAID; }
            // Null or empty input is ignored and the previous AID is kept.
            set { if (value != null && value.Length != 0) _preselectedAID = value; }
        }

        public bool IsTipable { get; set; }

        public string TipAmount
        {
            get
            {
                if (_tipAmount == null || _tipAmount.Length == 0)
                    return "0.00";

                var temp = _tipAmount.ConvertToHexString();
                return temp.Insert(temp.Length - 2, ".");
            }

            set
            {
                // Separators are stripped and the digits left-padded to 12, then each pair is read
                // as a hex byte, giving six BCD bytes. For example "1,50" becomes 000000000150,
                // stored as 00 00 00 00 01 50.
                value = value.Replace(",", "");
                value = value.Replace(".", "");

                while (value.Length != 12)
                    value = value.Insert(0, "0");

                _tipAmount = Enumerable.Range(0, value.Length)
                         .Where(x => x % 2 == 0)
                         .Select(x => Convert.ToByte(value.Substring(x, 2), 16))
                         .ToArray();
            }

        }
    }
}
