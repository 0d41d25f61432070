/*
 * Builds the activate card request, tag bytes 06 04, with no fields of its own. It serializes and
 * traces exactly like the other simple commands: tag, then the base body, then AddZVTLength.
 */
using QUALARA.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTActivateCardCommand : ZVTBaseCommand
    {
        #region public properties
        public static readonly byte[] Tag = { 0x06, 0x04 };
        #endregion

        #region constructors
        public ZVTActivateCardCommand() : base()
        {
        }
        #endregion

        #region public methods
        public override string GetTrace()
        {
            StringBuilder strBuild = new StringBuilder();
            strBuild.Append(Util.ConvertToHexString(GetTag()));
            strBuild.Append(" Activate Card\n");
            strBuild.Append(base.GetTrace());
            return strBuild.ToString();
        }

        public override byte[] ToByteArray()
        {
            List<byte> commandData = new List<byte>();
            // The tag must go in before the base body. AddZVTLength runs last, so it works on the
            // complete tag-plus-body list.
            commandData.AddRange(Tag);
            commandData.AddRange(base.ToByteArray());
            AddZVTLength(commandData);
            return commandData.ToArray();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
        #endregion
    }
}
