using System;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Display Text with Function-Key Input (06 E1).
    /// </summary>
    public class ZVTDisplayTextWithFuncKeyCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0xE1 };

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
