using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;


namespace LorsaLio.Data.DbAdapter
{
    public class ReceiptDbAdapter : BaseDbAdapter
    {

        // Konstanten
        const string PaidOrdersTableName = "storage.tbl_paymentreceipts";
        const string SoldProductsTableName = "storage.tbl_paymentproducts";


        public ReceiptDbAdapter(string connectionString) : base(connectionString, SoldProductsTableName)
        {
        }
        /// <summary>
        /// Bon und Positionen einzeln in die Datenbank eintragen
        /// </summary>
        /// <param name="paidOrders">Daten Objekt was in den Datenbank eingetragen werden soll</param>
        /// <param name="soldProductsList">Die sollen in den Datenbank angelegt werden</param>
        public async Task<bool> InsertBon(PaidOrders paidOrders, List<SoldProduct> soldProductsList)
        {
            if (null == paidOrders || null == soldProductsList)
            {
                return false;
            }
            long paidOrderId = 0;
            try
            {
                //eintragung von gezahlten Bons
                var orderContentValue = PaidOrderDbAdapter.GetContentValuesFromPaidOrder(paidOrders);

                paidOrderId = await InsertAsync(PaidOrdersTableName, orderContentValue);

                if (null == soldProductsList)
                {
                    return false;
                }

                //Eintragung von gezahlten Positionen 
                foreach (var currentSoldProduct in soldProductsList)
                {
                    if (null != currentSoldProduct)
                    {
                        var soldProductContentValue = SoldProductsDbAdapter.GetContentValuesFromSoldProduct(currentSoldProduct);
                        await InsertAsync(SoldProductsTableName, soldProductContentValue);
                    }
                }
            }
            catch (MySqlException)
            {
                //Position abgelehnt: den Bon wieder entfernen, damit er nicht ohne Positionen stehen bleibt
                await DeleteAsync(PaidOrdersTableName, "id = ?", paidOrderId.ToString());
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Bestellung Daten in die Datenbank einfuegen
        /// </summary>
        /// <param name="order">bestellung Objekt</param>
        /// <param name="positions">Objekt enthaelt die angekliceste Variablen</param>
        /// <returns>True, wenn in die Datenbank alles korrekt eingetragen wird, sonst False</returns>
        public async Task<bool> InsertReceipt(PaidOrders order, List<SoldProduct> positions)
        {
            //Test, ob die Daten null sind
            if (null == order || null == positions)
            {
                return false;
            }
            long paidOrderId = 0;
            try
            {
                //eintragung von gezahlten Bons
                var orderContentValue = PaidOrderDbAdapter.GetContentValuesFromPaidOrder(order);

                paidOrderId = await InsertAsync(PaidOrdersTableName, orderContentValue);

                if (null == positions)
                {
                    return false;
                }
                var contentValues = positions.Select(position => SoldProductsDbAdapter.GetContentValuesFromSoldProduct(position)).ToList();

                await InsertManyNoOverrideAsync(SoldProductsTableName, contentValues);

            }
            catch (MySqlException)
            {
                //Positionen abgelehnt: den Bon wieder entfernen (ein Bon ohne Positionen, etwa ein RKSV-Nullbeleg, bleibt)
                await DeleteAsync(PaidOrdersTableName, "id = ?", paidOrderId.ToString());
                return false;
            }
            catch (Exception)
            {
                return false;
            }


            return true;

        }



    }
}
