/*
 * Builds a display image command, tag 06 F0, from a display duration, optional image metadata and
 * optional image bytes. The constructor stores each supplied value in byte form and wraps the
 * image bytes in a 1C BER-TLV entry held in tlvConatainer. ToByteArray then places the tag before
 * the base serialization and applies AddZVTLength.
 */
using QUALARA.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTDisplayImageCommand : ZVTBaseCommand
    {
        #region public properties
        public static readonly byte[] Tag = { 0x06, 0xF0 };
        /// <summary>
        /// With this false, ZVTService returns success as soon as the terminal acknowledges the
        /// command. It does not loop for status, print or completion messages.
        /// </summary>
        public override bool IsWaitForConclusion => false;
        #endregion

        #region constructors
        public ZVTDisplayImageCommand(byte displayDuration, byte[] imageData, int? imageId = null, uint? imageSize = null, byte? chunkCount = null, byte? chunkIndex = null, byte? imageMime = null, byte? imageEncoding = null) : base()
        {
            this.displayDuration = new byte[] { displayDuration };

            // Each optional value left null leaves its field unassigned here, so only supplied
            // metadata is set.
            if (imageId != null)
            {
                // Big-endian split of the id into four bytes: 0x01020304 gives 01 02 03 04.
                this.imageId = new byte[] { (byte)((imageId >> 24) & 0xFF), (byte)((imageId >> 16) & 0xFF), (byte)((imageId >> 8) & 0xFF), (byte)(imageId & 0xFF) };
            }
            if (imageSize != null)
            {
                // Same big-endian layout: 70000 (0x00011170) gives 00 01 11 70. The top byte needs
                // no mask because the cast keeps only the low eight bits.
                this.imageSize = new byte[] { (byte)((imageSize >> 24)), (byte)((imageSize >> 16) & 0xFF), (byte)((imageSize >> 8) & 0xFF), (byte)(imageSize & 0xFF) };
            }

            if (chunkCount != null)
            {
                this.chunkCount = new byte[] { (byte)chunkCount };
            }

            if (chunkIndex != null)
            {
                this.chunkIndex = new byte[] { (byte)chunkIndex };
            }

            if (imageMime != null)
            {
                this.imageMime = new byte[] { (byte)imageMime };
            }

            if (imageEncoding != null)
            {
                this.imageEncoding = new byte[] { (byte)imageEncoding };
            }

            // Without image data, no 1C entry is built and tlvConatainer is not assigned in this
            // constructor.
            if (imageData != null)
            {
                TLVTag imageDataTag = new TLVTag(new byte[] { 0x1C }, imageData);
                tlvConatainer = imageDataTag.ToBERTLV();
            }
        }
        #endregion

        #region public methods
        public override string GetTrace()
        {
            StringBuilder strBuild = new StringBuilder();
            // Prints the tag as plain hex without dashes, giving "06F0".
            strBuild.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
            strBuild.Append(" Display Image\n");
            strBuild.Append(base.GetTrace());
            return strBuild.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            List<byte> commandData = new List<byte>();
            commandData.AddRange(Tag);
            commandData.AddRange(base.ToByteArray());
            AddZVTLength(commandData);
            return commandData.ToArray();
        }
        #endregion
    }
}
