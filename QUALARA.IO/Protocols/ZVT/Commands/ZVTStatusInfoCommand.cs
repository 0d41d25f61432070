/*
 * Parses the status-information frame from the terminal. ParseStatic checks the 04 0F tag, lets
 * the base parser read the data after it, and then ParseApplicationData collects application
 * entries from the TLV container. ResultCode exposes the first byte of the parsed result code.
 * ApplicationData decodes one entry's card type, label and AID.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Log;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTStatusInfoCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x04, 0x0F };

        public byte ResultCode
        {
            // Returns 0 when no result code was parsed.
            get { return resultCode != null ? resultCode[0] : (byte)0x00; }
        }

        public List<ApplicationData> AplicationsDataList { get; private set; }

        public ZVTStatusInfoCommand()
        {
            AplicationsDataList = new List<ApplicationData>();
        }

        public static IZVTCommand ParseStatic(byte[] command)
        {
            // Frames under four bytes, or with a different tag, yield null.
            if (command.Length < 4)
                return null;

            if (command[0] != Tag[0] || command[1] != Tag[1])
                return null;

            var statusInfo = new ZVTStatusInfoCommand();

            statusInfo.Parse(command, 2);

            // Must run after Parse so the TLV container is filled. It appends to the list, so
            // running it twice would duplicate entries.
            statusInfo.ParseApplicationData();

            return statusInfo;
        }

        public override string GetTrace()
        {
            var sb = new System.Text.StringBuilder();

            if (GetTag().Equals(Tag))
            {
                sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
                sb.Append(" Status Information\n");
            }

            sb.Append(base.GetTrace());

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override IZVTCommand Parse(byte[] command)
        {
            return ParseStatic(command);
        }

        /// <summary>
        /// Looks in tags 61 and 62, each itself a TLV list, and turns every 60 child into an
        /// ApplicationData; entries from 61 come first. A missing 61 or 62 leaves its list empty,
        /// and children with other tags are skipped.
        /// </summary>
        private void ParseApplicationData()
        {
            if (tlvConatainer == null)
                return;

            var tlvList = new TLVList(tlvConatainer);

            var Tag61 = tlvList.GetTag(0x61);
            var Tag62 = tlvList.GetTag(0x62);

            TLVList ber60Container_from_61 = new TLVList()
            , ber60Container_from_62 = new TLVList();



            if (Tag61 != null)
                ber60Container_from_61.Parse(Tag61.Value);

            if (Tag62 != null)
                ber60Container_from_62.Parse(Tag62.Value);

            foreach (TLVTag tlvTag in ber60Container_from_61)
            {
                if (tlvTag.TagEquals(0x60))
                {
                    var tag60List = new TLVList(tlvTag.Value);

                    AplicationsDataList.Add(new ApplicationData(tag60List));
                }

            }

            foreach (TLVTag tlvTag in ber60Container_from_62)
            {
                if (tlvTag.TagEquals(0x60))
                {
                    var tag60List = new TLVList(tlvTag.Value);

                    AplicationsDataList.Add(new ApplicationData(tag60List));
                }
            }

        }
    }

    /// <summary>
    /// A missing tag 41, 42 or 43 leaves the matching property null. The label in 42 is decoded
    /// with the configured encoding.
    /// </summary>
    public class ApplicationData
    {
        public ApplicationData(TLVList tlvList60)
        {
            var tagCardTypeId = tlvList60.GetTag(0x41);
            var tagAppLabel = tlvList60.GetTag(0x42);
            var tagApplicationId = tlvList60.GetTag(0x43);

            if (tagCardTypeId != null)
                CardTypeId = tagCardTypeId.Value;

            if (tagApplicationId != null)
                ApplicationId = tagApplicationId.Value;

            if (tagAppLabel != null)
            {
                ApplicationLabel = Encoding.GetEncoding(AppConfig.getInstance().ZVTConfiguration.Encoding).GetString(tagAppLabel.Value, 0, tagAppLabel.Value.Length);
            }
        }

        public string ApplicationLabel { get; private set; }
        public byte[] CardTypeId { get; private set; }
        public byte[] ApplicationId { get; private set; }
    }
}
