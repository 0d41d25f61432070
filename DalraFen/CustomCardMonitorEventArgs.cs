using System;

namespace DalraFen
{
    public class CustomCardMonitorEventArgs : EventArgs
    {
        public string ReaderName { get; }

        public CustomCardMonitorEventArgs(string readerName)
        {
            ReaderName = readerName;
        }
    }
}
