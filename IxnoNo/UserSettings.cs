namespace IxnoNo
{
    /// <summary>
    /// The layout settings of the WPF client (stored as xml beside the client)
    /// </summary>
    public class UserSettings
    {
        public string LoginBackground { get; set; }
        public bool IsLoginBackgroundImage { get; set; }
        public bool ShowDefaultPasswordHint { get; set; }
        public string LevelBackground { get; set; }
        public bool IsLevelBackgroundImage { get; set; }
        public string SalesPageBackground { get; set; }
        public float DefaultLevelButtonHeight { get; set; }
        public float DefaultLevelButtonWidth { get; set; }
        public int DefaultLevelButtonFontSize { get; set; }
        public float LevelDetailDefaultButtonHeight { get; set; }
        public float LevelDetailDefaultButtonWidth { get; set; }
        public int LevelDetailDefaultButtonFontSize { get; set; }
        public int CombinationLevelHeight { get; set; }
        public int CombinationLevelWidth { get; set; }
        public float CombinationLevelFontSize { get; set; }
        public int CombinationDetailHeight { get; set; }
        public int CombinationDetailWidth { get; set; }
        public float CombinationDetailFontSize { get; set; }
        public float SalesPageCategorieHeight { get; set; }
        public float SalesPageCategorieWidth { get; set; }
        public float SalesPageCategorieFontSize { get; set; }
        public float SalesPageProductHight { get; set; }
        public float SalesPageProductWidth { get; set; }
        public float SalesPageProductFontSize { get; set; }
        public float SalesPageReceiptHeight { get; set; }
        public float SalesPageReceiptWidth { get; set; }
        public float SalesPageReceiptFontSize { get; set; }
        public float SalesPageQuickFunctionsHeight { get; set; }

        /// <summary>
        /// Writes the settings as xml to the given file
        /// </summary>
        public void ToXml(string path)
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(UserSettings));
            using (var writer = new System.IO.StreamWriter(path))
            {
                serializer.Serialize(writer, this);
            }
        }
    }
}
