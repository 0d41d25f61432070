using System.Collections.Generic;

namespace IxnoNo
{
    /// <summary>
    /// A level (room, area of tables) of the register (settings.tbl_levels)
    /// </summary>
    public class Level
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public int ModeId { get; set; }
        public int SortId { get; set; }
        public int TaxMode { get; set; }
        public int PriceDeviation { get; set; }
        public int ImageMode { get; set; }
        public string ImageName { get; set; }
        public bool RunCustomerSelect { get; set; }
        public bool TakeoutOrder { get; set; }
        public int[] Users { get; set; }
        public List<LevelDetail> LevelDetails { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
