using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IxnoNo;
using System.Data.Common;
using GarnoFen.Module;

namespace GarnoFen.Data.DbAdapter
{
    public class PaidOrderDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "storage.tbl_paymentreceipts";

        public PaidOrderDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Gets from database the payment order lines list by id
        /// </summary>
        /// <returns>
        /// Returns list of all immutableReceipts list.
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<List<PaidOrders>> GetPaidOrdersListByPaymentOrderNumber(string paymentOrderNumber)
        {
            List<PaidOrders> paidOrdersList = new List<PaidOrders>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {

                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();


                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where PaymentOrdersNumber=? ", new string[] { paymentOrderNumber }))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return paidOrdersList;

                    while (await reader.ReadAsync())
                    {
                        PaidOrders paidOrders = GetPaidOrdersFromResult(reader);
                        if (paidOrders != null)
                            paidOrdersList.Add(paidOrders);
                    }
                }
            }
            return paidOrdersList;
        }

        /// <summary>
        /// Gets from database the payment order line by order id
        /// </summary>
        /// <param name="bonNumber">id of payment order line</param>
        /// <returns>
        /// Returns immutableReceipts orders object from database
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<PaidOrders> GetPaidOrdersByBonNumber(string bonNumber)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where BonNumber=? ", new string[] { bonNumber ?? "" }))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetPaidOrdersFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Gets from database the payment order line by order id
        /// </summary>
        /// <param name="paymentOrdersNumber">id of payment order line</param>
        /// <returns>
        /// Returns immutableReceipts orders object from database
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<PaidOrders> GetPaidOrdersByPaymentOrdersNumber(string paymentOrdersNumber)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} WHERE paymentOrdersNumber=? ", new string[] { paymentOrdersNumber ?? "" }))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetPaidOrdersFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Gets from database the last payment order line by order id
        /// </summary>
        /// <returns>
        /// Returns immutableReceipts orders object from database
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<PaidOrders> GetLastPaidOrders()
        {
            try
            {
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {

                    // ermitteln der Verbindung zur Datenbank
                    if (Connection.State == System.Data.ConnectionState.Closed)
                        Connection.Open();


                    using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} order by ID desc limit 1", null))
                    {
                        DbDataReader reader = await command.ExecuteReaderAsync();

                        if (reader == null || !await reader.ReadAsync())
                            return null;

                        return GetPaidOrdersFromResult(reader);
                    }

                }
            }
            catch (Exception)
            {
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {

                    // ermitteln der Verbindung zur Datenbank
                    if (Connection.State == System.Data.ConnectionState.Closed)
                        Connection.Open();


                    using (var command = RawQueryCommand($"SELECT TOP 1 * FROM {DbTableName} order by ID desc", null))
                    {
                        DbDataReader reader = await command.ExecuteReaderAsync();

                        if (reader == null || !await reader.ReadAsync())
                            return null;

                        return GetPaidOrdersFromResult(reader);
                    }

                }
            }

        }

        /// <summary>
        /// Gets from database the last payment order that is a bon(!Storno, InputMoney,OutputMoney)
        /// </summary>
        /// <returns>
        /// Returns immutableReceipts orders object from database
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<PaidOrders> GetLastBonPaidOrders()
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // ermitteln der Verbindung zur Datenbank
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();


                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where Storno = 0  and InputMoney = 0  and OutputMoney = 0  order by ID desc limit 1", null))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetPaidOrdersFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Gets from database full list of immutableReceipts orders
        /// </summary>
        /// <returns>
        /// Returns immutableReceipts orders object from database
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<List<PaidOrders>> GetAllPaidOrders()
        {

            List<PaidOrders> paidOrdersList = new List<PaidOrders>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {

                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} order by dateb", null))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return paidOrdersList;

                    while (await reader.ReadAsync())
                    {
                        PaidOrders paidOrders = GetPaidOrdersFromResult(reader);
                        if (paidOrders != null)
                            paidOrdersList.Add(paidOrders);
                    }
                }
            }

            return paidOrdersList;
        }

        /// <summary>
        /// Gets from database full list of immutableReceipts orders in the given range
        /// </summary>
        /// <returns>
        /// Returns immutableReceipts orders object from database in the given range
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<IEnumerable<PaidOrders>> GetAllPaidOrdersByNumbersAsync(long startNumber, long endNumber)
        {
            string query = "SELECT * FROM " + DbTableName + " WHERE bonNumber >=" + startNumber + " AND bonNumber <=" + endNumber + " order by dateb";
            List<PaidOrders> paidOrdersList = new List<PaidOrders>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {

                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, null))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return paidOrdersList;

                    while (await reader.ReadAsync())
                    {
                        PaidOrders paidOrders = GetPaidOrdersFromResult(reader);
                        if (paidOrders != null)
                            paidOrdersList.Add(paidOrders);
                    }
                }
            }

            return paidOrdersList;
        }

        /// <summary>
        /// Gets from database full list of immutableReceipts orders from startDate on
        /// </summary>
        /// <param name="startDate">Date should be now or in past </param>
        /// <returns>
        /// Returns immutableReceipts orders object from database from startDate on
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<List<PaidOrders>> GetAllPaidOrdersFomDate(long startDate)
        {

            List<PaidOrders> paidOrdersList = new List<PaidOrders>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {

                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where dateb >= ? order by dateb desc", new string[] { startDate + "" }))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return paidOrdersList;

                    while (await reader.ReadAsync())
                    {
                        PaidOrders paidOrders = GetPaidOrdersFromResult(reader);
                        if (paidOrders != null)
                            paidOrdersList.Add(paidOrders);
                    }
                }
            }

            return paidOrdersList;
        }

        /// <summary>
        /// Gets from database full list of immutableReceipts orders between startDate and endDate
        /// </summary>
        /// <param name="startDate">Date should be now or in past </param>
        /// <param name="endDate">Date should be now or in past or somewhere between startDate and now</param>
        /// <returns>
        /// Returns immutableReceipts orders object from database between startDate and endDate
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<List<PaidOrders>> GetAllPaidOrdersBetweenDates(long startDate, long endDate)
        {

            List<PaidOrders> paidOrdersList = new List<PaidOrders>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {

                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where dateb >= ? and dateb <= ? order by dateb desc", new string[] { startDate + "", endDate + "" }))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return paidOrdersList;

                    while (await reader.ReadAsync())
                    {
                        PaidOrders item = GetPaidOrdersFromResult(reader);
                        if (item != null)
                            paidOrdersList.Add(item);
                    }
                }
            }

            return paidOrdersList;
        }

        /// <summary>
        /// Gets from database full list of immutableReceipts orders to endDate
        /// </summary>
        /// <param name="endDate">Date should be now or in past or somewhere between Unix start and now</param>
        /// <returns>
        /// Returns immutableReceipts orders object from database to endDate
        /// </returns>
        /// <exception cref="Exception">
        /// Can throws any database error.
        /// </exception>
        public async Task<List<PaidOrders>> GetAllPaidOrdersToDates(long endDate)
        {

            List<PaidOrders> paidOrdersList = new List<PaidOrders>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {

                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where dateb <= ? order by dateb asc", new string[] { endDate.ToString() }))
                {
                    DbDataReader reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return paidOrdersList;

                    while (await reader.ReadAsync())
                    {
                        PaidOrders paidOrders = GetPaidOrdersFromResult(reader);
                        if (paidOrders != null)
                            paidOrdersList.Add(paidOrders);
                    }
                }
            }

            return paidOrdersList;
        }

        /// <summary>
        /// Adds to database paidOrders order
        /// </summary>
        /// <param name="paidOrders">paidOrders order to add</param>
        /// <returns>
        /// Returns the insert result, or 0 on any error.
        /// </returns>
        public async Task<long> InsertPaidOrders(PaidOrders paidOrders)
        {
            try
            {
                ContentValues initialValues = GetContentValuesFromPaidOrder(paidOrders);
                return await InsertAsync(DbTableName, initialValues);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Updates to database paidOrders order
        /// </summary>
        /// <param name="paidOrders">paidOrders order to update</param>
        /// <returns>
        /// Returns the update result, or 0 on any error.
        /// </returns>
        public async Task<long> UpdatePaidOrders(PaidOrders paidOrders)
        {
            try
            {
                ContentValues args = GetContentValuesFromPaidOrder(paidOrders);
                return await UpdateAsync(DbTableName, args, "PaymentOrdersNumber=?", new string[] { paidOrders.PaymentOrdersNumber ?? "" });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes from database all paidOrders orders
        /// </summary>
        /// <returns>
        /// Returns the delete result, or 0 on any error.
        /// </returns>
        public async Task<long> DeleteAllPaidOrders()
        {
            try
            {
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static PaidOrders GetPaidOrdersFromResult(DbDataReader reader)
        {
            PaidOrders paidOrders = new PaidOrders()
            {
                Id = (int)reader.GetInt32(reader.GetOrdinal("ID")),
                CustomerDiscount = reader.GetFloat(reader.GetOrdinal("customerDiscount")),
                CustomerNumber = reader.GetString(reader.GetOrdinal("customerNumber")),
                CustomerText = reader.GetString(reader.GetOrdinal("customerText")),
                DiscountSum = reader.GetFloat(reader.GetOrdinal("totalDiscount")),
                ProductCount = reader.GetInt32(reader.GetOrdinal("totalProductsCount")),
                ReceiptsSignature = reader.GetString(reader.GetOrdinal("receiptSignature")),
                DeviceId = reader.GetString(reader.GetOrdinal("DeviceID")),
                PaymentOrdersNumber = reader.GetString(reader.GetOrdinal("PaymentOrdersNumber")),
                ReceiptNumber = reader.GetString(reader.GetOrdinal("BonNumber")),
                PersonnelId = reader.GetInt32(reader.GetOrdinal("PersonalID")),
                PersonnelName = reader.GetString(reader.GetOrdinal("PersonalName")),
                Date = reader.GetInt64(reader.GetOrdinal("DateB")),
                Summ = reader.GetFloat(reader.GetOrdinal("Summ")),
                Paid = !reader.GetString(reader.GetOrdinal("Paid")).Equals("0"),
                IsReversal = !reader.GetString(reader.GetOrdinal("Storno")).Equals("0"),
                MoneyGiven = reader.GetFloat(reader.GetOrdinal("GivenMoney")),
                ReturnMoney = reader.GetFloat(reader.GetOrdinal("BackMoney")),
                TippingMoney = reader.GetFloat(reader.GetOrdinal("drinkMoney")),
                PaymentMode = reader.GetString(reader.GetOrdinal("PaymentMode")),
                OrderMode = reader.GetInt32(reader.GetOrdinal("OrderMode")),
                ShippingAdress = reader.GetString(reader.GetOrdinal("customerShippingAdress")),
                InputMoney = reader.GetFloat(reader.GetOrdinal("InputMoney")),
                OutputMoney = reader.GetFloat(reader.GetOrdinal("OutputMoney")),
                Comment = reader.GetString(reader.GetOrdinal("Comment")),
                LevelDetailText = reader.GetString(reader.GetOrdinal("TableText")),
                LevelDetailId = reader.GetInt32(reader.GetOrdinal("tableIdb"))
            };
            if (!paidOrders.LevelDetailText.Equals(""))
                return paidOrders;
            try
            {
                paidOrders.LevelDetailText = LevelsDetailModule.GetLevelDetailById(paidOrders.LevelDetailId).Result.Name;
            }
            catch (Exception)
            {
            }
            return paidOrders;
        }

        public static ContentValues GetContentValuesFromPaidOrder(PaidOrders paidOrders)
        {

            ContentValues args = new ContentValues();
            args.Put<string>("PaymentOrdersNumber", paidOrders.PaymentOrdersNumber);
            args.Put<string>("BonNumber", paidOrders.ReceiptNumber);
            args.Put<int>("PersonalID", paidOrders.PersonnelId);
            string personName = paidOrders.PersonnelName;
            args.Put<string>("PersonalName", personName);
            long num = paidOrders.Date;
            args.Put<long>("dateb", num);
            args.Put("summ", paidOrders.Summ);
            args.Put<bool>("Paid", paidOrders.Paid);
            args.Put<bool>("Storno", paidOrders.IsReversal);
            args.Put("GivenMoney", paidOrders.MoneyGiven);
            args.Put("BackMoney", paidOrders.ReturnMoney);
            string paymentMode = paidOrders.PaymentMode;
            args.Put<string>("PaymentMode", paymentMode);
            int orderMode = paidOrders.OrderMode;
            args.Put<int>("OrderMode", orderMode);
            string shippingAdress = paidOrders.ShippingAdress;
            args.Put<string>("customerShippingAdress", shippingAdress);
            args.Put("InputMoney", paidOrders.InputMoney);
            args.Put("OutputMoney", paidOrders.OutputMoney);
            string comment = paidOrders.Comment;
            args.Put<string>("Comment", comment);
            args.Put<string>("DeviceID", paidOrders.DeviceId);
            string levelDetailText = paidOrders.LevelDetailText;
            args.Put<string>("tableText", levelDetailText);
            args.Put<string>("customerNumber", paidOrders.CustomerNumber);
            args.Put<string>("customerText", paidOrders.CustomerText);
            args.Put("drinkMoney", paidOrders.TippingMoney);
            args.Put("customerDiscount", paidOrders.CustomerDiscount);
            int levelDetailId = paidOrders.LevelDetailId;
            args.Put<int>("tableIdb", levelDetailId);
            args.Put("totalPrice", paidOrders.Summ);
            double discountSum = (double)paidOrders.DiscountSum;
            args.Put<double>("totalDiscount", discountSum);
            int productCount = paidOrders.ProductCount;
            args.Put<int>("totalProductsCount", productCount);
            string receiptSignature = paidOrders.ReceiptsSignature;
            args.Put<string>("receiptSignature", receiptSignature);

            return args;
        }

    }
}
