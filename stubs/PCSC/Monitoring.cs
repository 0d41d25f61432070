// Stand-in für pcsc-sharp PCSC.Monitoring: meldet Stecken und Ziehen der Karte an den beobachteten Lesern.
// Eine Karte gilt als gesteckt, solange ihr Gerät (Adresse aus PCSC_READERS) Verbindungen annimmt; geprüft wird alle 250 ms.
using System;
using System.Collections.Generic;
using System.Threading;

namespace PCSC.Monitoring
{
    public class CardStatusEventArgs : EventArgs
    {
        public CardStatusEventArgs(string readerName)
        {
            ReaderName = readerName;
        }

        public string ReaderName { get; }
    }

    public interface ISCardMonitor : IDisposable
    {
        event EventHandler<CardStatusEventArgs> CardInserted;
        event EventHandler<CardStatusEventArgs> CardRemoved;
        void Start(string readerName);
    }

    public class MonitorFactory
    {
        public static MonitorFactory Instance { get; } = new MonitorFactory();

        public ISCardMonitor Create(SCardScope scope)
        {
            return new SCardMonitor();
        }
    }

    public class SCardMonitor : ISCardMonitor
    {
        private Thread thread;
        private volatile bool cancelled;

        public event EventHandler<CardStatusEventArgs> CardInserted;
        public event EventHandler<CardStatusEventArgs> CardRemoved;

        public void Start(string readerName)
        {
            Start(new[] { readerName });
        }

        public void Start(string[] readerNames)
        {
            Cancel();
            var addresses = SCardContext.ReadReaderSetting();
            var watched = new List<string>();
            foreach (string name in readerNames)
                if (addresses.ContainsKey(name))
                    watched.Add(name);
            cancelled = false;
            thread = new Thread(() => Watch(watched, addresses)) { IsBackground = true, Name = "SCardMonitor" };
            thread.Start();
        }

        private void Watch(List<string> readers, Dictionary<string, string> addresses)
        {
            var present = new Dictionary<string, bool>();
            foreach (string name in readers)
                present[name] = IsPresent(addresses[name]);
            while (!cancelled)
            {
                Thread.Sleep(250);
                foreach (string name in readers)
                {
                    bool now = IsPresent(addresses[name]);
                    if (cancelled || now == present[name])
                        continue;
                    present[name] = now;
                    (now ? CardInserted : CardRemoved)?.Invoke(this, new CardStatusEventArgs(name));
                }
            }
        }

        private static bool IsPresent(string address)
        {
            var probe = SCardContext.Open(address, 500);
            probe?.Close();
            return probe != null;
        }

        public void Cancel()
        {
            cancelled = true;
            thread?.Join(2000);
            thread = null;
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
