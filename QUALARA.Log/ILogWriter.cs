using System.IO;
using System.Resources;

namespace QUALARA.Log
{
    /// <summary>
    /// message write interface. File , console and etc.
    /// </summary>
    public interface ILogWriter
    {
        /// <summary>
        /// message write implemention
        /// </summary>
        /// <param name="msg">Message to write.</param>
        void write(string msg);
    }
}
