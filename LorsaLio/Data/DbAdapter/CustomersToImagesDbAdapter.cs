/*
 * Keeps the links between customers and image URLs in settings.tbl_customers_to_images, one row
 * per image. Reads open a fresh MySqlConnection from Constants.MySqlConnection and map rows with
 * CustomerToImageFromDb. Writes build column values with GetContentValuesFromCustomerToImage or
 * use an id, go through the inherited InsertAsync and DeleteAsync, and return 0 whenever they
 * throw.
 */
using IxnoNo;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace LorsaLio.Data.DbAdapter
{
    public class CustomersToImagesDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_customers_to_images";

        public CustomersToImagesDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
            
        }

        /// <summary>
        /// Returns every image row of one customer in ascending Id order, or an empty list when the
        /// customer has none.
        /// </summary>
        public async Task<List<CustomerToImage>> GetUrlsByCustomerIdAsync(int customerId)
        {
            var urlsFromDb = new List<CustomerToImage>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                var query =
                    "SELECT * FROM settings.tbl_customers_to_images WHERE CustomerId = ? ORDER BY Id ASC";

                // The customer id is bound as text to the single ? placeholder.
                using (var command = RawQueryCommand(query, new[] { customerId.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return urlsFromDb;

                    while (await reader.ReadAsync())
                    {
                        var customerToImageFromDb = CustomerToImageFromDb(reader);
                        if (customerToImageFromDb != null)
                            urlsFromDb.Add(customerToImageFromDb);
                    }
                }
            }

            return urlsFromDb;
        } 

        /// <summary>
        /// Returns the value from InsertAsync, or 0 if anything throws.
        /// </summary>
        public async Task<long> InsertRelationAsync(CustomerToImage toInsert)
        {
            try
            {
                return await InsertAsync(DbTableName, GetContentValuesFromCustomerToImage(toInsert)); 
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes a single link chosen by its own Id, not by customer.
        /// </summary>
        public async Task<long> DeleteRelationAsync(CustomerToImage toDelete)
        {
            try
            {
                return await DeleteAsync(DbTableName, "Id=?", new[] { toDelete.Id.ToString() });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes every image link whose CustomerId matches; the Customer overload below runs the
        /// same delete using customer.CustomerId.
        /// </summary>
        public async Task<long> DeleteRelationRangeAsync(int customerId)
        {
            try
            {
                return await DeleteAsync(DbTableName, "CustomerId=?",
                    new[] { customerId.ToString() });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public async Task<long> DeleteRelationRangeAsync(Customer customer)
        {
            try
            {
                return await DeleteAsync(DbTableName, "CustomerId=?",
                    new[] { customer.CustomerId.ToString() });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads columns with the strict typed getters, so a NULL in Id, CustomerId or ImageUrl
        /// makes the call throw instead of yielding a default.
        /// </summary>
        private static CustomerToImage CustomerToImageFromDb(DbDataReader reader)
        {
            var customerToImage = new CustomerToImage
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                CustomerId = reader.GetInt32(reader.GetOrdinal("CustomerId")),
                ImageUrl = reader.GetString(reader.GetOrdinal("ImageUrl"))
            };

            return customerToImage;
        }

        /// <summary>
        /// Only CustomerId and ImageUrl are put; Id is not among the values, so an insert does not
        /// set it.
        /// </summary>
        private static ContentValues GetContentValuesFromCustomerToImage(CustomerToImage toConvert)
        {
            var newValues = new ContentValues();

            newValues.Put("CustomerId", toConvert.CustomerId);
            newValues.Put("ImageUrl", toConvert.ImageUrl);

            return newValues;
        }
    }
}
