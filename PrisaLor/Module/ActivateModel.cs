/*
 * Carries the values posted to the RKSV activation route, which FiscalModule binds and forwards to
 * the signature service.
 */
namespace PrisaLor.Module
{
    public class ActivateModel
    {
        public string AesKey { get; set; }

        public string AesChecksum { get; set; }

        public string Pin { get; set; }

        public string ReceiptPrefix { get; set; }

        public string RegisterName { get; set; }

        public bool AllowChanges { get; set; }

        public bool TrainingMode { get; set; }
    }
}
