/*
 * Holds one tax container's positive and negative turnover, tax amount and tax rate as settable
 * values.
 */
namespace DalraFen
{
    public class TransactionContainer
    {

        public long Turnover { get; set; } = 0;
        public long NegativeTurnover { get; set; } = 0;
        public long ValueAddedTax { get; set; } = 0;
        public uint ValueAddedTaxRate { get; set; } = 0;
        public long ThirdPartyTurnover { get; set; } = 0;
    }
}
