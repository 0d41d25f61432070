using System;
using System.IO;
using CyriLix.Utility;
using IxnoNo;

namespace CyriLix.Model
{
    public class DataService : IDataService
    {
        /// <summary>
        /// Die Kopfleiste: [0] Abmelden, [1] Bereiche, [2] Tische, [3] Drucker, [4] Office, [5] Funktionen; die Statuszeile trägt die Uhr.
        /// </summary>
        public void GetDynamicControls(Action<DynamicControls, Exception> callback, string softwareEdition)
        {
            var controls = new DynamicControls();
            foreach (var caption in new[] { "Abmelden", "Bereiche", "Tische", "Drucker", "Office", "Funktionen" })
            {
                controls.MenuButtons.Add(new MenuButton { Caption = caption });
            }
            controls.StatusPanel.Add(new StatusText { Caption = DateTime.Now.ToLongTimeString() });
            callback(controls, null);
        }

        /// <summary>
        /// Die Oberflächen-Einstellungen des Benutzers aus %Personal%\BlitzKasseSettings\{userId}; ohne Datei die Vorgaben.
        /// </summary>
        public void GetUiSetup(Action<UserSettings, Exception> callback, int userId)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BlitzKasseSettings\\" + userId;
            try
            {
                callback(Serializer.FromXml(path) as UserSettings ?? DefaultSettings(), null);
            }
            catch (IOException exception)
            {
                callback(DefaultSettings(), exception);
            }
        }

        private static UserSettings DefaultSettings()
        {
            return new UserSettings
            {
                LoginBackground = "#FF36454F",
                LevelBackground = "#FF36454F",
                SalesPageBackground = "#FF36454F",
                ShowDefaultPasswordHint = true,
                DefaultLevelButtonHeight = 100, DefaultLevelButtonWidth = 150, DefaultLevelButtonFontSize = 16,
                LevelDetailDefaultButtonHeight = 100, LevelDetailDefaultButtonWidth = 150, LevelDetailDefaultButtonFontSize = 16,
                CombinationLevelHeight = 60, CombinationLevelWidth = 150, CombinationLevelFontSize = 16,
                CombinationDetailHeight = 80, CombinationDetailWidth = 120, CombinationDetailFontSize = 16,
                SalesPageCategorieHeight = 60, SalesPageCategorieWidth = 120, SalesPageCategorieFontSize = 16,
                SalesPageProductHight = 80, SalesPageProductWidth = 120, SalesPageProductFontSize = 16,
                SalesPageReceiptHeight = 300, SalesPageReceiptWidth = 50, SalesPageReceiptFontSize = 16,
                SalesPageQuickFunctionsHeight = 80
            };
        }
    }
}
