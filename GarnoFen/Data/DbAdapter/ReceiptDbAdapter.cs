/*
 * Saves a paid order and its sold products into two MySQL tables, in two variants: one writes the
 * products row by row, the other in one batch call. Both write the order row first and keep the
 * value InsertAsync returns. They then write the products. On a MySqlException they delete the
 * order row whose id equals that value and return false; any other exception also returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxnoNo;

namespace GarnoFen.Data.DbAdapter {
  public class ReceiptDbAdapter : BaseDbAdapter {
    private const string PaidOrdersTableName = @"storage.tbl_paymentreceipts";
    private const string SoldProductsTableName = @"storage.tbl_paymentproducts";

    /// <summary>
    /// The base class gets the products table name; the order table name is passed to each call.
    /// </summary>
    public ReceiptDbAdapter(string connectionString) : base(connectionString, SoldProductsTableName) { }

    public async Task<bool> InsertBon(PaidOrders paidOrders, List<SoldProduct> soldProductsList) {
      if (paidOrders == null) {
        return false;
      }

      // Declared before the try so the MySqlException handler can use it.
      long paidOrderId = 0;
      try {
        var contentValues = PaidOrderDbAdapter.GetContentValuesFromPaidOrder(paidOrders);
        paidOrderId = await InsertAsync(PaidOrdersTableName, contentValues);

        // This check runs after the order row is written, and no delete follows it.
        if (soldProductsList == null) {
          return false;
        }

        foreach (var position in soldProductsList) {
          // Null entries are skipped without failing the call.
          if (position == null) {
            continue;
          }
          var positionContentValues = SoldProductsDbAdapter.GetContentValuesFromSoldProduct(position);
          await InsertAsync(SoldProductsTableName, positionContentValues);
        }
      }
      catch (MySql.Data.MySqlClient.MySqlException) {
        await DeleteAsync(PaidOrdersTableName, "id = ?", paidOrderId.ToString());
        return false;
      }
      catch (Exception exception) {
        return false;
      }

      return true;
    }

    public async Task<bool> InsertReceipt(PaidOrders order, List<SoldProduct> positions) {
      if (order == null) {
        return false;
      }

      long paidOrderId = 0;
      try {
        var contentValues = PaidOrderDbAdapter.GetContentValuesFromPaidOrder(order);
        paidOrderId = await InsertAsync(PaidOrdersTableName, contentValues);

        if (positions == null) {
          return false;
        }

        var contentValuesList = positions.Select(position => SoldProductsDbAdapter.GetContentValuesFromSoldProduct(position)).ToList();
        // All product rows go in one call.
        await InsertManyNoOverrideAsync(SoldProductsTableName, contentValuesList);
      }
      catch (MySql.Data.MySqlClient.MySqlException) {
        await DeleteAsync(PaidOrdersTableName, "id = ?", paidOrderId.ToString());
        return false;
      }
      catch (Exception exception) {
        return false;
      }

      return true;
    }
  }
}
