/*
 * Aggregates a report over sold products. Calculate walks SoldProducts, finds each item's paid
 * order in Receipts by receipt number, and adds the item to the input, output, gross, net, tax,
 * cash, card and reversal totals and to the matching entry of BonTaxProductsList. It then derives
 * CashInCashBox from StartCashInCashBox. Receipts, SoldProducts, BonTaxProductsList and
 * StartCashInCashBox are read when Calculate runs, so they are set first. ToCsv and
 * GetCsvFieldsName emit the totals and their header in the same column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace IxnoNo
{
	public class ZPartPayment
	{
		/// <summary>
		/// GetPaidOrdersByBonNumber scans this list once for every sold product.
		/// </summary>
		public List<PaidOrders> Receipts { get; set; }


		public float TotalPrice { get; set; }
		public float TotalPriceWithoutTax { get; set; }
		public float TotalTax { get; set; }
		public float TotalPriceCashPayment { get; set; }
		public float TotalTaxCashPayment { get; set; }
		public float TotalPriceEcPayment { get; set; }
		public float TotalTaxEcPayment { get; set; }
		public float TotalPriceStorno { get; set; }
		public float TotalTaxPriceStorno { get; set; }
		/// <summary>
		/// If this list is null, Calculate only sets CashInCashBox.
		/// </summary>
		public List<SoldProduct> SoldProducts { get; set; } = new List<SoldProduct>();

		public int TotalStornoProductsCount { get; set; }
		public int TotalInvoicesCount { get; set; }
		public int TotalSoldProductsCount { get; set; }

		public float TotalInputMoney { get; set; }
		public int TotalInputMoneyCount { get; set; }
		public float TotalOutputMoney { get; set; }
		public int TotalOutputMoneyCount { get; set; }
		public float StartCashInCashBox { get; set; }
		/// <summary>
		/// Starts as an empty string because ToCsv calls Replace on it directly.
		/// </summary>
		public string TotalCategoriesStatictic { get; set; } = string.Empty;
		public double CashInCashBox { get; set; }
		public long StartDate { get; set; }
		public long EndDate { get; set; }
		public User User { get; set; }

		public int Id { get; set; }
		public int ReportNumber { get; set; }
		public string UserName { get; set; } = string.Empty;
		/// <summary>
		/// Backing list for BonTaxProductsList, created on the first get.
		/// </summary>
		private List<ReceiptTaxProducts> _taxProducts;
		public int UserId { get; set; }

		public List<ReceiptTaxProducts> BonTaxProductsList
		{
			get => _taxProducts ?? (_taxProducts = new List<ReceiptTaxProducts>());
			// Assigning merges instead of replacing: the non-null entries of the given list are
			// appended through the getter, so entries already present stay.
			set
			{
				for (var i = 0; i < value.Count; i++)
				{
					var r = value[i];
					if (r == null)
						continue;
					BonTaxProductsList.Add(r);
				}

			}
		}

		/// <summary>
		/// Nothing is reset first, so each call adds onto the totals the properties already hold.
		/// </summary>
		public void Calculate()
		{

			int count = 0;
			if (SoldProducts != null)
			{
				count = SoldProducts.Count;
			}
			// The count is taken once before the loop, so a null list gives zero iterations.
			for (int i = 0; i < count; i++)
			{
				// An exception for one product is swallowed and the loop goes on with the next
				// one.
				try
				{
					var r = SoldProducts?[i];
					if (r == null)
						continue;

					// An item whose receipt number has no paid order in Receipts counts toward no
					// total.
					var order = GetPaidOrdersByBonNumber(r.ReceiptNumber);

					if (order == null)
						continue;
					// Input is checked before output, so an order with both set counts as input
					// only; the unit Price is added, not Price times Count, and no sales totals
					// change.
					if (order.InputMoney != 0f)
					{
						TotalInputMoney += r.Price;
						TotalInputMoneyCount++;
						continue;
					}
					else if (order.OutputMoney != 0f)
					{
						TotalOutputMoney += r.Price;
						TotalOutputMoneyCount++;
						continue;
					}

					// Gross line total; for example, price 6.00 and count 2 give 12.00.
					float priceTotal = r.Price * r.Count;
					TotalSoldProductsCount += r.Count;

					// Matched by exact equality of the tax rate, so the first entry with that rate
					// is used, or null if none matches.
					var taxrelation = BonTaxProductsList.FirstOrDefault(p => p.TaxValue == r.Tax);

					//r.tax calculate

					float taxAmount = (priceTotal) / (100f + r.Tax) * r.Tax;
					// The tax is extracted from a gross price that already contains it: 12.00 at
					// rate 20 gives tax 12 / 120 * 20 = 2.00, and the net here is 12.00 - 2.00 =
					// 10.00.
					float priceWithoutTax = priceTotal - taxAmount;
					float priceWithTax = priceTotal;

					// The rounded values feed the tax entry, TotalPriceWithoutTax and TotalTax,
					// while TotalPrice and the cash and card price totals take the unrounded
					// priceTotal.
					taxAmount = RoundFloat(taxAmount, 3);
					priceWithoutTax = RoundFloat(priceWithoutTax, 3);
					priceWithTax = RoundFloat(priceWithTax, 3);

					// If no tax entry matched, taxrelation is null and the exception is caught
					// here, so the item still reaches the overall totals below.
					try
					{
						taxrelation.TotalBrutto = taxrelation.TotalBrutto + priceWithTax;
						taxrelation.TotalAbsoluteTax = taxrelation.TotalAbsoluteTax + taxAmount;
						taxrelation.TotalNetto = taxrelation.TotalNetto + priceWithoutTax;
					}
					catch (Exception)
					{

					}

					TotalPrice += priceTotal;
					TotalPriceWithoutTax += priceWithoutTax;
					TotalTax += taxAmount;

					// A payment mode that matches neither constant still counts in TotalPrice,
					// TotalPriceWithoutTax and TotalTax, but not in the cash or card totals.
					if (Equals(order.PaymentMode, PaidOrders.PaymentModeCasch))
					{
						TotalPriceCashPayment += priceTotal;
						TotalTaxCashPayment += taxAmount;
					}

					if (Equals(order.PaymentMode, PaidOrders.PaymentModeEcCard))
					{
						TotalPriceEcPayment += priceTotal;
						TotalTaxEcPayment += taxAmount;
					}

					// Reversal items are already in every total above and are counted again only
					// in the storno totals and count.
					if (!r.Reversal)
						continue;

					TotalPriceStorno += priceTotal;
					TotalTaxPriceStorno += taxAmount;
					TotalStornoProductsCount += r.Count;
				}
				catch (Exception)
				{
				}
			}

			// Input and output count by their magnitude whatever their sign: start 100, cash 50,
			// input -20 and output 30 give 100 + 50 + 20 - 30 = 140. Card payments leave the
			// drawer cash unchanged.
			CashInCashBox = StartCashInCashBox + TotalPriceCashPayment + Math.Abs(TotalInputMoney) - Math.Abs(TotalOutputMoney);
		}

		/// <summary>
		/// Linear scan that returns the first receipt whose ReceiptNumber equals bonNumber and
		/// skips null entries; it returns null when Receipts is null or nothing matches.
		/// </summary>
		public PaidOrders GetPaidOrdersByBonNumber(string bonNumber)
		{
			var r = Receipts;

			if (r == null)
				return null;
			int count = r.Count;
			for (var i = 0; i < count; i++)
			{
				var item = r[i];
				if (item == null)
					continue;
				if (item.ReceiptNumber.Equals(bonNumber))
					return item;
			}

			return null;
		}

		/// <summary>
		/// User is appended through its own ToString, and a null User adds empty text.
		/// </summary>
		public override string ToString()
		{
			return "ZPartPayment [" + "user=" + User + ", userID=" + UserId
				   + ", userName=" + UserName + ", Id=" + Id + ", reportNumber=" + ReportNumber + ", startDate=" + StartDate
				   + ", endDate=" + EndDate + ", totalPrice=" + TotalPrice + ", totalPriceWithoutTax=" + TotalPriceWithoutTax
				   + ", totalTax=" + TotalTax + ", totalPriceCashPayment=" + TotalPriceCashPayment
				   + ", totalTaxCashPayment=" + TotalTaxCashPayment + ", totalPriceECPayment=" + TotalPriceEcPayment
				   + ", totalTaxECPayment=" + TotalTaxEcPayment + ", totalPriceStorno=" + TotalPriceStorno
				   + ", totalTaxPriceStorno=" + TotalTaxPriceStorno + ", totalStornoProductsCount=" + TotalStornoProductsCount
				   + ", totalInvoicesCount=" + TotalInvoicesCount + ", totalSoldProductsCount=" + TotalSoldProductsCount
				   + ", totalInputMoney=" + TotalInputMoney + ", totalInputMoneyCount=" + TotalInputMoneyCount
				   + ", totalOutputMoney=" + TotalOutputMoney + ", totalOutputMoneyCount=" + TotalOutputMoneyCount
				   + ", startCashInCashBox=" + StartCashInCashBox + ", totalCategoriesStatictic=" + TotalCategoriesStatictic
				   + ", cashInCashBox=" + CashInCashBox + "]";
		}

		/// <summary>
		/// Builds one data line with no line end, putting the separator after every value, the last
		/// included; numbers become text in the current culture's format.
		/// </summary>
		public string ToCsv()
		{
			var separator = Constants.CsvSeparater;
			// Holds 25 values, from Id through CashInCashBox; the category text follows as the
			// last one, in the same order as GetCsvFieldsName.
			var json = Id + separator + ReportNumber + separator + StartDate + separator + EndDate + separator + UserId +
					   separator
					   + UserName + separator + TotalPrice + separator + TotalPriceWithoutTax + separator + TotalTax + separator
					   + TotalPriceCashPayment + separator + TotalTaxCashPayment + separator + TotalPriceEcPayment + separator
					   + TotalTaxEcPayment + separator + TotalPriceStorno + separator + TotalTaxPriceStorno + separator
					   + TotalStornoProductsCount + separator + TotalInvoicesCount + separator + TotalSoldProductsCount
					   + separator + TotalInputMoney + separator + TotalInputMoneyCount + separator + TotalOutputMoney + separator
					   + TotalOutputMoneyCount + separator + StartCashInCashBox + separator + CashInCashBox + separator;

			var categories = TotalCategoriesStatictic;
			// Commas become dots and each pair of spaces is removed, so "Food 1,5  Drinks" becomes
			// "Food 1.5Drinks".
			categories = categories.Replace(",", ".");
			categories = categories.Replace("  ", "");
			json += categories + separator;

			return json;
		}


		/// <summary>
		/// Header with the same 25 columns in ToCsv's order, ending with a separator and
		/// Constants.LineEnd; UserId and UserName are headed PersonalID and PersonalName.
		/// </summary>
		public string GetCsvFieldsName()
		{
			var separator = Constants.CsvSeparater;
			var end = Constants.LineEnd;

			return "ID" + separator + "ReportNumber" + separator + "StartDate" + separator + "EndDate" + separator +
					   "PersonalID" + separator + "PersonalName" + separator + "TotalPrice" + separator +
					   "TotalPriceWithoutTax" + separator + "TotalTax" + separator + "TotalPriceCashPayment" + separator +
					   "TotalTaxCashPayment" + separator + "TotalPriceECPayment" + separator + "TotalTaxECPayment" + separator +
					   "TotalPriceStorno" + separator + "TotalTaxPriceStorno" + separator + "TotalStornoProductsCount" +
					   separator + "TotalInvoicesCount" + separator + "TotalSoldProductsCount" + separator +
					   "TotalInputMoney" + separator + "TotalInputMoneyCount" + separator + "TotalOutputMoney" + separator +
					   "TotalOutputMoneyCount" + separator + "StartCashInCashBox" + separator + "CashInCashBox" + separator +
					   "TotalCategoriesStatictic" + separator + end;
		}

		/// <summary>
		/// Formats with "####0.00" and parses the text back in the same culture, so 12.3456 becomes
		/// "12.35" and then 12.35.
		/// </summary>
		private static float RoundFloat(float value, int scale)
		{
			return float.Parse(value.ToString("####0.00"));
		}

		private static double RoundDouble(double value, int scale)
		{
			return double.Parse(value.ToString("####0.00"));
		}
	}
}
