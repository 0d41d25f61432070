/*
 * Translates program-side order keys into the tp-prefixed field names held in a fixed static
 * table, except "idB", which maps to itself.
 */
using System.Collections.Generic;

namespace LorsaLio.Data
{
    class Dictionaries
    {
        /// <summary>
        /// Any exception from the lookup yields the empty string, including KeyNotFoundException
        /// for an unknown key and ArgumentNullException for a null key.
        /// </summary>
        public static string SaldoValue(string SaldoKey)
        {
            try
            {
                return SaldoMobileGastro[SaldoKey];
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Public, static and mutable, so entries added or replaced at runtime change what
        /// SaldoValue returns for every caller.
        /// </summary>
        public static Dictionary<string, string> SaldoMobileGastro = new Dictionary<string, string>()
        {
            {"itemIdName", "tpOrderItemIdName"},
            {"tableId", "tpTableID"},
            {"productId", "tpProdID"},
            {"productPLU", "tpPLU"},
            {"userId", "tpKellnerID"},
            {"userName", "tpKellnerName"},
            {"productName", "tpProdName"},
            {"productPrice", "tpProdPrice"},
            {"productDiscount", "tpProdDiscount"},
            {"productTax", "tpProdTax"},
            {"productCount", "tpProdVol"},
            {"date", "tpDate"},
            {"bonNumber", "tpBonID"},
            {"productCategorieId", "tpCatID"},
            {"discount", "tpRabatt"},
            {"happyHour", "tpHappyHour"},
            {"mode", "tpMode"},
            {"keyId", "tpKeyID"},
            {"storno", "tpStorno"},
            {"saldo", "tpSaldo"},
            {"orderMode", "tpBestellMode"},
            {"orderPrint", "tpBestellPrint"},
            {"customerNumber", "tpKundenNr"},
            {"orderTalonPrint", "tpBestellTalonPrint"},
            {"customerDiscount", "tpKundenRabatt"},
            {"productAdditions", "tpZutaten"},
            {"productSupplementName", "tpBeilage"},
            {"place", "tpSitzplatz"},
            {"status", "tpStatus"},
            {"lastUpdate", "tpLastUpdate"},
            {"serverReadSuccesfull", "tpServerReadSuccesfull"},
            {"tableName", "tpTableName"},
            {"comment", "tpComment"},
            {"gang", "tpGang"},
            {"idB", "idB"}
        };
    }
}
