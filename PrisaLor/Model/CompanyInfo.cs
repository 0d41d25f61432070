/*
 * Builds a snapshot of the company's identity, receipt print flags, invoice bank details and
 * drawer start cash by copying them from SessionDispatcher.SharedSession.CurrentConfig when an
 * instance is constructed. The string fields are first set to empty values and the invoice fields
 * start from their initializers, so an instance is usable even if reading the configuration fails.
 * Later changes to the configuration do not reach an existing instance.
 */
namespace PrisaLor.Model
{
    public class CompanyInfo
    {
        #region Properties
        public string CompanyName { get; set; }

        public string CompanyAdress { get; set; }

        public string CompanyCity { get; set; }

        public string CompanyPhone { get; set; }

        public string CompanyOwner { get; set; }

        public string CompanyZip { get; set; }

        public string CompanyTaxId { get; set; }

        public string CompanyEmail { get; set; }

        /// <summary>
        /// The Print* flags decide which company fields are shown on output; if the configuration
        /// read fails they stay false.
        /// </summary>
        public bool PrintName { get; set; }

        public bool PrintAdress { get; set; }

        public bool PrintCity { get; set; }

        public bool PrintPhone { get; set; }

        public bool PrintZip { get; set; }

        public bool PrintOwner { get; set; }

        public bool PrintTaxId { get; set; }

        public bool PrintEmail { get; set; }

        /// <summary>
        /// Filled from the configuration's StartCashInDrawer; it stays 0 if the read throws before
        /// reaching it.
        /// </summary>
        public float StartCashInDrawer { get; set; }

        /// <summary>
        /// The constructor never assigns this, so it is false unless a caller sets it.
        /// </summary>
        public bool DatevActive { get; set; }

        /// <summary>
        /// Defaults to "DE" and keeps that value only if the configuration read throws before
        /// InvoiceBankCountry is copied.
        /// </summary>
        public string InvoiceBankCountry { get; set; } = "DE";

        public string InvoiceBankAccount { get; set; } = string.Empty;

        public string InvoiceBankCode { get; set; } = string.Empty;

        public string InvoiceBankName { get; set; } = string.Empty;

        public string InvoiceBankIban { get; set; } = string.Empty;

        public string InvoiceSwiftCode { get; set; } = string.Empty;

        public string FormalLogoName { get; set; } = string.Empty;

        public bool ReceiptToDatevExport { get; set; }
        #endregion

        #region Constructor
        public CompanyInfo()
        {
            // Defaults are assigned before the try block so that a failed configuration read
            // leaves empty strings rather than nulls.
            CompanyName = string.Empty;
            CompanyAdress = string.Empty;
            CompanyCity = string.Empty;
            CompanyPhone = string.Empty;
            CompanyOwner = string.Empty;
            CompanyZip = string.Empty;
            CompanyTaxId = string.Empty;
            CompanyEmail = string.Empty;
            // Any exception is swallowed, so the copy can be partial: if reading CompanyZip
            // throws, the name, address, city, phone and owner keep their configuration values
            // while every later field keeps its default.
            try
            {
                CompanyName = SessionDispatcher.SharedSession.CurrentConfig.CompanyName;
                CompanyAdress = SessionDispatcher.SharedSession.CurrentConfig.CompanyAdress;
                CompanyCity = SessionDispatcher.SharedSession.CurrentConfig.CompanyCity;
                CompanyPhone = SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone;
                CompanyOwner = SessionDispatcher.SharedSession.CurrentConfig.CompanyOwner;
                CompanyZip = SessionDispatcher.SharedSession.CurrentConfig.CompanyZip;
                CompanyTaxId = SessionDispatcher.SharedSession.CurrentConfig.CompanyTaxId;
                CompanyEmail = SessionDispatcher.SharedSession.CurrentConfig.CompanyEmail;
                PrintAdress = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyStreet;
                PrintCity = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyCity;
                PrintEmail = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyEmail;
                PrintName = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyName;
                PrintOwner = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyOwner;
                PrintPhone = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyPhone;
                // The tax-id flag comes from the configuration's PrintCompanyTurnoverTaxId, not
                // from a setting named after this property.
                PrintTaxId = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyTurnoverTaxId;
                PrintZip = SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyZip;
                ReceiptToDatevExport = SessionDispatcher.SharedSession.CurrentConfig.ReceiptToDatevExport;

                InvoiceBankAccount = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankAccount;
                InvoiceBankCountry = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCountry;
                InvoiceBankIban = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankIban;
                InvoiceBankName = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankName;
                InvoiceSwiftCode = SessionDispatcher.SharedSession.CurrentConfig.InvoiceSwiftCode;
                InvoiceBankCode = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCode;
                FormalLogoName = SessionDispatcher.SharedSession.CurrentConfig.FormalLogoName;
                StartCashInDrawer = SessionDispatcher.SharedSession.CurrentConfig.StartCashInDrawer;
            }
            catch (System.Exception)
            {
            }
        }
        #endregion
    }
}
