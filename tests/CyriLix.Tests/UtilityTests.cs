using System;
using System.IO;
using CyriLix.Utility;
using IxnoNo;
using Xunit;

namespace CyriLix.Tests
{
    public class StringUtilityTests
    {
        [Fact]
        public void UmlautsAndSharpSAreSpelledOut()
        {
            Assert.Equal("Groesse Aepfel Oel Uebel aeoeue", StringUtility.ReplaceUmlauts("Größe Äpfel Öl Übel äöü"));
        }

        [Fact]
        public void AStringIsFoundIgnoringSurroundingBlanksAndMinusOneOtherwise()
        {
            var array = new[] { "a", " b ", "c" };
            Assert.Equal(1, StringUtility.GetIndexOfString(array, "b "));
            Assert.Equal(-1, StringUtility.GetIndexOfString(array, "d"));
            Assert.Equal(-1, StringUtility.GetIndexOfString(array, null));
        }

        [Fact]
        public void BytesAreJoinedWithTheSeparatorAfterEachUnlessThereIsOnlyOne()
        {
            Assert.Equal("27,112,0,", StringUtility.GetCsvFromByteArray(new byte[] { 27, 112, 0 }, ","));
            Assert.Equal("27", StringUtility.GetCsvFromByteArray(new byte[] { 27 }, ","));
            Assert.Equal("", StringUtility.GetCsvFromByteArray(null, ","));
        }

        [Fact]
        public void OnlyTheFirstOccurrenceIsReplaced()
        {
            Assert.Equal("12*0*", StringUtility.ReplaceFirst("0*12*0*", "0*", ""));
            Assert.Equal("123", StringUtility.ReplaceFirst("123", "0*", ""));
        }
    }

    public class SerializerTests
    {
        [Fact]
        public void AnyTypeIsReadBackAndABrokenListReadsAsNull()
        {
            var path = Path.GetTempFileName();
            try
            {
                Serializer.ToXml(new Discount { DiscountName = "Stammgast", DiscountValue = 10, IsPercentualDiscount = true }, path);
                var discount = (Discount)Serializer.GenericFromXml(path, typeof(Discount));
                Assert.Equal("Stammgast", discount.DiscountName);
                Assert.Equal(10, discount.DiscountValue);
                Assert.True(discount.IsPercentualDiscount);

                File.WriteAllText(path, "<Rabatte xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">"
                    + "<anyType xsi:type=\"xsd:string\">Stammgast</anyType></Rabatte>");
                var list = (System.Collections.Generic.List<object>)Serializer.GenericListFromXml(path, typeof(System.Collections.Generic.List<object>), "Rabatte");
                Assert.Equal("Stammgast", Assert.Single(list));

                File.WriteAllText(path, "kein xml");
                Assert.Null(Serializer.GenericListFromXml(path, typeof(System.Collections.Generic.List<object>), "Rabatte"));
                Assert.ThrowsAny<InvalidOperationException>(() => Serializer.GenericFromXml(path, typeof(Discount)));

                Serializer.ToXml(new Discount(), Path.Combine(path + ".fehlt", "x.xml"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
