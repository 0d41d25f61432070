/*
 * Maps between the app's product, order-item, tax, receipt and product-addition models by copying
 * fields into new objects. Products become OrderItems, or CompositeOrderItems filled with the
 * active session's user, table and customer. OrderItems and CompositeOrderItems convert both ways,
 * with some fields reset or looked up again on the way. Receipts and PaidOrders convert into each
 * other by a field-for-field copy. Product additions travel as a separator-joined string of
 * underscore-separated fields: writing is plain string building, while reading awaits a lookup of
 * each addition by its id and keeps only those found.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Converter
{
	public static class ProductOrderItemConverter
	{

	    /// <summary>
	    /// Converts each tax in order with ConvertTaxToBonTaxProduct; a null list yields an empty
	    /// list rather than null, so callers can iterate the result directly.
	    /// </summary>
	    public static List<ReceiptTaxProducts> ConvertTaxesToBonTaxProductsList(List<Tax> taxesList)
	    {
	        var returnList = new List<ReceiptTaxProducts>();
	        if (taxesList == null) return returnList;
            
	        foreach (var tax in taxesList)
	        {
	            var converted = ConvertTaxToBonTaxProduct(tax);
	            if (converted != null) returnList.Add(converted);
	        }
            
	        return returnList;
	    }

		/// <summary>
		/// Copies the five tax fields into a new ReceiptTaxProducts; the tax argument is read
		/// without a null check, so it must not be null.
		/// </summary>
		public static ReceiptTaxProducts ConvertTaxToBonTaxProduct(Tax tax)
		{
			return new ReceiptTaxProducts
			{
				Id = tax.Id,
				Name = tax.Name,
				Description = tax.Description,
				TaxValue = tax.TaxValue,
				Country = tax.Country
			};
		} 

		/// <summary>
		/// Field-for-field copy of a paid order, including its secure-element signature data, into
		/// a Receipt. ConvertBonToPaidOrders copies the same set of fields back, so a round trip
		/// keeps every copied value.
		/// </summary>
		public static Receipt ConvertPaidOrderToReceipt(PaidOrders paidOrders)
		{
			return new Receipt
			{
				ReturnMoney = paidOrders.ReturnMoney,
				ReceiptNumber = paidOrders.ReceiptNumber,
				Date = paidOrders.Date,
				MoneyGiven = paidOrders.MoneyGiven,
				Id = paidOrders.Id,
				OrderMode = paidOrders.OrderMode,
				PaymentMode = paidOrders.PaymentMode,
				Paid = paidOrders.Paid,
				PaymentOrdersNumber = paidOrders.PaymentOrdersNumber,
				PersonnelId = paidOrders.PersonnelId,
				PersonnelName = paidOrders.PersonnelName,
				ShippingAdress = paidOrders.ShippingAdress,
				Summ = paidOrders.Summ,
				IsReversal = paidOrders.IsReversal,
				DeviceId = paidOrders.DeviceId,
				Comment = paidOrders.Comment,
				LevelDetailText = paidOrders.LevelDetailText,
				CustomerNumber = paidOrders.CustomerNumber,
				CustomerDiscount = paidOrders.CustomerDiscount,
				CustomerText = paidOrders.CustomerText,
				TippingMoney = paidOrders.TippingMoney,
				LevelDetailId = paidOrders.LevelDetailId,
				DiscountSum = paidOrders.DiscountSum,
				ProductCount = paidOrders.ProductCount,
				ReceiptsSignature =  paidOrders.ReceiptsSignature,
				SecureElementClient = paidOrders.SecureElementClient,
				SecureElementCounter = paidOrders.SecureElementCounter,
				SecureElementLogTime =  paidOrders.SecureElementLogTime,
				SecureElementSequence = paidOrders.SecureElementSequence,
				SecureElementSerial =  paidOrders.SecureElementSerial,
				SecureElementEndTime =  paidOrders.SecureElementEndTime,
				SecureElementStartTime = paidOrders.SecureElementStartTime,
				SecureElementAlgorithm = paidOrders.SecureElementAlgorithm,
				SecureElementPublicKey =  paidOrders.SecureElementPublicKey
			};
		}

		/// <summary>
		/// Inverse of ConvertPaidOrderToReceipt; the receipt is read without a null check, so it
		/// must not be null.
		/// </summary>
		public static PaidOrders ConvertBonToPaidOrders(Receipt receipt)
		{
			return new PaidOrders
			{
				ReturnMoney = receipt.ReturnMoney,
				ReceiptNumber = receipt.ReceiptNumber,
				Date = receipt.Date,
				MoneyGiven = receipt.MoneyGiven,
				Id = receipt.Id,
				OrderMode = receipt.OrderMode,
				PaymentMode = receipt.PaymentMode,
				Paid = receipt.Paid,
				PaymentOrdersNumber = receipt.PaymentOrdersNumber,
				PersonnelId = receipt.PersonnelId,
				PersonnelName = receipt.PersonnelName,
				ShippingAdress = receipt.ShippingAdress,
				Summ = receipt.Summ,
				IsReversal = receipt.IsReversal,
				DeviceId = receipt.DeviceId,
				LevelDetailText = receipt.LevelDetailText,
				Comment = receipt.Comment,
				CustomerNumber = receipt.CustomerNumber,
				CustomerText = receipt.CustomerText,
				TippingMoney = receipt.TippingMoney,
				CustomerDiscount = receipt.CustomerDiscount,
				LevelDetailId = receipt.LevelDetailId,
				DiscountSum = receipt.DiscountSum,
				ProductCount = receipt.ProductCount,
				ReceiptsSignature =  receipt.ReceiptsSignature,
				SecureElementStartTime = receipt.SecureElementStartTime,
				SecureElementAlgorithm = receipt.SecureElementAlgorithm,
				SecureElementPublicKey = receipt.SecureElementPublicKey,
				SecureElementClient = receipt.SecureElementClient,
				SecureElementCounter = receipt.SecureElementCounter,
				SecureElementSequence = receipt.SecureElementSequence,
				SecureElementSerial =  receipt.SecureElementSerial,
				SecureElementEndTime =  receipt.SecureElementEndTime,
				SecureElementLogTime =  receipt.SecureElementLogTime
			};
		}

        /// <summary>
        /// Starts an order line for one unit of the product. A null product gives null, and a null
        /// Plu becomes an empty string.
        /// </summary>
        public static OrderItem ConvertProductToOrderItem(Product product)
		{
		    if (product == null) return null;

			return new OrderItem
			{
				ProductId = product.Id,
				Plu = product.Plu ?? "",
				ProductName = product.Name,
				ProductPrice = product.Price,
				ProductTax = product.Tax,
                MaxProductDiscount = product.MaxDiscount,
				ProductCount = 1
			};
		}

	    /// <summary>
	    /// Extension that builds a cart line for one unit of the product, stamped with the current
	    /// time and the session's user, table and customer. ShoppingCart, ActiveUser and
	    /// ActiveLevelDetail are read without null checks and must be set. A missing ActiveCategory
	    /// gives mode 0, and a missing customer gives discount 0 and an empty customer number.
	    /// Unlike ConvertProductToOrderItem, a null Plu is copied as null.
	    /// </summary>
	    public static CompositeOrderItem ToCompositeOrderItem(this Product toConvert, ActiveSessionModel activeSession)
		{
		    if (toConvert == null) return null;

		    return new CompositeOrderItem
		    {
		        Plu = toConvert.Plu,
		        ProductName = toConvert.Name,
		        ProductKitchenName = toConvert.KitchenName,
		        ProductTax = toConvert.Tax,
		        MaxProductDiscount = toConvert.MaxDiscount,
		        ProductCount = 1,
		        StaticTax = toConvert.StaticTax,
		        CategoryId = toConvert.CategoryId,
		        ProductId = toConvert.Id,
                CategoryMode = activeSession.ActiveCategory?.Mode ?? 0, // Diverse, Pfand, Leergut, Waage: keine Warengruppe
                Date = DateUtility.ToMillisecondEpoch(System.DateTime.Now),
                OrderIdName = OrderItemsModule.GenerateOrderItemIdName(activeSession.ShoppingCart.Count,activeSession.ActiveUser.Name,activeSession.ActiveLevelDetail.Id),
                TableId = activeSession.ActiveLevelDetail.Id,
                UserId = activeSession.ActiveUser.Id,
                UserName = activeSession.ActiveUser.Name,
                CustomerDiscount = activeSession.ActiveCustomer == null? 0f : activeSession.ActiveCustomer.CustomerDiscount,
                CustomerNumber = activeSession.ActiveCustomer == null? string.Empty: activeSession.ActiveCustomer.CustomerNumber,
                ItemIdName = OrderItemsModule.GenerateOrderItemIdName(activeSession.ShoppingCart.Count,activeSession.ActiveUser.Name,activeSession.ActiveLevelDetail.Id),
                TableName = activeSession.ActiveLevelDetail.Name,
                ProductPrice = toConvert.Price
            };
        }

	    /// <summary>
	    /// Turns a stored order item into a CompositeOrderItem for the given table, user and
	    /// customer. Any of those three may be null, which leaves their fields at default values.
	    /// The date is set to now rather than carried over, and the returned and server-read flags
	    /// are reset to false. The kitchen name is looked up again by Plu.
	    /// </summary>
	    public static CompositeOrderItem ConvertOrderItemToCompositeOrderItem(OrderItem orderItem,  LevelDetail table, User user, Customer customer)
		{
			var toReturn = new CompositeOrderItem
			{
				OrderIdName = orderItem.OrderIdName
			};

			// An Id of 0 is not copied, so the new item keeps its default Id.
			if (orderItem.Id != 0)
			{
				toReturn.Id = orderItem.Id;
			}

			if (table != null)
			{
				toReturn.TableId = table.Id;
				toReturn.TableName = table.Name;
			}

			toReturn.ProductId = orderItem.ProductId;
			toReturn.Plu = orderItem.Plu;

			if (user != null)
			{
				toReturn.UserId = user.Id;
				toReturn.UserName = user.Name;
			}

			toReturn.ProductName = orderItem.ProductName;
			toReturn.ProductCount = orderItem.ProductCount;
			toReturn.ProductPrice = orderItem.ProductPrice;
			toReturn.ProductDiscount = orderItem.ProductDiscount;
			toReturn.ProductTax = orderItem.ProductTax;
			toReturn.Date = DateUtility.ToMillisecondEpoch(System.DateTime.Now);
            toReturn.CategoryId = orderItem.CategoryId;
			// Derived rather than copied: a discount of 0 gives false, and any positive discount,
			// such as 10, gives true.
			toReturn.IsDiscounted = orderItem.ProductDiscount > 0;
			toReturn.IsHappyHour = orderItem.IsHappyHour;
            toReturn.CategoryMode = orderItem.CategoryMode;
			toReturn.IsReturned = false;

			if (customer != null)
			{
				toReturn.CustomerNumber = customer.CustomerNumber;
				toReturn.CustomerDiscount = customer.CustomerDiscount;
			}

		    // Result blocks until the asynchronous lookup finishes, so this method waits for it
		    // before going on.
		    toReturn.ProductKitchenName = ProductsModule.GetProductKitchenNameByPlu(toReturn.Plu).Result;
			toReturn.ProductAdditionsList = orderItem.ProductAdditionsList;
			toReturn.ProductSupplementName = orderItem.ProductSupplementName;
			toReturn.PlaceNumber = orderItem.PlaceNumber;
			toReturn.CourseNumber = orderItem.CourseNumber;
			toReturn.Comment = orderItem.Comment;
			toReturn.IsSaldo = orderItem.IsSaldo;
			toReturn.ServerReadSuccessful = false;
			toReturn.StaticTax = orderItem.StaticTax;
			
			return toReturn;
		}

		/// <summary>
		/// Writes each addition as Id_Price_Without_With_Name_KitchenName followed by the
		/// separator, so a non-empty result ends with a separator. For example, Id 5, Price 2,
		/// Without false, With true, Name Ham and KitchenName H give 5_2_False_True_Ham_H plus the
		/// separator. Bools are written as True or False, which the reader accepts. A null list
		/// gives an empty string.
		/// </summary>
		public static string ConvertProductAdditionsVectorToCsv(
			List<ProductAddition> productAdditionList)
		{
			var returnvalue = "";

			var csvSeparator = Constants.CsvSeparater;
            if (productAdditionList == null) return returnvalue;

            foreach (var addition in productAdditionList)
			{
			    var currentString = addition.Id + "_" + addition.Price;
			    currentString = currentString + "_" + addition.Without;
			    currentString = currentString + "_" + addition.With;
			    currentString = currentString + "_" + addition.Name;
			    currentString = currentString + "_" + addition.KitchenName;
			    currentString = currentString + csvSeparator;

			    returnvalue += currentString;
			}

			return returnvalue;
		}

		/// <summary>
		/// Extension that turns a CompositeOrderItem back into an OrderItem, keeping only the
		/// order-line fields. Table, user, customer, date and kitchen name are dropped, and
		/// MaxProductDiscount is reset to the default constant instead of copied. A null input
		/// gives null.
		/// </summary>
		public static OrderItem ConvertCompositeOrderItemToOrderItem(this CompositeOrderItem compositeOrderItem)
		{

		    if (compositeOrderItem == null) return null;

            return new OrderItem()
			{
				Id = compositeOrderItem.Id,
				OrderIdName = compositeOrderItem.OrderIdName,
				Plu = compositeOrderItem.Plu,
				ProductId = compositeOrderItem.ProductId,
				ProductName = compositeOrderItem.ProductName,
				ProductCount = compositeOrderItem.ProductCount,
				ProductPrice = compositeOrderItem.ProductPrice,
				ProductTax = compositeOrderItem.ProductTax,
                MaxProductDiscount = Constants.ProductMaximalDiscountDefaultValue,
				ProductDiscount = compositeOrderItem.ProductDiscount,
				IsHappyHour = compositeOrderItem.IsHappyHour,
				PlaceNumber = compositeOrderItem.PlaceNumber,
				CourseNumber = compositeOrderItem.CourseNumber,
				Comment = compositeOrderItem.Comment,
				IsSaldo = compositeOrderItem.IsSaldo,
				ProductSupplementName = compositeOrderItem.ProductSupplementName,
				CategoryId = compositeOrderItem.CategoryId,
				ProductAdditionsList = compositeOrderItem.ProductAdditionsList,
				IsProcessed = compositeOrderItem.IsProcessed,
				StaticTax = compositeOrderItem.StaticTax,
                CategoryMode = compositeOrderItem.CategoryMode
			};
		}

		/// <summary>
		/// Parses the string written by ConvertProductAdditionsVectorToCsv. Each piece between
		/// separator characters is split on underscores, and pieces with an empty id, price or name
		/// field are skipped. Each remaining addition is loaded by id and given the price from the
		/// string. It is kept only if the lookup finds it.
		/// </summary>
		public static async Task<ObservableCollection<ProductAddition>> ConvertCsvToProductAdditionsVector(string csv)
		{
			// Split treats each character of the separator as a delimiter on its own, so a
			// multi-character separator splits on any of its characters.
			var csvSplitter = Constants.CsvSeparater.ToCharArray();
			var additionStrings = 
				csv.Split(csvSplitter);
			var productAdditionsList = new ObservableCollection<ProductAddition>();
			foreach (var additionString in additionStrings)
			{
				if (additionString == null) continue;    
				if (additionString.Trim().Equals("")) continue;
				var additionParameters = additionString.Split('_');

				try
				{
					// Indexing a field that does not exist throws, and the catch turns that into a
					// skip, so a piece also needs at least five fields to go on.
					if(additionParameters[0] == null 
                        || additionParameters[0].Trim().Equals("")) continue;
					if(additionParameters[1] == null 
                        || additionParameters[1].Trim().Equals("")) continue;
					if(additionParameters[4] == null 
					   || additionParameters[4].Trim().Equals("")) continue;
				}
				catch
				{
					continue;
				}

			    var productAdditionId = ParserUtility.GetIntFromString(additionParameters[0]);
			    var additionSelectedPrice = ParserUtility.GetFloatFromString(additionParameters[1]);
				
				// Lookups run one after another, each awaited before the next piece is parsed.
				var productAddition = await ProductAdditionModule.GetProductAdditionById(productAdditionId);
				if (productAddition != null)
				{
					productAddition.Price = additionSelectedPrice;
					try
					{
						// Both 1 and True mark a flag as set. Flags are only ever set to true
						// here, so 0 or False leaves the value the loaded addition already had.
						if ((additionParameters[2] != null 
							 && additionParameters[2].Trim().Equals("1"))||
                            additionParameters[2].Trim().Equals("True"))
							productAddition.Without = true;

						if ((additionParameters[3] != null
							 && additionParameters[3].Trim().Equals("1"))|| 
                            additionParameters[3].Trim().Equals("True"))
							productAddition.With = true;
					}
					catch
					{
					}
					productAdditionsList.Add(productAddition);
				}
			}
			return productAdditionsList;
		}
    }
}
