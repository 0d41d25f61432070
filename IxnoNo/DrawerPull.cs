namespace IxnoNo
{
    /// <summary>
    /// A drawer pull (Z report) with the receipt numbers it covers (storage.tbl_zpayment)
    /// </summary>
    public class DrawerPull : ZPartPayment
    {
        public int StartBonNumber { get; set; }
        public int EndBonNumber { get; set; }
    }
}
