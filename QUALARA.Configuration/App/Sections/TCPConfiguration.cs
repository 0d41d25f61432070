/*
 * Holds TCP connection settings plus a list of earlier connections, most recent first.
 * AddConnectionToList keeps that list unique by IPAddress and at most 20 long. Set builds new
 * TCPSaveEntry objects from copy's entries, so the two configurations do not share entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUALARA.Configuration.App.Sections
{
    public class TCPConfiguration : IConfigurationSection
    {
        public TCPConfiguration()
        {
            TCPConnectionList = new List<TCPSaveEntry>();
            SetDefault();
        }

        public void AddConnectionToList(TCPSaveEntry ipAddr)
        {
            // TCPConnectionList has a public setter, so it can be null here.
            if (TCPConnectionList == null)
            {
                TCPConnectionList = new List<TCPSaveEntry>();
            }

            if (!TCPConnectionList.Any(a => a.IPAddress == ipAddr.IPAddress))
            {
                //Limit list to 20 entries
                if (TCPConnectionList.Count >= 20)
                {
                    // With 20 or more entries this removes index 19 to the end, leaving 19, and
                    // the insert below brings the count back to 20. For example, 20 entries give
                    // RemoveRange(19, 1).
                    TCPConnectionList.RemoveRange(19, TCPConnectionList.Count - 20 + 1);
                }
                TCPConnectionList.Insert(0, ipAddr);

            }
            else
            {
                // An entry matched on IPAddress alone is removed and ipAddr goes to the front in
                // its place, so Port and IsSSL come from ipAddr. Two entries with the same address
                // but different ports cannot coexist.
                var entryInList = TCPConnectionList.First(a => a.IPAddress == ipAddr.IPAddress);
                TCPConnectionList.Remove(entryInList);
                TCPConnectionList.Insert(0, ipAddr);
            }
        }

        public string IPAddress { get; set; }
        public List<TCPSaveEntry> TCPConnectionList { get; set; }
        public ushort Port { get; set; }
        public Int32 ConnectionTimeoutMs { get; set; }
        public Int32 ReceiveTimeoutMs { get; set; }
        public bool IsSSL { get; set; }

        public void SetDefault()
        {
            IPAddress = "192.168.12.144";
            // SetDefault empties the list but does not recreate it if it is null.
            TCPConnectionList?.Clear();
            Port = 22001;
            ConnectionTimeoutMs = 5000;
            ReceiveTimeoutMs = 10000;
            IsSSL = true;
        }

        public void Set(TCPConfiguration copy)
        {
            IPAddress = copy.IPAddress;
            TCPConnectionList = copy.TCPConnectionList.Select(c => new TCPSaveEntry { IPAddress = c.IPAddress, Port = c.Port, IsSSL = c.IsSSL }).ToList();
            Port = copy.Port;
            ConnectionTimeoutMs = copy.ConnectionTimeoutMs;
            ReceiveTimeoutMs = copy.ReceiveTimeoutMs;
            IsSSL = copy.IsSSL;
        }
    }

    public class TCPSaveEntry
    {
        public string IPAddress { get; set; }
        public ushort Port { get; set; }
        public bool IsSSL { get; set; }
    }
}
