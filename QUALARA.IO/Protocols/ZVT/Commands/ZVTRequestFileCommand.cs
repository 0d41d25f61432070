/*
 * Parse-only message for a file request from the terminal. ParseStatic returns null for input
 * shorter than four bytes or with the wrong tag. Otherwise it hands the whole array to the
 * base-class parser, starting right after the two tag bytes, and returns the new object.
 */
using System;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTRequestFileCommand : ZVTBaseCommand
    {

        public static readonly byte[] Tag = { 0x04, 0x0c };

        public static IZVTCommand ParseStatic(byte[] command)
        {
            // At least four bytes are required, although base parsing begins at index 2.
            if (command.Length < 4)
            {
                return null;
            }

            if (command[0] != Tag[0] || command[1] != Tag[1])
            {
                return null;
            }

            var cmd = new ZVTRequestFileCommand();
            // The base parser receives the full array with the offset, so the tag bytes are
            // skipped, not removed.
            cmd.Parse(command, 2);

            return cmd;
        }

        /// <summary>
        /// Ignores the current instance and returns a new parsed object, or null.
        /// </summary>
        public override IZVTCommand Parse(byte[] command)
        {
            return ParseStatic(command);
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            if (GetTag().Equals(Tag))
            {
                builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                builder.Append(" Request File\n");

            }

            builder.Append(base.GetTrace());

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
