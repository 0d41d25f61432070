/*
 * Snapshot of a TSE's state. ReadErrorFlag and Exception report whether reading the state failed.
 * The remaining fields give capacity limits for clients and transactions, current usage, counters,
 * key and algorithm details, memory figures and dates held as longs.
 */
namespace PrisaLor.Containers
{
    public class TseStatus
    {
        public bool ReadErrorFlag { get; set; }
        public string Exception { get; set; }
        public int MaxClients { get; set; }
        public int MaxConcurrentTransactions { get; set; }
        public int UpdateVariants { get; set; }
        public long SyncExpirationDate { get; set; }
        public int CurrentClients { get; set; }
        public int CurrentTransactions { get; set; }
        public int SyncVariants { get; set; }
        public int SyncInterval { get; set; }
        public int WearIndicator { get; set; }
        public string SerialNumber { get; set; }
        public long ExpiryDate { get; set; }
        public string PublicKey { get; set; }
        /// <summary>
        /// ErsMappings and OpenTransactions have no initializer, so they are null until assigned;
        /// callers should not assume an empty array.
        /// </summary>
        public string[] ErsMappings { get; set; }
        public string SignatureAlgorithm { get; set; }
        public int TransactionCounter { get; set; }
        public int SignatureCounter { get; set; }
        public int[] OpenTransactions { get; set; }
        public long TotalMemory { get; set; }
        public long AvailableMemory { get; set; }
    }
}
