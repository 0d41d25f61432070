namespace IxnoNo
{
    /// <summary>
    /// The top/flop report: best and worst selling products of a period
    /// </summary>
    public class TopReportModel
    {
        public string CompanyName { get; set; }
        public string CompanyOwner { get; set; }
        public string CompanyAdress { get; set; }
        public string CompanyZip { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyPhone { get; set; }
        public string CompanyEmail { get; set; }
        public string CompanyTurnTaxId { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ReturnStartDate { get; set; }
        public string ReturnEndDate { get; set; }
        public int Count { get; set; }
        public TopFlopRow[] ReportBodyRows { get; set; }
    }
}
