namespace IxnoNo
{
    /// <summary>
    /// One product line of the top/flop report
    /// </summary>
    public class TopFlopRow
    {
        public string ProductName { get; set; }
        public int ProductCount { get; set; }
        public float ProductPrice { get; set; }
        public float ProductSum { get; set; }
    }
}
