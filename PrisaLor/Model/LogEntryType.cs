namespace PrisaLor.Model
{
    /// <summary>
    /// Kommentare der Einträge in log.events (als Name geschrieben)
    /// </summary>
    public enum LogEntryType
    {
        SALES_ORDER
    }
}
