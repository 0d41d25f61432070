/*
 * Reads and writes payment receipt rows in the storage.tbl_paymentreceipts MySQL table, mapping
 * each row to a PaidOrders object and back. Every read method opens a fresh connection from
 * Constants.MySqlConnection, assigns it to the inherited Connection property, runs one SELECT
 * through RawQueryCommand and maps rows with GetPaidOrdersFromResult. List queries return an empty
 * list when nothing matches, and single-row queries return null. Writes build a ContentValues
 * column map with GetContentValuesFromPaidOrder and hand it to the base class's InsertAsync,
 * UpdateAsync or DeleteAsync, returning 0 if any exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    /// <summary>
    /// Adapter bound to the receipts table; the base class supplies Connection, RawQueryCommand and
    /// the Insert/Update/Delete helpers.
    /// </summary>
    public class PaidOrderDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// The connection string and table name go to the base class, but the queries below open
        /// their own connections from Constants.MySqlConnection rather than from this argument.
        /// </summary>
        public PaidOrderDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }
        /// <summary>
        /// Table name passed to the base constructor and to every insert, update and delete call;
        /// the SELECT strings spell the same name out literally.
        /// </summary>
        private const string DbTableName = "storage.tbl_paymentreceipts";

        /// <summary>
        /// Returns every receipt row whose PaymentOrdersNumber equals the argument, in the order
        /// the database yields them, since the query has no ORDER BY.
        /// </summary>
        public async Task<List<PaidOrders>> GetPaidOrdersListByPaymentOrderNumber(string paymentOrderNumber)
        {


            List<PaidOrders> paidOrdersList = new List<PaidOrders>();


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {


                // A newly created MySqlConnection starts Closed, so this check always opens it
                // here; the using block disposes it when the method leaves.
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                // The ? placeholder is filled from the array in order. Here a null argument is
                // passed through as it is, while the single-row lookups below replace null with an
                // empty string.
                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts where PaymentOrdersNumber=? ", new[] { paymentOrderNumber }))
                {


                    var reader = await command.ExecuteReaderAsync();


                    // A null reader ends the method early with an empty list, so callers get an
                    // empty list and never null.
                    if (reader != null)
                    {
                        while (await reader.ReadAsync())
                        {
                            // Each row is mapped in turn, and null results are skipped before they
                            // are added to the list.
                            PaidOrders paidOrder = GetPaidOrdersFromResult(reader);
                            if (paidOrder != null)
                            {
                                paidOrdersList.Add(paidOrder);
                            }
                        }
                    }
                    else
                    {
                        return paidOrdersList;
                    }


                }
            }


            return paidOrdersList;
        }


        /// <summary>
        /// Looks up one receipt by its BonNumber. If several rows match, only the first row the
        /// reader returns is used, because the query sets no order. Returns null when no row
        /// matches.
        /// </summary>
        public async Task<PaidOrders> GetPaidOrdersByBonNumber(string bonNumber)
        {


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                // A null bonNumber is turned into an empty string, so it only matches rows whose
                // BonNumber is empty.
                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts where BonNumber=? ", new[] { bonNumber ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();


                    // ReadAsync moves to the first row. If it returns false there are no matches,
                    // and the method returns null.
                    if (reader != null && await reader.ReadAsync())
                    {
                        return GetPaidOrdersFromResult(reader);
                    }
                    else
                    {
                        return null;
                    }
                }


            }
        }


        /// <summary>
        /// Single-row counterpart of GetPaidOrdersListByPaymentOrderNumber. It returns only the
        /// first matching row, or null when none match.
        /// </summary>
        public async Task<PaidOrders> GetPaidOrdersByPaymentOrdersNumber(string paymentOrdersNumber)
        {


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts WHERE paymentOrdersNumber=? ", new[] { paymentOrdersNumber ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null && await reader.ReadAsync())
                    {
                        return GetPaidOrdersFromResult(reader);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the row with the highest ID, or null when the table is empty.
        /// </summary>
        public async Task<PaidOrders> GetLastPaidOrders()
        {
            // The Connection
            try
            {
                // The first attempt runs inside try. If it throws, the catch below logs the
                // exception and runs the same query once more.
                using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    if (this.Connection.State == System.Data.ConnectionState.Closed)
                    {
                        this.Connection.Open();
                    }


                    using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts order by ID desc limit 1", null))
                    {
                        var reader = await command.ExecuteReaderAsync();


                        if (reader != null && await reader.ReadAsync())
                        {
                            return GetPaidOrdersFromResult(reader);
                        }
                        else
                        {
                            return null;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // The exception is written to the console. The retry below has no catch of its
                // own, so a second failure propagates to the caller.
                Console.WriteLine(ex.ToString());
                using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    if (this.Connection.State == System.Data.ConnectionState.Closed)
                    {
                        this.Connection.Open();
                    }


                    using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts order by ID desc LIMIT 1", null))
                    {
                        var reader = await command.ExecuteReaderAsync();


                        if (reader != null && await reader.ReadAsync())
                        {
                            return GetPaidOrdersFromResult(reader);
                        }
                        else
                        {
                            return null;
                        }
                    }


                }
            }
        }
        /// <summary>
        /// Returns the highest-ID row whose Storno, InputMoney and OutputMoney are all 0, or null
        /// when no row meets all three conditions.
        /// </summary>
        public async Task<PaidOrders> GetLastBonPaidOrders()
        {
            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                // All three filters must hold together. For example, a row with Storno 0 but
                // InputMoney 50 is skipped, and the next lower ID is tried.
                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts where Storno = 0  and InputMoney = 0  and OutputMoney = 0  order by ID desc limit 1", null))
                {
                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null && await reader.ReadAsync())
                    {
                        return GetPaidOrdersFromResult(reader);
                    }
                    else
                    {
                        return null;
                    }
                }


            }
        }
        /// <summary>
        /// Loads the whole table into memory, ordered by dateb ascending.
        /// </summary>
        public async Task<List<PaidOrders>> GetAllPaidOrders()
        {


            List<PaidOrders> paidOrdersList = new List<PaidOrders>();


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {


                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                // No parameters are needed, so null is passed for the argument array.
                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts order by dateb", null))
                {


                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null)
                    {
                        while (await reader.ReadAsync())
                        {
                            PaidOrders paidOrder = GetPaidOrdersFromResult(reader);
                            if (paidOrder != null)
                            {
                                paidOrdersList.Add(paidOrder);
                            }
                        }
                    }
                    else
                    {
                        return paidOrdersList;
                    }


                }
            }


            return paidOrdersList;
        }


        /// <summary>
        /// Returns one page of rows sorted by bonNumber descending. startNumber is the number of
        /// rows to skip and amount is the page size. For example, Take(20, 10) yields the 21st to
        /// 30th rows.
        /// </summary>
        public async Task<List<PaidOrders>> Take(long startNumber, int amount)
        {
            // Both numbers are formatted straight into the LIMIT clause instead of being bound as
            // ? parameters.
            string query = $"SELECT * FROM storage.tbl_paymentreceipts order by bonNumber desc LIMIT {startNumber}, {amount}";
            List<PaidOrders> paidOrdersList = new List<PaidOrders>();


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {


                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                using (MySqlCommand command = this.RawQueryCommand(query, null))
                {


                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null)
                    {
                        while (await reader.ReadAsync())
                        {
                            PaidOrders paidOrder = GetPaidOrdersFromResult(reader);
                            if (paidOrder != null)
                            {
                                paidOrdersList.Add(paidOrder);
                            }
                        }
                    }
                    else
                    {
                        return paidOrdersList;
                    }


                }
            }


            return paidOrdersList;
        }
        /// <summary>
        /// Returns rows whose bonNumber lies between startNumber and endNumber, both ends included,
        /// ordered by dateb. For example, (100, 105) can return up to six bon numbers. If
        /// startNumber is greater than endNumber, the list is empty.
        /// </summary>
        public async Task<IEnumerable<PaidOrders>> GetAllPaidOrdersByNumbersAsync(long startNumber, long endNumber)
        {
            // The bounds are written into the SQL text as numbers, and the comparison is done by
            // the database against the bonNumber column.
            string query = $"SELECT * FROM storage.tbl_paymentreceipts WHERE bonNumber >={startNumber} AND bonNumber <={endNumber} order by dateb";
            List<PaidOrders> paidOrdersList = new List<PaidOrders>();


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {


                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                using (MySqlCommand command = this.RawQueryCommand(query, null))
                {


                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null)
                    {
                        while (await reader.ReadAsync())
                        {
                            PaidOrders paidOrder = GetPaidOrdersFromResult(reader);
                            if (paidOrder != null)
                            {
                                paidOrdersList.Add(paidOrder);
                            }
                        }
                    }
                    else
                    {
                        return paidOrdersList;
                    }


                }
            }


            return paidOrdersList;
        }
        /// <summary>
        /// Returns rows whose dateb is at or after startDate, newest first. The value is compared
        /// as stored, so the caller must use the same unit as the dateb column.
        /// </summary>
        public async Task<List<PaidOrders>> GetAllPaidOrdersFomDate(long startDate)
        {


            List<PaidOrders> paidOrdersList = new List<PaidOrders>();


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {


                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                // The long is converted to its decimal string for the placeholder. long.ToString
                // never returns null, so the empty-string fallback is never used.
                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts where dateb >= ? order by dateb desc", new[] { startDate.ToString() ?? "" }))
                {


                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null)
                    {
                        while (await reader.ReadAsync())
                        {
                            PaidOrders paidOrder = GetPaidOrdersFromResult(reader);
                            if (paidOrder != null)
                            {
                                paidOrdersList.Add(paidOrder);
                            }
                        }
                    }
                    else
                    {
                        return paidOrdersList;
                    }


                }
            }


            return paidOrdersList;
        }


        /// <summary>
        /// Returns rows with dateb between startDate and endDate, both ends included, newest first.
        /// If startDate is greater than endDate, the list is empty.
        /// </summary>
        public async Task<List<PaidOrders>> GetAllPaidOrdersBetweenDates(long startDate, long endDate)
        {


            List<PaidOrders> paidOrdersList = new List<PaidOrders>();


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {


                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                // The two placeholders are filled in array order: the first with startDate and the
                // second with endDate.
                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts where dateb >= ? and dateb <= ? order by dateb desc", new[] { startDate.ToString() ?? "", endDate.ToString() ?? "" }))
                {


                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null)
                    {
                        while (await reader.ReadAsync())
                        {
                            PaidOrders paidOrder = GetPaidOrdersFromResult(reader);
                            if (paidOrder != null)
                            {
                                paidOrdersList.Add(paidOrder);
                            }
                        }
                    }
                    else
                    {
                        return paidOrdersList;
                    }


                }
            }


            return paidOrdersList;
        }
        /// <summary>
        /// Returns every row with dateb at or before endDate, oldest first, which is the reverse of
        /// the two methods above.
        /// </summary>
        public async Task<List<PaidOrders>> GetAllPaidOrdersToDates(long endDate)
        {


            List<PaidOrders> paidOrdersList = new List<PaidOrders>();


            // The Connection


            using (this.Connection = new MySqlConnection(Constants.MySqlConnection))
            {


                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }


                // The ordering is ascending here, unlike the descending date queries above.
                using (MySqlCommand command = this.RawQueryCommand("SELECT * FROM storage.tbl_paymentreceipts where dateb <= ? order by dateb asc", new[] { endDate.ToString() }))
                {


                    var reader = await command.ExecuteReaderAsync();


                    if (reader != null)
                    {
                        while (await reader.ReadAsync())
                        {
                            PaidOrders paidOrder = GetPaidOrdersFromResult(reader);
                            if (paidOrder != null)
                            {
                                paidOrdersList.Add(paidOrder);
                            }
                        }
                    }
                    else
                    {
                        return paidOrdersList;
                    }


                }
            }


            return paidOrdersList;
        }


        /// <summary>
        /// Inserts one receipt through the base InsertAsync and returns what that call returns. Any
        /// exception, including a null argument, is caught and turned into 0.
        /// </summary>
        public async Task<long> InsertPaidOrders(PaidOrders paidOrders)
        {
            try
            {
                var cols = GetContentValuesFromPaidOrder(paidOrders);


                return await InsertAsync(DbTableName, cols);
            }
            catch (Exception e)
            {
                // Callers cannot tell a caught failure from a result of 0, because both come back
                // as 0.
                return 0;
            }
        }


        /// <summary>
        /// Overwrites every column produced by GetContentValuesFromPaidOrder on all rows that share
        /// this PaymentOrdersNumber. Any exception returns 0.
        /// </summary>
        public async Task<long> UpdatePaidOrders(PaidOrders paidOrders)
        {
            try
            {
                var cols = GetContentValuesFromPaidOrder(paidOrders);


                // A null PaymentOrdersNumber becomes an empty string, so only rows with an empty
                // number are updated.
                return await UpdateAsync(DbTableName, cols, $"PaymentOrdersNumber=?", new[] { paidOrders.PaymentOrdersNumber ?? "" });
            }
            catch (Exception e)
            {
                return 0;
            }
        }


        /// <summary>
        /// Calls the base DeleteAsync on this table with no condition and no arguments. Any
        /// exception returns 0.
        /// </summary>
        public async Task<long> DeleteAllPaidOrders()
        {
            try
            {
                // Null is passed for both the condition and its parameter array.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Builds a PaidOrders from the reader's current row. The reader must already be positioned
        /// by ReadAsync. Each column is found by name through GetOrdinal, so column order does not
        /// matter, but a missing column makes GetOrdinal throw.
        /// </summary>
        private static PaidOrders GetPaidOrdersFromResult(System.Data.Common.DbDataReader reader)
        {
            // Only drinkMoney, Comment and customerText are checked for NULL, and they fall back
            // to 0 or an empty string. Every other column is read without a null check. Paid and
            // Storno are read as strings and count as true for any value other than "0". For
            // example, "1" and "2" both become true, and only "0" becomes false.
            var paidOrders = new PaidOrders
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                DeviceId = reader.GetString(reader.GetOrdinal("DeviceID")),
                PaymentOrdersNumber = reader.GetString(reader.GetOrdinal("PaymentOrdersNumber")),
                ReceiptNumber = reader.GetString(reader.GetOrdinal("BonNumber")),
                PersonnelId = reader.GetInt32(reader.GetOrdinal("PersonalID")),
                PersonnelName = reader.GetString(reader.GetOrdinal("PersonalName")),
                Date = reader.GetInt64(reader.GetOrdinal("DateB")),
                Summ = reader.GetFloat(reader.GetOrdinal("totalPrice")),
                Paid = !reader.GetString(reader.GetOrdinal("Paid")).Equals("0"),
                IsReversal = !reader.GetString(reader.GetOrdinal("Storno")).Equals("0"),
                MoneyGiven = reader.GetFloat(reader.GetOrdinal("GivenMoney")),
                ReturnMoney = reader.GetFloat(reader.GetOrdinal("BackMoney")),
                PaymentMode = reader.GetString(reader.GetOrdinal("PaymentMode")),
                OrderMode = reader.GetInt32(reader.GetOrdinal("OrderMode")),
                InputMoney = reader.GetFloat(reader.GetOrdinal("InputMoney")),
                OutputMoney = reader.GetFloat(reader.GetOrdinal("OutputMoney")),
                TippingMoney = reader.IsDBNull(reader.GetOrdinal("drinkMoney")) ? 0 : reader.GetFloat(reader.GetOrdinal("drinkMoney")),
                Comment = reader.IsDBNull(reader.GetOrdinal("Comment")) ? string.Empty : reader.GetString(reader.GetOrdinal("Comment")),
                LevelDetailText = reader.GetString(reader.GetOrdinal("TableText")),
                LevelDetailId = reader.GetInt32(reader.GetOrdinal("tableIdb")),
                ReceiptsSignature = reader.GetString(reader.GetOrdinal("receiptSignature")),
                CustomerNumber = reader.GetString(reader.GetOrdinal("customerNumber")),
                CustomerDiscount = reader.GetFloat(reader.GetOrdinal("customerDiscount")),
                CustomerText = reader.IsDBNull(reader.GetOrdinal("customerText")) ? string.Empty : reader.GetString(reader.GetOrdinal("customerText")),
                DiscountSum = reader.GetFloat(reader.GetOrdinal("totalDiscount")),
                ProductCount = reader.GetInt32(reader.GetOrdinal("totalProductsCount")),
                SecureElementClient = reader.GetString(reader.GetOrdinal("SecureElementClient")),
                SecureElementCounter = reader.GetInt32(reader.GetOrdinal("SecureElementCounter")),
                SecureElementLogTime = reader.GetInt64(reader.GetOrdinal("SecureElementLogTime")),
                SecureElementSequence = reader.GetInt32(reader.GetOrdinal("SecureElementSequence")),
                SecureElementSerial = reader.GetString(reader.GetOrdinal("SecureElementSerial"))
            };
            // customerShippingAdress is read separately so that a missing column or a NULL value
            // is swallowed. In that case ShippingAdress keeps the value PaidOrders gives it by
            // default.
            try
            {
                paidOrders.ShippingAdress = reader.GetString(reader.GetOrdinal("customerShippingAdress")) ?? string.Empty;
            }
            catch (Exception ex)
            {

            }

            return paidOrders;
        }
        /// <summary>
        /// Maps a PaidOrders to column/value pairs for insert and update. ID and PersonalID-related
        /// keys are left to the table except PersonalID itself; ID is never written, so inserts
        /// depend on the table to assign it. Summ is written to both summ and totalPrice, while the
        /// reader only reads it back from totalPrice.
        /// </summary>
        public static ContentValues GetContentValuesFromPaidOrder(PaidOrders paidOrders)
        {
            var cols = new ContentValues();
            cols.Put("PaymentOrdersNumber", paidOrders.PaymentOrdersNumber);
            cols.Put("BonNumber", paidOrders.ReceiptNumber);
            cols.Put("PersonalID", paidOrders.PersonnelId);
            cols.Put("PersonalName", paidOrders.PersonnelName);
            cols.Put("dateb", paidOrders.Date);
            cols.Put("summ", paidOrders.Summ);
            // Paid and Storno are written as booleans, but GetPaidOrdersFromResult reads them back
            // as strings compared with "0".
            cols.Put("Paid", paidOrders.Paid);
            cols.Put("Storno", paidOrders.IsReversal);
            cols.Put("GivenMoney", paidOrders.MoneyGiven);
            cols.Put("BackMoney", paidOrders.ReturnMoney);
            cols.Put("PaymentMode", paidOrders.PaymentMode);
            cols.Put("OrderMode", paidOrders.OrderMode);
            cols.Put("customerShippingAdress", paidOrders.ShippingAdress);
            cols.Put("InputMoney", paidOrders.InputMoney);
            cols.Put("OutputMoney", paidOrders.OutputMoney);
            cols.Put("Comment", paidOrders.Comment);
            cols.Put("DeviceID", paidOrders.DeviceId);
            cols.Put("tableText", paidOrders.LevelDetailText);
            cols.Put("customerNumber", paidOrders.CustomerNumber);
            cols.Put("customerText", paidOrders.CustomerText);
            cols.Put("drinkMoney", paidOrders.TippingMoney);
            cols.Put("customerDiscount", paidOrders.CustomerDiscount);
            cols.Put("tableIdb", paidOrders.LevelDetailId);
            cols.Put("totalPrice", paidOrders.Summ);
            cols.Put("totalDiscount", paidOrders.DiscountSum);
            cols.Put("totalProductsCount", paidOrders.ProductCount);
            cols.Put("receiptSignature", paidOrders.ReceiptsSignature);
            cols.Put("SecureElementClient", paidOrders.SecureElementClient);
            cols.Put("SecureElementSequence", paidOrders.SecureElementSequence);
            cols.Put("SecureElementSerial", paidOrders.SecureElementSerial);
            cols.Put("SecureElementCounter", paidOrders.SecureElementCounter);
            cols.Put("SecureElementLogTime", paidOrders.SecureElementLogTime);
            // The same map serves InsertPaidOrders and UpdatePaidOrders, so a column added here is
            // written by both.
            return cols;
        }
    }
}
