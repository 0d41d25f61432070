namespace LorsaLio.WebModel
{
    public class DrawerPullWeb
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

        public DrawerTaxReportRow[] Entries { get; set; }
        public UserReportRow[] UserEntries { get; set; }
        public CategoryReportRow[] CategoryEntries { get; set; }

        public int ReturnIndex { get; set; }

        public DrawerPullDisplay[] Pulls { get; set; }

        public int StartReceiptNumber { get; set; }
        public int EndReceiptNumber { get; set; }
        public int ReceiptNumber { get; set; }

        public double SumTaxed { get; set; }
        public double SumWithoutTax { get; set; }
        public double TaxSum { get; set; }
        public double CashSum { get; set; }
        public double ElectronicCashSum { get; set; }
        public float EcTax { get; set; }
        public double CanceledSum { get; set; }
        public double InputSum { get; set; }
        public double OutputSum { get; set; }
        public int ReceiptsCount { get; set; }
        public int ProductsCount { get; set; }
        public int InputCount { get; set; }
        public int OutputCount { get; set; }
        public int ReportNumber { get; set; }
        public double CashInDrawer { get; set; }
    }

    public class DrawerTaxReportRow
    {
        public float TaxValue { get; set; }
        public double TaxTotal { get; set; }
        public double WithTaxSum { get; set; }
        public double WithoutTax { get; set; }
    }

    public class DrawerPullDisplay
    {
        public int StartReceiptNumber { get; set; }
        public int EndReceiptNumber { get; set; }
        public int DrawerPullNumber { get; set; }
        public string PullDate { get; set; }
    }
}
