namespace IxnoNo.Wrappers.Invoice
{
	/// <summary>
	/// Firmendaten für Beleg- und Rechnungskopf, wie der Client sie an POST /CompanyInfo schickt und zurückbekommt
	/// (der Server füllt seine PrisaLor.Model.CompanyInfo aus der Konfiguration; der Client liest keine Felder davon)
	/// </summary>
	public class CompanyInfo
	{
	}
}
