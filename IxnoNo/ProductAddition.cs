namespace IxnoNo
{
    /// <summary>
    /// An addition (extra ingredient) of the products of one mode (settings.tbl_additions)
    /// </summary>
    public class ProductAddition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string KitchenName { get; set; }
        public string Color { get; set; }
        public int Mode { get; set; }
        public int SortId { get; set; }
        public bool Consisted { get; set; }
        public float Price1 { get; set; }
        public float Price2 { get; set; }
        public float Price3 { get; set; }
        public float Price4 { get; set; }

        /// <summary>The price chosen for this order line</summary>
        public float Price { get; set; }
        public bool With { get; set; }
        public bool Without { get; set; }
        public bool IsSelected { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
