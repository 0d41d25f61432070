/*
 * Keeps a fixed, process-wide table that pairs three-letter currency names with numeric codes, and
 * looks entries up in either direction. The static constructor fills the table once before first
 * use. Both lookups scan it in insertion order and return the first match, with a fallback value
 * when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUALARA.Configuration
{
    public class Currency
    {
        /// <summary>
        /// These are public fields, so changing an entry also changes what the lookups return.
        /// </summary>
        public string ShortName;
        public ushort IsoCurrenyCode;

        /// <summary>
        /// Filled once by the static constructor and handed out as it is by GetCurrencyList.
        /// </summary>
        private static List<Currency> _curlist;

        /// <summary>
        /// The runtime runs this once per process before any static member is used, so the table is
        /// complete by the first lookup. Order matters only for duplicates, where the earlier entry
        /// wins.
        /// </summary>
        static Currency()
        {
            var curList = new List<Currency>();
            curList.Add(new Currency("EUR", 2424));
            curList.Add(new Currency("AUD", 54));
            curList.Add(new Currency("BGN", 2421));
            curList.Add(new Currency("CAD", 292));
            curList.Add(new Currency("CHF", 1878));
            curList.Add(new Currency("CNY", 342));                                                    
            curList.Add(new Currency("CYP", 406));
            curList.Add(new Currency("CZK", 515));
            curList.Add(new Currency("DKK", 520));
            curList.Add(new Currency("EEK", 563));
            curList.Add(new Currency("GBP", 2086));
            curList.Add(new Currency("HKD", 836));
            curList.Add(new Currency("HRK", 401));
            curList.Add(new Currency("HUF", 840));
            curList.Add(new Currency("IDR", 864));                                                    
            curList.Add(new Currency("ISK", 850));
            curList.Add(new Currency("JPY", 914));
            curList.Add(new Currency("KRW", 1040));
            curList.Add(new Currency("LTL", 1088));
            curList.Add(new Currency("LVL", 1064));
            curList.Add(new Currency("MTL", 1136));
            curList.Add(new Currency("MYR", 1112));
            curList.Add(new Currency("NOK", 1400));
            curList.Add(new Currency("NZD", 1364));
            curList.Add(new Currency("PHP", 1544));
            curList.Add(new Currency("PLN", 2437));
            curList.Add(new Currency("RON", 2374));
            curList.Add(new Currency("RUB", 2064));
            curList.Add(new Currency("SEK", 1874));
            curList.Add(new Currency("SGD", 1794));
            curList.Add(new Currency("SIT", 1797));
            curList.Add(new Currency("SKK", 1795));
            curList.Add(new Currency("THB", 1892));
            curList.Add(new Currency("TRY", 2377));
            curList.Add(new Currency("USD", 2112));
            curList.Add(new Currency("ZAR", 1808));
            _curlist = curList;
        }

        public Currency(string shortName, ushort isoCurrenyCode)
        {
            ShortName = shortName;
            IsoCurrenyCode = isoCurrenyCode;
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, so adding or removing entries changes every
        /// later lookup.
        /// </summary>
        public static List<Currency> GetCurrencyList()
        {
            return _curlist;
        }

        /// <summary>
        /// An unknown code gives the text "---" rather than null or an exception.
        /// </summary>
        public static string GetCurrencyAsString(ushort isoCurrencyCode)
        {
            var curItem = _curlist.FirstOrDefault(cur => cur.IsoCurrenyCode == isoCurrencyCode);
            if (curItem != null && curItem.ShortName != null)
            {
                return curItem.ShortName;
            }

            return "---";
        }

        /// <summary>
        /// Matching uses string equality and is case-sensitive: "EUR" finds its entry, while "eur",
        /// null and any unknown name return 0.
        /// </summary>
        public static ushort GetCurrencyFromString(string shortName)
        {
            var curItem = _curlist.FirstOrDefault(cur => cur.ShortName == shortName);
            if (curItem != null)
            {
                return curItem.IsoCurrenyCode;
            }

            return 0;
        }

    }
}
