/*
 * Reads and writes supplement rows in settings.tbl_supplements, turning them into
 * ProductSupplement objects through GetProductSupplementFromResult and back into column values
 * through GetContentValuesFromProductSupplement. Each query opens its own MySqlConnection from
 * Constants.MySqlConnection, keeps it in the inherited Connection member while RawQueryCommand
 * builds the command, and disposes it when the using block ends. Single lookups return null when
 * no row is read, and list methods return an empty list. Insert, update and delete wrap the base
 * helpers and turn any exception into 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;


namespace LorsaLio.Data.DbAdapter
{
    /// <summary>
    /// Unlike the product adapter, row mapping here has no try/catch, so a conversion failure
    /// propagates out of whichever query method is reading.
    /// </summary>
    public class ProductSupplementDbAdapter : BaseDbAdapter
    {
        // Konstanten
        const string DbTableName = "settings.tbl_supplements";

        public ProductSupplementDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Zuletzt erstellte Produktzusatz aus der Datenbank holen
        /// </summary>
        /// <returns>Zuletzt erstellte Produktzusatz</returns>
        public async Task<ProductSupplement> GetLastCreated()
        {
            // The supplement with the highest ID counts as the newest; LIMIT 0, 1 keeps at most
            // one row, and an empty table gives null.
            const string strSql = "SELECT * FROM settings.tbl_supplements ORDER BY ID DESC LIMIT 0, 1";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                using (var myCommand = RawQueryCommand(strSql, null))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }

                    return GetProductSupplementFromResult(dataReader);
                }
            }

        }

        /// <summary>
        /// Returns the supplement whose ID equals productSupplementId, or null when no row is read.
        /// </summary>
        public async Task<ProductSupplement> GetProductSupplementById(int productSupplementId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                string[] selectionArgs = { productSupplementId.ToString() };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_supplements where ID=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                    {
                        return null;
                    }
                    return GetProductSupplementFromResult(dataReader);
                }
            }
        }

        /// <summary>
        /// Holt alle Produktzusätze in der Datenbank, die von Id angegeben werden
        /// </summary>
        /// <param name="productSupplementModeId">Modus-ID eingabe</param>
        /// <returns>Liste aller Produktzusatzsobjekte</returns>
        public async Task<List<ProductSupplement>> GetAllProductSupplementsByModeId(int productSupplementModeId)
        {
            var productSupplementList = new List<ProductSupplement>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();
                string[] selectionArgs = { productSupplementModeId.ToString() };
                // Only rows with Consisted=1 and a Mode equal to the argument are returned. No
                // ORDER BY is given, so the list follows whatever order the database returns.
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_supplements where Consisted=1  and  Mode=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return productSupplementList;
                    }
                    while (await dataReader.ReadAsync())
                    {
                        var product = GetProductSupplementFromResult(dataReader);
                        if (product != null)
                        {
                            productSupplementList.Add(product);
                        }
                    }
                }
            }
            return productSupplementList;
        }

        /// <summary>
        /// Hole ProduktZusatz aus der Datenbank
        /// </summary>
        /// <param name="productSupplementName">ProduktZusatzname eingabe</param>
        /// <returns>Neue ProduktZusatzobjekt mit bereits gfüllten Werten</returns>
        public async Task<ProductSupplement> GetProductSupplementByName(string productSupplementName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                // A null name is searched as an empty string. When several supplements share a
                // name, only the first row read is returned.
                string[] selectionArgs = { productSupplementName ?? "" };
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_supplements where SupplementName=?", selectionArgs))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null || !await dataReader.ReadAsync())
                        return null;

                    return GetProductSupplementFromResult(dataReader);
                }
            }
        }


        /// <summary>
        /// Alle Produktzusätze holen
        /// </summary>
        /// <returns>Liste aller Produktzusätze, die in der Datenbank eingetragen sind</returns>
        public async Task<List<ProductSupplement>> GetAllProductSupplements()
        {
            var productSupplementList = new List<ProductSupplement>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                    Connection.Open();

                // Sorted by SortID only, so rows with the same SortID have no fixed order relative
                // to each other.
                using (var myCommand = RawQueryCommand("SELECT * FROM settings.tbl_supplements order by SortID asc", null))
                {
                    var dataReader = await myCommand.ExecuteReaderAsync();
                    if (dataReader == null)
                    {
                        return productSupplementList;
                    }

                    while (await dataReader.ReadAsync())
                    {
                        var productSupplement = GetProductSupplementFromResult(dataReader);
                        if (productSupplement != null)
                        {
                            productSupplementList.Add(productSupplement);
                        }
                    }
                }
            }
            return productSupplementList;
        }


        /// <summary>
        /// Neues ProduktZusatzobjekt erstellen und in die Datenbank eintragen
        /// </summary>
        /// <param name="productSupplement">Neues Produktzusatzobjekt</param>
        /// <returns>Die Anzahl der veränderten Datensätze</returns>
        public async Task<long> InsertAsyncProductSupplement(ProductSupplement productSupplement)
        {
            try
            {
                // den Content Werte holen
                var contentValues = GetContentValuesFromProductSupplement(productSupplement);
                // Neither ID nor ProductID is written, so both come from the database on insert.
                // The result of InsertAsync is returned as is, or 0 when anything throws.
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Bearbeitetes Produktzusatz in die Datenbank eintragen/ändern 
        /// </summary>
        /// <param name="productSupplement">Neues/Bearbeitetes ProdukzusatzObjekt</param>
        /// <returns>Die Anzahl der veränderten Datensätze</returns>
        public async Task<long> UpdateAsyncProductSupplement(ProductSupplement productSupplement)
        {
            try
            {
                var contentValues = GetContentValuesFromProductSupplement(productSupplement);
                // Updates the row whose ID equals productSupplement.Id. ProductID is not among the
                // written columns, so this path never changes it.
                return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] { productSupplement.Id.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAsyncProductSupplement(ProductSupplement productSupplement)
        {
            try
            {
                // Only productSupplement.Id is used; a null argument throws inside the try and
                // gives 0.
                return await DeleteAsync(DbTableName, "ID=?", new[] { productSupplement.Id.ToString() });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAsyncAllProductSupplements()
        {
            try
            {
                // Passes neither a where clause nor arguments to DeleteAsync, unlike the single
                // delete above; any exception becomes 0.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        #region Hilfs Methoden
        /// <summary>
        /// Holt ProduktZusatzObjekt aus DatabaseValues-objekt
        /// </summary>
        /// <param name="currentDatabaseValue">Gefülltes Values Objekt</param>
        /// <returns>ProduktZusatz Objekt mit gefüllten Daten</returns>
        private ProductSupplement GetProductSupplementFromResult(IDataRecord currentDatabaseValue)
        {
            // Reads through the base Get*ValueByName helpers instead of typed getters. ProductID
            // is read here but never written by GetContentValuesFromProductSupplement, so its
            // value only changes outside this adapter.
            return new ProductSupplement
            {
                Id = GetIntValueByName(currentDatabaseValue, "ID"),
                //Name
                Name = GetStringValueByName(currentDatabaseValue, "SupplementName"),
                //Color
                Color = GetStringValueByName(currentDatabaseValue, "SupplementColor"),
                // SortId
                SortId = GetIntValueByName(currentDatabaseValue, "SortID"),
                //ProductSupplementConsited
                Consisted = GetBooleanValueByName(currentDatabaseValue, "Consisted"),
                //ProductMode
                ModeId = GetIntValueByName(currentDatabaseValue, "Mode"),
                //Category Id
                CategoryId = GetIntValueByName(currentDatabaseValue, "CategorieID"),
                //ProductId
                ProductId = GetIntValueByName(currentDatabaseValue, "ProductID")
            };
        }

        #endregion

        #region Datenbank Hilfs Methoden

        /// <summary>
        ///  Holt ProduktZusatz Content Werte
        /// </summary>
        /// <returns>Gefüllltes ProduktZusatz Values Objekt</returns>
        private static ContentValues GetContentValuesFromProductSupplement(ProductSupplement productSupplement)
        {
            // Keys must match the column names read in GetProductSupplementFromResult; ID and
            // ProductID are left out, so inserts and updates never set them.
            var contentValues = new ContentValues();
            //Name
            contentValues.Put("SupplementName", productSupplement.Name);
            //Color
            contentValues.Put("SupplementColor", productSupplement.Color);
            //SortId
            contentValues.Put("SortID", productSupplement.SortId);
            //ProductSupplementConsited
            contentValues.Put("Consisted", productSupplement.Consisted);
            //CatId
            contentValues.Put("CategorieID", productSupplement.CategoryId);
            //ProductMode
            contentValues.Put("Mode", productSupplement.ModeId);
            return contentValues;
        }

        #endregion
    }
}
