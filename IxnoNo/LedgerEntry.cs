namespace IxnoNo
{
    /// <summary>
    /// An entry of the cash ledger (storage.ledger)
    /// </summary>
    public class LedgerEntry
    {
        public int Id { get; set; }
        public int UserId { get; set; }
    }
}
