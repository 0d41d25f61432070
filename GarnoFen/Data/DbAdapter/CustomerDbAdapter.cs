/*
 * Reads and writes customer rows in settings.tbl_customers using the base class's RawQueryCommand,
 * InsertAsync, UpdateAsync and DeleteAsync helpers. Each read method opens its own MySqlConnection
 * from Constants.MySqlConnection and stores it in the inherited Connection member for the length
 * of its using block. It then runs a '?'-placeholder SELECT and maps rows with
 * GetCustomerFromResult. Single-row lookups return null when no row is read, and the list method
 * returns an empty list. Writes build their column set with GetContentValuesFromCustomer and turn
 * any exception into a return of 0. The constructor's connection string goes only to the base
 * class; the read methods here take theirs from Constants.MySqlConnection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class CustomerDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// The schema-qualified name is handed to the base class and interpolated into every SELECT
        /// and write call in this class, so a table rename means changing only this value.
        /// </summary>
        private static readonly string DbTableName = "settings.tbl_customers";

        public CustomerDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<Customer> GetCustomerByNumberCartName(string customerNumberCartName)
        {
            // One search value is matched against three columns, and the argument array repeats it
            // once for each of the three ? placeholders in order. There is no ORDER BY, so when
            // several rows match, the one returned is whichever the server yields first. For
            // example, one customer's number may equal another customer's name.
            string statement =
                $"SELECT * FROM  {DbTableName}  where CustomerNummer=? or CustomerName=? or CustomerCard=?";

            // The using block disposes the connection on every exit, including the early null
            // return below.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // A newly created connection starts closed, so Open runs here every time, and it
                // runs synchronously even though the method is async.
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(statement, new[] {customerNumberCartName, customerNumberCartName, customerNumberCartName}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    // Only the first row is read. A null reader or an empty result gives the
                    // caller null rather than an exception, so callers have to check for null.
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetCustomerFromResult(reader);
                }
            }
        }

        public async Task<Customer> GetLastCreated()
        {
            // LIMIT 0, 1 means offset 0 and count 1 after sorting by ID descending. With IDs 3, 7
            // and 5 only the row with ID 7 comes back, and an empty table gives null.
            string statement =
                $"SELECT * FROM {DbTableName} ORDER BY ID DESC LIMIT 0, 1";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(statement))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetCustomerFromResult(reader);
                }
            }
        }

        public async Task<Customer> GetCustomerByNumber(string customerNumber)
        {
            // This is an exact match on CustomerNummer alone, and with no ORDER BY the first row
            // the server returns wins if numbers repeat.
            string statement =
                $"SELECT * FROM  {DbTableName}  where CustomerNummer=?";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(statement, new[] {customerNumber}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetCustomerFromResult(reader);
                }
            }
        }

        public async Task<Customer> GetCustomerByCard(string customerCard)
        {
            // This is an exact match on CustomerCard alone, with the same first-row-wins and
            // null-on-no-match behaviour as the number lookup.
            string statement =
                $"SELECT * FROM  {DbTableName}  where CustomerCard=?";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(statement, new[] {customerCard}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetCustomerFromResult(reader);
                }
            }
        }

        public async Task<Customer> GetCustomerById(int customerId)
        {
            string statement =
                $"SELECT * FROM  {DbTableName}  where ID=?";

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // The argument array is string-typed, so the id is sent as its decimal text; 42
                // becomes "42".
                using (var command = RawQueryCommand(statement, new[] {$"{customerId}"}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetCustomerFromResult(reader);
                }
            }
        }

        public async Task<List<Customer>> GetAllCustomers()
        {
            // Rows come back in ascending ID order, so IDs 5, 1 and 2 are listed as 1, 2, 5.
            string statement =
                $"SELECT * FROM  {DbTableName} "
                + " order by ID asc";

            var customerList = new List<Customer>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(statement))
                {
                    var reader = await command.ExecuteReaderAsync();
                    // A null reader gives back the empty list instead of null, so the caller can
                    // iterate the result without a null check.
                    if (reader == null)
                    {
                        return customerList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var customer = GetCustomerFromResult(reader);
                        if (customer != null)
                        {
                            customerList.Add(customer);
                        }
                    }
                }
            }

            return customerList;
        }

        public async Task<long> InsertCustomer(Customer customer)
        {
            // Any exception from building the values or from InsertAsync is swallowed and leaves
            // this at 0. A return of 0 therefore covers both a failure and an insert that yields
            // 0.
            long insertedRow = 0;
            try
            {
                ContentValues cv = GetContentValuesFromCustomer(customer);
                insertedRow = await InsertAsync(DbTableName ?? "", cv);
            }
            catch (Exception e)
            {

            }
            return insertedRow;
        }

        public async Task<long> UpdateCustomer(Customer customer)
        {
            long updatedRow = 0;
            try
            {
                ContentValues cv = GetContentValuesFromCustomer(customer);
                // Every column from GetContentValuesFromCustomer is overwritten with the object's
                // current values, and the row is chosen only by CustomerId. A null customer throws
                // here inside the try, so the method returns 0.
                var updateRows = await UpdateAsync(DbTableName ?? "", cv, "ID=?", new[] {$"{customer.CustomerId}"});
                updatedRow = updateRows;
            }
            catch (Exception e)
            {

            }

            return updatedRow;
        }

        public async Task<long> DeleteCustomer(Customer customer)
        {
            long deletedRow = 0;
            try
            {
                // Only CustomerId picks the row; the other properties of the passed customer play
                // no part. A null customer throws inside the try, and the method returns 0.
                var delRows = await DeleteAsync(DbTableName ?? "", "ID=?", new[] {$"{customer.CustomerId}"});
                deletedRow = delRows;
            }
            catch (Exception e)
            {

            }
            return deletedRow;
        }

        private Customer GetCustomerFromResult(DbDataReader reader)
        {
            // Several columns differ from their property names: CustomerFirma maps to
            // CustomerCompany, CustomerStreet to CustomerAddress and CustomerDate to
            // CustomerCreationDate. The same pairs appear in GetContentValuesFromCustomer, so a
            // column rename must change both methods. Both dates are held as long values.
            var customer = new Customer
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

            return customer;
        }

        private ContentValues GetContentValuesFromCustomer(Customer customer)
        {
            var cv = new ContentValues();
            // Eleven columns are put and ID is left out, so inserts do not write ID, and updates
            // carry it only in the where clause. If customer is null, the first Put throws, the
            // exception is ignored and an empty value set is returned.
            try
            {
                cv.Put("CustomerNummer", customer.CustomerNumber);
                cv.Put("CustomerFirma", customer.CustomerCompany);
                cv.Put("CustomerName", customer.CustomerName);
                cv.Put("CustomerStreet", customer.CustomerAddress);
                cv.Put("CustomerZip", customer.CustomerZip);
                cv.Put("CustomerCity", customer.CustomerCity);
                cv.Put("CustomerCard", customer.CustomerCard);
                cv.Put("CustomerDiscount", customer.CustomerDiscount);
                cv.Put("CustomerComment", customer.CustomerComment);

                var long1 = customer.CustomerCreationDate;
                cv.Put("CustomerDate", long1);

                var long2 = customer.CustomerBirthday;
                cv.Put("CustomerBirthday", long2);
            }
            catch (Exception e)
            {
                // ignored
            }

            return cv;
        }
    }
}
