/*
 * Stores links between products in settings.tbl_product_chain, where each row ties a master
 * product ID to a chained product ID. The read methods open Constants.MySqlConnection rather than
 * the constructor's connection string, assign it to the inherited Connection, and build their
 * commands with RawQueryCommand. Rows become ChainedProduct objects via ChainFromResult. Inserts
 * and deletes go through the base InsertAsync and DeleteAsync, which use the constructor's
 * connection string, and return 0 when any exception is thrown.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using Constants = IxnoNo.Constants;

namespace LorsaLio.Data.DbAdapter
{
    public class ChainProductsDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_product_chain";

        public ChainProductsDbAdapter(string connectionString) : base(
            connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns all links whose master is the given product ID, ordered by link Id, or an empty
        /// list when there are none.
        /// </summary>
        public async Task<List<ChainedProduct>> GetProductChainByProductId(int id)
        {
            List<ChainedProduct> chainsFromDb = new List<ChainedProduct>();
            // Uses the connection string from Constants, not the one passed to the constructor. It
            // is assigned before RawQueryCommand so the command binds to this open connection.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM settings.tbl_product_chain WHERE MasterProductId = ? order by Id ASC", new []{id.ToString()}))
                {
                    DbDataReader? dbDataReader = await command.ExecuteReaderAsync();

                    if (dbDataReader == null)
                    {
                        return chainsFromDb;
                    }

                    while (await dbDataReader.ReadAsync())
                    {
                        ChainedProduct? tmp = ChainFromResult(dbDataReader);
                        if (tmp != null) chainsFromDb.Add(tmp);
                    }
                    
                    return chainsFromDb;
                }
            }
        }
        
        /// <summary>
        /// Returns every link row in whatever order the server yields, since the query has no ORDER
        /// BY.
        /// </summary>
        public async Task<List<ChainedProduct>> GetAllChainedProducts()
        {
            List<ChainedProduct> chainsFromDb = new List<ChainedProduct>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM settings.tbl_product_chain"))
                {
                    DbDataReader? dbDataReader = await command.ExecuteReaderAsync();

                    if (dbDataReader == null)
                    {
                        return chainsFromDb;
                    }

                    while (await dbDataReader.ReadAsync())
                    {
                        ChainedProduct? tmp = ChainFromResult(dbDataReader);
                        if (tmp != null) chainsFromDb.Add(tmp);
                    }
                    
                    return chainsFromDb;
                }
            }
        }

        /// <summary>
        /// Returns the new link's ID from InsertAsync, or 0 when nothing was inserted or the insert
        /// threw. GetValuesFromLink runs before the try, so an exception there reaches the caller.
        /// </summary>
        public async Task<long> InsertChainLink(ChainedProduct toSave)
        {
            
            ContentValues values = GetValuesFromLink(toSave);

            try
            {
                return await InsertAsync(DbTableName, values);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes one link by its own Id and returns the deleted-row count, or 0 on error.
        /// </summary>
        public async Task<long> DeleteChainLink(ChainedProduct toDelete)
        {
            try
            {
                return await DeleteAsync(DbTableName, "Id=?", new [] {toDelete.Id.ToString()});
            }
            catch (Exception)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Removes every link whose master is the given product and returns how many rows were
        /// deleted. The int overload below does the same from a raw ID.
        /// </summary>
        public async Task<long> DeleteChainLinks(Product toDelete)
        {
            try
            {
                return await DeleteAsync(DbTableName, "MasterProductId=?", new [] {toDelete.Id.ToString()});
            }
            catch (Exception)
            {
                return 0;
            }
        }
        
        public async Task<long> DeleteChainLinks(int toDelete)
        {
            try
            {
                return await DeleteAsync(DbTableName, "MasterProductId=?", new [] {toDelete.ToString()});
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes a single link by its Id. It runs the same statement as DeleteChainLink but takes
        /// the number directly.
        /// </summary>
        public async Task<long> DeleteSingleLink(int toDelete)
        {
            try
            {
                return await DeleteAsync(DbTableName, "Id=?", new [] {toDelete.ToString()});
            }
            catch (Exception)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Maps the three columns by name; GetInt32 expects each of them to hold an integer.
        /// </summary>
        private static ChainedProduct ChainFromResult(DbDataReader reader)
        {
            return new ChainedProduct()
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                MasterId = reader.GetInt32(reader.GetOrdinal("MasterProductId")),
                ChainId = reader.GetInt32(reader.GetOrdinal("ChainProductId")),
            };
        }
        
        /// <summary>
        /// Only the two product IDs are written, so the link's Id is left to the table on insert.
        /// </summary>
        private static ContentValues GetValuesFromLink(ChainedProduct product)
        {
            ContentValues values = new ContentValues();
            values.Put("MasterProductId", product.MasterId);
            values.Put("ChainProductId", product.ChainId);
            return values;
        }
    }
}
