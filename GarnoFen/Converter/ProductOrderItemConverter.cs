/*
 * Maps between the point-of-sale model types: taxes into receipt tax entries, paid orders to
 * receipts and back, products and plain order items into composite order items and back, and
 * product additions to and from a delimited text form. Several methods are plain field copies.
 * ToCompositeOrderItem reads the active session and the clock.
 * ConvertOrderItemToCompositeOrderItem stamps the current time and blocks on an async kitchen-name
 * lookup. ConvertProductAdditionsVectorToCsv and ConvertCsvToProductAdditionsVector form a pair:
 * the first writes underscore-joined fields per addition, and the second parses them back and
 * reloads each addition by id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GarnoFen.Module;
using GarnoFen.Utility;
using IxnoNo;

namespace GarnoFen.Converter
{
  public static class ProductOrderItemConverter
  {
    /// <summary>
    /// A null input yields an empty list rather than null; otherwise each tax is mapped in list
    /// order by ConvertTaxToBonTaxProduct.
    /// </summary>
    public static List<ReceiptTaxProducts> ConvertTaxesToBonTaxProductsList(List<Tax> taxesList)
    {
      var bonTaxProducts = new List<ReceiptTaxProducts>();

      if (taxesList == null)
      {
        return bonTaxProducts;
      }

      foreach (var tax in taxesList)
      {
        var bonTaxProduct = ConvertTaxToBonTaxProduct(tax);

        if (bonTaxProduct != null)
        {
          bonTaxProducts.Add(bonTaxProduct);
        }
      }

      return bonTaxProducts;
    }

    /// <summary>
    /// Copies the five tax fields one to one; tax must be non-null because its properties are read
    /// directly.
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
    /// Copies a paid order into a receipt field for field; ConvertBonToPaidOrders is its mirror, so
    /// a field added here must also be added there for a round trip to keep it.
    /// </summary>
    public static Receipt ConvertPaidOrdersToBon(PaidOrders paidOrders)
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
        ReceiptsSignature = paidOrders.ReceiptsSignature
      };
    }

    /// <summary>
    /// Inverse of ConvertPaidOrdersToBon, copying the same 25 fields back in the other direction.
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
        ReceiptsSignature = receipt.ReceiptsSignature
      };
    }

    /// <summary>
    /// A null product gives null; otherwise a single-unit item whose Plu is never null, because a
    /// missing Plu becomes an empty string, while discount, order id name and the other item fields
    /// keep their defaults.
    /// </summary>
    public static OrderItem ConvertProductToOrderItem(Product product)
    {
      return product == null ? null : new OrderItem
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
    /// Extension that builds a one-unit cart entry from a product using the active session: table,
    /// user and optional customer come from the session, and both the order id name and the item id
    /// name are generated from the current cart size, user name and table id. activeSession and its
    /// ActiveCategory, ActiveUser, ActiveLevelDetail and ShoppingCart are read without null checks;
    /// only ActiveCustomer may be null, which gives discount 0 and an empty customer number.
    /// </summary>
    public static CompositeOrderItem ToCompositeOrderItem(this Product toConvert,
      ActiveSessionModel activeSession)
    {
      if (toConvert == null)
      {
        return null;
      }

      var compositeOrderItem = new CompositeOrderItem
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
        CategoryMode = activeSession.ActiveCategory.Mode,
        Date = DateTime.Now.ToMillisecondEpoch(),
        OrderIdName = OrderItemsModule.GenerateOrderItemIdName(activeSession.ShoppingCart.Count, activeSession.ActiveUser.Name, activeSession.ActiveLevelDetail.Id),
        TableId = activeSession.ActiveLevelDetail.Id,
        UserId = activeSession.ActiveUser.Id,
        UserName = activeSession.ActiveUser.Name,
        CustomerDiscount = activeSession.ActiveCustomer == null ? 0f : activeSession.ActiveCustomer.CustomerDiscount,
        CustomerNumber = activeSession.ActiveCustomer == null ? string.Empty : activeSession.ActiveCustomer.CustomerNumber,
        ItemIdName = OrderItemsModule.GenerateOrderItemIdName(activeSession.ShoppingCart.Count, activeSession.ActiveUser.Name, activeSession.ActiveLevelDetail.Id),
        TableName = activeSession.ActiveLevelDetail.Name,
        ProductPrice = toConvert.Price
      };
      // The level's PriceDeviation is a percentage of the list price, applied only when both the
      // price and the deviation are positive; e.g. price 10 with deviation 120 gives 10 * 120 /
      // 100 = 12, while deviation 0 leaves 10. ActiveLevel is only read when the price is
      // positive.
      if (compositeOrderItem.ProductPrice > 0f
          && activeSession.ActiveLevel.PriceDeviation > 0)
      {
        compositeOrderItem.ProductPrice =
          compositeOrderItem.ProductPrice * activeSession.ActiveLevel.PriceDeviation / 100f;
      }
      return compositeOrderItem;
    }

    public static CompositeOrderItem ConvertOrderItemToCompositeOrderItem(
      OrderItem orderItem, LevelDetail table, User user, Customer customer)
    {
      // orderItem must be non-null; table, user and customer are optional, and their fields stay
      // at defaults when they are null.
      var compositeOrderItem =
        new CompositeOrderItem { OrderIdName = orderItem.OrderIdName };

      // Zero is treated as no id, so the composite keeps its own default id in that case.
      if (orderItem.Id != 0)
      {
        compositeOrderItem.Id = orderItem.Id;
      }
      if (table != null)
      {
        compositeOrderItem.TableId = table.Id;
        compositeOrderItem.TableName = table.Name;
      }
      compositeOrderItem.ProductId = orderItem.ProductId;
      compositeOrderItem.Plu = orderItem.Plu;
      if (user != null)
      {
        compositeOrderItem.UserId = user.Id;
        compositeOrderItem.UserName = user.Name;
      }
      compositeOrderItem.ProductName = orderItem.ProductName;
      compositeOrderItem.ProductCount = orderItem.ProductCount;
      compositeOrderItem.ProductPrice = orderItem.ProductPrice;
      compositeOrderItem.ProductDiscount = orderItem.ProductDiscount;
      compositeOrderItem.ProductTax = orderItem.ProductTax;
      // The date is the moment of conversion, not any date carried by the order item.
      compositeOrderItem.Date = DateTime.Now.ToMillisecondEpoch();
      compositeOrderItem.CategoryId = orderItem.CategoryId;
      // Derived rather than copied: any positive discount, e.g. 0.5, marks the item as discounted.
      compositeOrderItem.IsDiscounted = orderItem.ProductDiscount > 0f;
      compositeOrderItem.IsHappyHour = orderItem.IsHappyHour;
      compositeOrderItem.CategoryMode = orderItem.CategoryMode;
      // IsReturned here and ServerReadSuccessful below are set false whatever state the source
      // item was in.
      compositeOrderItem.IsReturned = false;
      if (customer != null)
      {
        compositeOrderItem.CustomerNumber = customer.CustomerNumber;
        compositeOrderItem.CustomerDiscount = customer.CustomerDiscount;
      }
      // The kitchen name is looked up by Plu, and .Result blocks the calling thread until that
      // async lookup finishes.
      compositeOrderItem.ProductKitchenName =
        ProductsModule.GetProductKitchenNameByPlu(compositeOrderItem.Plu).Result;
      compositeOrderItem.ProductAdditionsList = orderItem.ProductAdditionsList;
      compositeOrderItem.ProductSupplementName = orderItem.ProductSupplementName;
      compositeOrderItem.PlaceNumber = orderItem.PlaceNumber;
      compositeOrderItem.CourseNumber = orderItem.CourseNumber;
      compositeOrderItem.Comment = orderItem.Comment;
      compositeOrderItem.IsSaldo = orderItem.IsSaldo;
      compositeOrderItem.ServerReadSuccessful = false;
      compositeOrderItem.StaticTax = orderItem.StaticTax;
      return compositeOrderItem;
    }

    /// <summary>
    /// Serialises each addition as Id_Price_Without_With_Name_KitchenName followed by the CSV
    /// separator, so a non-empty result ends with a separator; null input gives an empty string.
    /// Booleans are written by ToString, e.g. id 7, price 2.5, Without true, With false, name
    /// Cheese and kitchen name Ch become "7_2.5_True_False_Cheese_Ch" plus the separator, which
    /// ConvertCsvToProductAdditionsVector reads back.
    /// </summary>
    public static string ConvertProductAdditionsVectorToCsv(
      List<ProductAddition> productAdditionList)
    {
      var csv = "";
      var separater = Constants.CsvSeparater;

      if (productAdditionList == null)
      {
        return csv;
      }
      foreach (var pa in productAdditionList)
      {
        var additionParameters = pa.Id + "_" + pa.Price;
        additionParameters = additionParameters + "_" + pa.Without;
        additionParameters = additionParameters + "_" + pa.With;
        additionParameters = additionParameters + "_" + pa.Name;
        additionParameters = additionParameters + "_" + pa.KitchenName;
        additionParameters = additionParameters + separater;
        csv += additionParameters;
      }

      return csv;
    }

    /// <summary>
    /// A null input gives null. MaxProductDiscount is reset to the configured default instead of
    /// being copied, and the table, user, customer, kitchen name and date fields of the composite
    /// are not copied.
    /// </summary>
    public static OrderItem ConvertCompositeOrderItemToOrderItem(
      CompositeOrderItem compositeOrderItem)
    {
      return compositeOrderItem == null
        ? null
        : new OrderItem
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
    /// Reverses ConvertProductAdditionsVectorToCsv: it splits on every character of the separator,
    /// then splits each non-blank entry on '_'. The id, price and name positions must be present.
    /// The addition is reloaded by id, and only its price and flags are taken from the text. csv
    /// must be non-null because Split is called on it directly, and entries whose id is not found
    /// are dropped.
    /// </summary>
    public static async Task<ObservableCollection<ProductAddition>> ConvertCsvToProductAdditionsVector(string csv)
    {
      var separater = Constants.CsvSeparater;
      var csvProductAdditionsArray = csv.Split(separater.ToCharArray());
      var productAdditionsList = new ObservableCollection<ProductAddition>();

      foreach (var entry in csvProductAdditionsArray)
      {
        if (entry == null || entry.Trim().Equals(""))
        {
          continue;
        }
        // An entry with fewer than five parts throws IndexOutOfRangeException in the checks below,
        // and the catch turns that into a skip.
        var additionParameters = entry.Split('_');
        try
        {
          if (additionParameters[0] == null
              || additionParameters[0].Trim().Equals(""))
          {
            continue;
          }
          if (additionParameters[1] == null
              || additionParameters[1].Trim().Equals(""))
          {
            continue;
          }

          // Index 4 is the name; it is only checked for presence, and the name kept is the one
          // loaded from storage.
          if (additionParameters[4] == null
              || additionParameters[4].Trim().Equals(""))
          {
            continue;
          }
        }
        catch (Exception)
        {
          continue;
        }

        var additionId = ParserUtility.GetIntFromString(additionParameters[0]);
        var additionSelectedPrice =
          ParserUtility.GetFloatFromString(additionParameters[1]);
        var productAddition = await ProductAdditionModule.GetProductAdditionById(additionId);
        if (productAddition != null)
        {
          // The price written in the text replaces the stored price of the loaded addition.
          productAddition.Price = additionSelectedPrice;
          try
          {
            // Flags accept "1" or "True", which matches the bool.ToString output of the writer;
            // any other text leaves the loaded value as it was, because these lines only ever set
            // true.
            if ((additionParameters[2] != null
                 && additionParameters[2].Trim().Equals("1"))
                || additionParameters[2].Trim().Equals("True"))
            {
              productAddition.Without = true;
            }
            if ((additionParameters[3] != null
                 && additionParameters[3].Trim().Equals("1"))
                || additionParameters[3].Trim().Equals("True"))
              productAddition.With = true;
          }
          catch (Exception)
          {
          }
          productAdditionsList.Add(productAddition);
        }
      }
      return productAdditionsList;
    }
  }
}
