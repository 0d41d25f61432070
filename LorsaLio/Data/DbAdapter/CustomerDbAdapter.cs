/*
 * Reads and writes customer rows of settings.tbl_customers on top of the query and write helpers
 * of BaseDbAdapter. Every read builds SQL with ? placeholders and opens a fresh MySqlConnection
 * from Constants.MySqlConnection into the inherited Connection property. It then runs the SQL
 * through RawQueryCommand and maps each row with GetCustomerFromResult, and the connection is
 * disposed when the using block ends. Single-row lookups return null when nothing matches; list
 * lookups return an empty list. Inserts, updates and deletes turn a Customer into column values
 * with GetContentValuesFromCustomer or use its CustomerId, call the inherited InsertAsync,
 * UpdateAsync or DeleteAsync, and return 0 instead of throwing when anything fails.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class CustomerDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Schema-qualified table name, passed to the base constructor and spliced into the queries
        /// and writes of this class.
        /// </summary>
        private static readonly string DbTableName = "settings.tbl_customers";

        public CustomerDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
            
        }

        /// <summary>
        /// Looks one value up in three columns at once: the same string fills all three ?
        /// placeholders, so it matches a customer number, a name or a card alike. There is no ORDER
        /// BY, so when several rows match, the database decides which comes first, and only that
        /// first row is returned.
        /// </summary>
        public async Task<Customer> GetCustomerByNumberCartName(string customerNumberCartName)
        {
            var query = $"SELECT * FROM  {DbTableName}  where CustomerNummer=? or CustomerName=? or CustomerCard=?";

            // The Connection property is reassigned on each call and disposed at the end of this
            // block, so it holds a live connection only while a query runs.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, new[] { customerNumberCartName, customerNumberCartName, customerNumberCartName }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // A missing reader or no first row both mean no match, and the caller gets
                    // null.
                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetCustomerFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns the row with the highest ID, or null on an empty table; LIMIT 0, 1 skips no rows
        /// and keeps one.
        /// </summary>
        public async Task<Customer> GetLastCreated()
        {
            var query =  $"SELECT * FROM {DbTableName} ORDER BY ID DESC LIMIT 0, 1";


            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetCustomerFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Exact match on CustomerNummer only; if several rows match, the first one returned wins.
        /// </summary>
        public async Task<Customer> GetCustomerByNumber(string customerNumber)
        {
            var query =  $"SELECT * FROM  {DbTableName}  where CustomerNummer=?";


            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, new[] { customerNumber }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetCustomerFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Exact match on CustomerCard only; null when no row has that card.
        /// </summary>
        public async Task<Customer> GetCustomerByCard(string customerCard)
        {

            var query = $"SELECT * FROM  {DbTableName}  where CustomerCard=?";


            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, new[] { customerCard }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetCustomerFromResult(reader);
                }
            }
        }

        /// <summary>
        /// The integer id is passed as a string like the other parameters of RawQueryCommand, e.g.
        /// 42 becomes "42" for the ID=? placeholder.
        /// </summary>
        public async Task<Customer> GetCustomerById(int customerId)
        {
            var query = $"SELECT * FROM  {DbTableName}  where ID=?";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, new[] { customerId.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetCustomerFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Substring search over name, number, card and comment, capped at 100 rows and with no
        /// ORDER BY.
        /// </summary>
        public async Task<List<Customer>> GetFiltered(string filter = "")
        {
            var query = "SELECT * FROM " + DbTableName + " WHERE CustomerName LIKE ? OR CustomerNummer LIKE ? OR CustomerCard LIKE ?" +
                        " OR CustomerComment LIKE ? " +
                        "LIMIT 100";
            // Wraps the filter in % wildcards, e.g. "mill" becomes "%mill%". The default empty
            // filter becomes "%%", which matches every non-NULL value, so the call then returns up
            // to 100 customers.
            var likeFilter = "%" + filter + "%";

            var customerList = new List<Customer>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // Four copies of the pattern, one for each LIKE ? placeholder in order.
                using (var command = RawQueryCommand(query, new[] { likeFilter, likeFilter, likeFilter, likeFilter }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // Without a reader the empty list is returned rather than null, so callers can
                    // enumerate the result in every case.
                    if (reader == null)
                        return customerList;

                    while (await reader.ReadAsync())
                    {
                        var newCustomer = GetCustomerFromResult(reader);
                        if (newCustomer != null)
                            customerList.Add(newCustomer);
                    }
                }
            }

            return customerList;
        }

        /// <summary>
        /// Pages through customers with the highest ID first: LIMIT offset, count skips startNumber
        /// rows and takes amount. For example, Take(0, 20) yields the first 20 rows in descending
        /// ID order and Take(20, 20) the next 20.
        /// </summary>
        public async Task<List<Customer>> Take(long startNumber, int amount)
        {
            // Both numbers are concatenated into the SQL text rather than bound as parameters;
            // they are numeric types, so only digits and a possible minus sign reach the query.
            var query = "SELECT * FROM " + DbTableName + " order by ID desc LIMIT " + startNumber + ", " + amount;

            var customerList = new List<Customer>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return customerList;

                    while (await reader.ReadAsync())
                    {
                        var newCustomer = GetCustomerFromResult(reader);
                        if (newCustomer != null)
                            customerList.Add(newCustomer);
                    }
                }
            }

            return customerList;
        }

        /// <summary>
        /// Loads the whole table in ascending ID order with no limit, so the list grows with the
        /// number of customers.
        /// </summary>
        public async Task<List<Customer>> GetAllCustomers()
        {
            var query = $"SELECT * FROM  {DbTableName}  order by ID asc";

            var customerList = new List<Customer>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return customerList;

                    while (await reader.ReadAsync())
                    {
                        var newCustomer = GetCustomerFromResult(reader);
                        if (newCustomer != null)
                            customerList.Add(newCustomer);
                    }
                }
            }

            return customerList;
        }

        /// <summary>
        /// Returns what InsertAsync reports, or 0 when building the values or the insert throws.
        /// The exception is swallowed, so a caller can tell failure only by the 0.
        /// </summary>
        public async Task<long> InsertCustomer(Customer customer)
        {
            long insertedRow = 0;
            try
            {
                var contentValues = GetContentValuesFromCustomer(customer);

                var insert = await InsertAsync(DbTableName ?? "", contentValues);
                insertedRow = insert;
            }
            catch (Exception e)
            {
                // ignored
            }
            return insertedRow;
        }

        public async Task<long> UpdateCustomer(Customer customer)
        {
            long updatedRow = 0;
            try
            {
                var contentValues = GetContentValuesFromCustomer(customer);
                // The ID column is not among the values, so an update never changes it; CustomerId
                // picks the row through the ID=? condition.
                var update = await UpdateAsync(DbTableName ?? "", contentValues, "ID=?", new[] { customer.CustomerId.ToString() });

                updatedRow = update;
            }
            catch (Exception e)
            {
                // ignored
            }
            return updatedRow;
        }

        public async Task<long> DeleteCustomer(Customer customer)
        {
            long deletedRow = 0;
            try
            {
                // Only CustomerId of the passed customer is used; its other fields play no part in
                // the delete.
                var delete = await DeleteAsync(DbTableName ?? "", "ID=?", new[] { customer.CustomerId.ToString() });

                deletedRow = delete;
            }
            catch (Exception e)
            {
                // ignored
            }
            return deletedRow;
        }



        /// <summary>
        /// Maps columns to properties through the inherited typed getters. Several names differ,
        /// such as CustomerFirma to CustomerCompany, CustomerStreet to CustomerAddress and
        /// CustomerDate to CustomerCreationDate, and both dates are read as long values.
        /// </summary>
        private Customer GetCustomerFromResult(DbDataReader reader)
        {
            var newCustomer = new Customer
            {
                CustomerId = GetIntValueByName(reader, "ID"),
                CustomerNumber = GetStringValueByName(reader, "CustomerNummer"),
                CustomerCompany = GetStringValueByName(reader, "CustomerFirma"),
                CustomerName = GetStringValueByName(reader, "CustomerName"),
                CustomerAddress = GetStringValueByName(reader, "CustomerStreet"),
                CustomerZip = GetStringValueByName(reader, "CustomerZip"),
                CustomerCity = GetStringValueByName(reader, "CustomerCity"),
                CustomerCard = GetStringValueByName(reader, "CustomerCard"),
                CustomerDiscount = GetFloatValueByName(reader, "CustomerDiscount"),
                CustomerComment = GetStringValueByName(reader, "CustomerComment"),
                CustomerCreationDate = GetLongValueByName(reader, "CustomerDate"),
                CustomerBirthday = GetLongValueByName(reader, "CustomerBirthday")
            };


            return newCustomer;
        }

        /// <summary>
        /// Builds the column-to-value set shared by insert and update, covering every column
        /// GetCustomerFromResult reads except ID. If a Put throws, the catch keeps the values
        /// already put, so the result can be partial instead of an error.
        /// </summary>
        private ContentValues GetContentValuesFromCustomer(Customer customer)
        {
            var customerValues = new ContentValues();

            try
            {
                customerValues.Put("CustomerNummer", customer.CustomerNumber);
                customerValues.Put("CustomerFirma", customer.CustomerCompany);
                customerValues.Put("CustomerName", customer.CustomerName);
                customerValues.Put("CustomerStreet", customer.CustomerAddress);
                customerValues.Put("CustomerZip", customer.CustomerZip);
                customerValues.Put("CustomerCity", customer.CustomerCity);
                customerValues.Put("CustomerCard", customer.CustomerCard);
                customerValues.Put("CustomerDiscount", customer.CustomerDiscount);
                customerValues.Put("CustomerComment", customer.CustomerComment);                   
                customerValues.Put("CustomerDate", customer.CustomerCreationDate);

                customerValues.Put("CustomerBirthday", customer.CustomerBirthday);
            }
            catch (Exception e)
            {
                // ignored
            }

            return customerValues;
        }
    }
}
