namespace IxnoNo
{
    /// <summary>
    /// A product category (settings.tbl_categories)
    /// </summary>
    public class Category
    {
        /// <summary>Mode of the food categories (and of their kitchen area)</summary>
        public const int CategoryFoodsMode = 1;
        /// <summary>Mode of the drinks categories (and of their bar area)</summary>
        public const int CategoryDrinksMode = 2;

        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public int Mode { get; set; }
        public int SortId { get; set; }
        public bool NoOrderPrint { get; set; }
        /// <summary>Drucker der Kategorie, wie ihn die Office-Seite sendet (settings.tbl_printersincategories)</summary>
        public int PrinterId { get; set; }

        public string ToCsv()
        {
            var s = Constants.CsvSeparater;
            return Id + s + Name + s + Color + s + Mode + s + SortId + s + NoOrderPrint + s;
        }
    }
}
