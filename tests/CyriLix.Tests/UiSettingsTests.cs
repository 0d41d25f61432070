using System;
using System.Collections.Generic;
using System.IO;
using CyriLix.Model;
using CyriLix.Utility;
using IxnoNo;
using Xunit;

namespace CyriLix.Tests
{
    public class UiSettingsTests
    {
        private const int UserId = 987654;

        private static readonly string SettingsFile =
            Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + UserId;

        private static UserSettings Load()
        {
            UserSettings loaded = null;
            new DataService().GetUiSetup((settings, error) => loaded = settings, UserId);
            return loaded;
        }

        [Fact]
        public void TheSizesAUserSavedAreLoadedForHimAndDefaultsOtherwise()
        {
            try
            {
                File.Delete(SettingsFile);
                Assert.Equal("#FF36454F", Load().LoginBackground);

                var saved = Load();
                saved.SalesPageProductWidth = 222;
                saved.LevelBackground = "#FF112233";
                Serializer.ToXml(saved, SettingsFile);

                var loaded = Load();
                Assert.Equal(222, loaded.SalesPageProductWidth);
                Assert.Equal("#FF112233", loaded.LevelBackground);

                File.WriteAllText(SettingsFile, "kein xml");
                Assert.Equal("#FF36454F", Load().LevelBackground);
            }
            finally
            {
                File.Delete(SettingsFile);
            }
        }
    }

    public class SalesRulesTests
    {
        [Fact]
        public void AnOrderWithAnItemAlreadySentToTheKitchenCountsAsBalanced()
        {
            var open = new CompositeOrderItem { Id = 1 };
            var balanced = new CompositeOrderItem { Id = 2, IsSaldo = true };

            Assert.False(SalesUtilities.ContainsBalancedOrderItems(new List<CompositeOrderItem> { open }));
            Assert.True(SalesUtilities.ContainsBalancedOrderItems(new List<CompositeOrderItem> { open, balanced }));
        }
    }
}
