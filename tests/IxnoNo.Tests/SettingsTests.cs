using System;
using System.IO;
using Xunit;

namespace IxnoNo.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsValuesAreReadAsTheyAreWritten()
        {
            Assert.True(new SettingsParameter("INSTANT_SALE", true.ToString()).GetSettingsBooleanValue());
            Assert.True(new SettingsParameter("USE_RKSV", "1").GetSettingsBooleanValue());
            Assert.False(new SettingsParameter("USE_RKSV", "0").GetSettingsBooleanValue());
            Assert.False(new SettingsParameter("USE_RKSV", null).GetSettingsBooleanValue());
            Assert.Equal(19.5f, new SettingsParameter("PRODUCT_TAX_DEFAULT_VALUE", "19,5").GetSettingsFloatValue());
            Assert.Equal(19.5f, new SettingsParameter("PRODUCT_TAX_DEFAULT_VALUE", "19.5").GetSettingsFloatValue());
            Assert.Equal(new byte[] { 27, 112, 0 },
                new SettingsParameter("CUSTOMER_DISPLAY_PREFIX", "27, 112,,0,x").GetSettingsByteArrayValues(","));
        }

        [Fact]
        public void ConnectionStringComesFromTheSettingsFileBesideTheProgram()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.SettingsFileName);
            try
            {
                File.WriteAllText(path, "{ \"MySqlConnection\": \"Server=127.0.0.1;Port=3307;Uid=kasse\" }");
                Constants.MySqlConnection = null;
                Assert.Equal("Server=127.0.0.1;Port=3307;Uid=kasse", Constants.MySqlConnection);

                File.Delete(path);
                Constants.MySqlConnection = null;
                Assert.Null(Constants.MySqlConnection);
            }
            finally
            {
                File.Delete(path);
                Constants.MySqlConnection = null;
            }
        }

        [Fact]
        public void PressBarcodeCarriesItsPriceInCentInTheFormatsPriceField()
        {
            var format = new BarcodeFormat
            {
                BarcodeFormatFieldsList =
                {
                    new BarcodeFormatField { BarcodeFormatFieldStart = 9, BarcodeFormatFieldStop = 12, BarcodeFormatFieldTyp = 1 }
                }
            };

            Assert.Equal(2.5f, format.GetBarcodeFormatPrice("4191234002503"));
            Assert.Equal(0f, format.GetBarcodeFormatPrice("41912"));
        }
    }
}
