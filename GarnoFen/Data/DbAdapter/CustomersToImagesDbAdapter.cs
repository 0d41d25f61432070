/*
 * Keeps links between a customer id and an image URL in settings.tbl_customers_to_images. The read
 * opens its own connection from Constants.MySqlConnection, selects a customer's rows and maps each
 * one with CustomerToImageFromDb into a list. Inserts and deletes call the base InsertAsync and
 * DeleteAsync with the const table name, and each write turns any exception into a return of 0.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class CustomersToImagesDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// The constructor passes the same name as a separate literal, and so does the SELECT text,
        /// so a rename has to change all three places.
        /// </summary>
        private const string DbTableName = "settings.tbl_customers_to_images";
        public CustomersToImagesDbAdapter(string connectionString) : base(connectionString,
            "settings.tbl_customers_to_images")
        {
        }

        public async Task<List<CustomerToImage>> GetUrlsByCustomerIdAsync(int customerId)
        {
            var urlsFromDb = new List<CustomerToImage>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Links come back in ascending Id order. A customer id with no links gives an
                // empty list, never null.
                using (var command =
                    RawQueryCommand("SELECT * FROM settings.tbl_customers_to_images WHERE CustomerId = ? ORDER BY Id ASC",
                        new[] { customerId.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return urlsFromDb;
                    }

                    while (await reader.ReadAsync())
                    {
                        var c = CustomerToImageFromDb(reader);
                        if (c != null)
                        {
                            urlsFromDb.Add(c);
                        }
                    }
                }
            }

            return urlsFromDb;
        }

        public async Task<long> InsertRelationAsync(CustomerToImage toInsert)
        {
            try
            {
                // Any exception from InsertAsync, including one from a null argument, makes this
                // return 0.
                return await InsertAsync(DbTableName, GetContentValuesFromCustomerToImage(toInsert));
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public async Task<long> DeleteRelationAsync(CustomerToImage toDelete)
        {
            try
            {
                // This removes one link by its own Id; the CustomerId and ImageUrl of the argument
                // are not used.
                return await DeleteAsync(DbTableName, "Id=?", new[] { toDelete.Id.ToString() });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public async Task<long> DeleteRelationRangeAsync(int customerId)
        {
            try
            {
                // The condition is CustomerId alone, so every link of that customer matches it.
                return await DeleteAsync(DbTableName, "CustomerId=?", new[] { customerId.ToString() });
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
                // This uses the same condition as the int overload with the id taken from the
                // customer. A null customer throws inside the try and yields 0.
                return await DeleteAsync(DbTableName, "CustomerId=?", new[] { customer.CustomerId.ToString() });
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// The typed getters run without IsDBNull checks, so a NULL in Id, CustomerId or ImageUrl
        /// throws. Because this runs in the read loop outside any catch, that exception leaves
        /// GetUrlsByCustomerIdAsync.
        /// </summary>
        private static CustomerToImage CustomerToImageFromDb(DbDataReader reader)
        {
            var toReturn = new CustomerToImage
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                CustomerId = reader.GetInt32(reader.GetOrdinal("CustomerId")),
                ImageUrl = reader.GetString(reader.GetOrdinal("ImageUrl"))
            };
            return toReturn;
        }

        /// <summary>
        /// Id is left out, so only CustomerId and ImageUrl are written.
        /// </summary>
        private static ContentValues GetContentValuesFromCustomerToImage(CustomerToImage toConvert)
        {
            var cv = new ContentValues();
            cv.Put("CustomerId", toConvert.CustomerId);
            cv.Put("ImageUrl", toConvert.ImageUrl);
            return cv;
        }
    }
}
