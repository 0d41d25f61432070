namespace LorsaLio.WebModel
{
    public class ReceiptReportWeb
    {
        public string CompanyName { get; set; }
        public string CompanyAdress { get; set; }
        public string CompanyZip { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyPhone { get; set; }
        public string CompanyOwner { get; set; }
        public string CompanyEmail { get; set; }
        public string CompanyTurnTaxId { get; set; }
        
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public ReceiptReportRow[] Entries { get; set; }
        public UserReportRow[] UserEntries { get; set; }
        public CategoryReportRow[] CategoryEntries { get; set; }

        public string ReturnStartDate { get; set; }

        public string ReturnEndDate { get; set; }
    }

    public class ReceiptReportRow
    {
        public string ProductName { get; set; }
        public float ProductPrice { get; set; }
        public int ProductCount { get; set; }
        public float ProductSum { get; set; }
        public float TaxValue { get; set; }
        public double TaxTotal { get; set; }
    }

    public class UserReportRow
    {
        public string UserName { get; set; }
        public float UserSum { get; set; }
    }

    public class CategoryReportRow
    {
        public string CategoryName { get; set; }
        public float CategorySum { get; set; }
    }
}
