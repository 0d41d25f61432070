namespace PrisaLor.Containers
{
    public class TseExportRequest
    {
        public string ClientId { get; set; }
        public uint TransactionNumber { get; set; } = uint.MaxValue;
        public uint StartTransactionNumber { get; set; }
        public uint EndTransactionNumber { get; set; } = uint.MaxValue;
        public long StartDate { get; set; }
        public long EndDate { get; set; } = long.MaxValue;
        public int MaximumNumberRecords { get; set; }
    }
}
