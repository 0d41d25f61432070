namespace IxnoNo
{
    /// <summary>
    /// A happy hour of a product or category on one week day (settings.tbl_happyhour)
    /// </summary>
    public class HappyHour
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public int WeekDayNumber { get; set; }
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
        public float Discount { get; set; }
    }
}
