// Regeln unter den Aufgaben: BCD, TLV des TRANSACTION-Befehls, Hash-Eingabe, kaufmännisches Runden, Base32, Fehlerwege.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DalraFen;
using Xunit;

namespace DalraFen.Tests
{
    /// <summary>Macht die geschützten Bausteine der Kette für die Tests erreichbar.</summary>
    internal class Probe : InsikaKasse
    {
        public byte[] Bcd(long value, bool signed) => GetBCDSequence(value, signed);
        public byte[] Request => Convert.FromBase64String(TransactionBase64Request);
    }

    public class InsikaRuleTests
    {
        [Fact]
        public void Bcd_PacksDigitsWithSignNibble()
        {
            var probe = new Probe();
            Assert.Equal(new byte[] { 0x01, 0x23, 0x4C }, probe.Bcd(1234, true));
            Assert.Equal(new byte[] { 0x12, 0x3C }, probe.Bcd(123, true));
            Assert.Equal(new byte[] { 0x5D }, probe.Bcd(-5, true));
            Assert.Equal(new byte[] { 0x0C }, probe.Bcd(0, true));
            Assert.Equal(new byte[] { 0x20, 0x26, 0x12, 0x10 }, probe.Bcd(20261210, false));
            Assert.Equal(new byte[] { 0x01, 0x23 }, probe.Bcd(123, false));
            Assert.Throws<Exception>(() => probe.Bcd(123456789012, true));
        }

        [Fact]
        public void TransactionBuffer_BuildsTlvWithVatContainers()
        {
            var probe = new Probe { TimVersion = "T.1.1.0", CurrencyCode = 978, InsikaOperator = "Kasse 1" };
            probe.HashItems = new[]
            {
                new InsikaHashItem { CommercialDesignation = "wein", Prices = new long[] { 1190, 0, 0, 0, 0, 0 } },
                new InsikaHashItem { CommercialDesignation = "pfand", Prices = new long[] { -200, 0, 0, 0, 0, 0 } },
            };

            Assert.True(probe.SetTransactionBuffer(), probe.ExceptionMessage);

            byte[] request = probe.Request;
            var tags = new List<byte>();
            for (int i = 0; i < request.Length; i += 2 + request[i + 1])
                tags.Add(request[i]);
            Assert.Equal(new byte[] { 0xCD, 0xCE, 0xC6, 0xC7, 0xC8, 0xE1 }, tags);
            Assert.Equal(new byte[] { 0xC6, 6 }.Concat(Encoding.ASCII.GetBytes("kasse1")), request.Skip(10).Take(8));
            Assert.Equal(new byte[] { 0xC8, 0x02, 0x03, 0xD2 }, request.Skip(40).Take(4));
            // 990 Umsatz, 200 negativ, 158 MwSt (990 * 19 / 119 = 158,07), Satz 1900
            Assert.Equal(new byte[] { 0xE1, 16, 0xD8, 2, 0x99, 0x0C, 0xD9, 2, 0x20, 0x0C, 0xDA, 2, 0x15, 0x8C, 0xDB, 2, 0x19, 0x00 },
                request.Skip(44));
        }

        [Fact]
        public void TransactionBuffer_VatAddon_SendsNetPlusVatPerRate()
        {
            var probe = new Probe { TimVersion = "T.1.1.0", CurrencyCode = 978, InsikaOperator = "Kasse 1", ValueAddedTaxNotIncluded = true };
            probe.HashItems = new[]
            {
                new InsikaHashItem { CommercialDesignation = "wein", Prices = new long[] { 1000, 0, 500, 0, 0, 0 } },
            };

            Assert.True(probe.SetTransactionBuffer(), probe.ExceptionMessage);

            // 10,00 netto zu 19 % -> 11,90 Umsatz (Satz 1900); 5,00 zu 0 % bleibt 5,00
            Assert.Equal(new byte[] { 0xE1, 9, 0xD8, 3, 0x01, 0x19, 0x0C, 0xDB, 2, 0x19, 0x00, 0xE3, 4, 0xD8, 2, 0x50, 0x0C },
                probe.Request.Skip(46));
        }

        [Fact]
        public void HashInput_EncodesItemsAndSkipsZeroPriced()
        {
            var probe = new Probe { TimVersion = "T.1.1.0" };
            probe.HashItems = new[]
            {
                new InsikaHashItem { QuantityOrNumber = 0.25f, QuantityUnit = "kg", CommercialDesignation = "Käse Gouda", Prices = new long[] { 0, 499, 0, 0, 0, 0 } },
                new InsikaHashItem { CommercialDesignation = "Rabatt", DiscountOrSurcharge = true, Prices = new long[] { 0, -50, 0, 0, 0, 0 } },
                new InsikaHashItem { CommercialDesignation = "Info", Prices = new long[6] },
            };
            var expected = new List<byte> { 0xA0, 4 };
            expected.AddRange(Encoding.ASCII.GetBytes("0.25"));
            expected.AddRange(new byte[] { 0xA1, 2, (byte)'k', (byte)'g', 0xA2, 9 });
            expected.AddRange(Encoding.ASCII.GetBytes("k#segouda"));
            expected.AddRange(new byte[] { 0xB2, 2, 0x49, 0x9C, 0xA0, 1, (byte)'1', 0xA2, 6 });
            expected.AddRange(Encoding.ASCII.GetBytes("rabatt"));
            expected.AddRange(new byte[] { 0xAA, 0, 0xB2, 2, 0x05, 0x0D });

            byte[] hash = probe.GetHashItemsCode();

            Assert.Equal(Convert.ToBase64String(expected.ToArray()), probe.GetItemListEncoded());
            Assert.Equal(SHA1.Create().ComputeHash(expected.ToArray()), hash);
        }

        [Fact]
        public void CommercialRounding_RoundsHalfAwayFromZero()
        {
            Assert.Equal(3, CLICommonTools.CommercialRounding(2.5));
            Assert.Equal(-3, CLICommonTools.CommercialRounding(-2.5));
            Assert.Equal(2, CLICommonTools.CommercialRounding(2.49));
            Assert.Equal(190, CLICommonTools.CommercialRounding(1190 * 1900 / 11900.0));
        }

        [Fact]
        public void Base32_EncodesRfc4648WithoutPadding()
        {
            var base32 = new Base32Url();
            Assert.Equal("MZXW6YTBOI", base32.ToBase32String(Encoding.ASCII.GetBytes("foobar")));
            Assert.Equal("MY", base32.ToBase32String(Encoding.ASCII.GetBytes("f")));
            Assert.Equal("", base32.ToBase32String(new byte[0]));
        }

        [Fact]
        public void Initialise_RefusesExpiredTim()
        {
            using (new Tim(card => { card.Version = "T.1.1.0"; card.LastMonth = "202001"; }))
            {
                var kasse = new InsikaKasse();
                Assert.True(kasse.SCardConnect(), kasse.ExceptionMessage);
                Assert.False(kasse.SmartCardInitialization());
                Assert.Equal("Das TIM ist abgelaufen und nicht mehr gültig", kasse.ExceptionMessage);
            }
        }

        [Fact]
        public void Connect_NeedsExactlyOneReader()
        {
            var kasse = new InsikaKasse();
            Environment.SetEnvironmentVariable("PCSC_READERS", null);
            Assert.False(kasse.SCardConnect());
            Assert.Equal("No card readers Found", kasse.ExceptionMessage);
            Environment.SetEnvironmentVariable("PCSC_READERS", "A=127.0.0.1:1;B=127.0.0.1:2");
            Assert.False(kasse.SCardConnect());
            Assert.StartsWith("Devices with multible card readers", kasse.ExceptionMessage);
            Environment.SetEnvironmentVariable("PCSC_READERS", null);
        }
    }
}
