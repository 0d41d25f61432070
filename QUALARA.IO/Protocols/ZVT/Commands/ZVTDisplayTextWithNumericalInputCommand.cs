using System;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Display Text with Numerical Input (06 E2).
    /// </summary>
    public class ZVTDisplayTextWithNumericalInputCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0xE2 };

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
