/*
 * Product chains link a master product to other products through ChainedProduct rows handled by
 * ChainProductsDbAdapter. These methods read or delete those rows, insert single links, and build
 * link objects in memory. They also resolve chain ids into Product objects through ProductsModule,
 * awaiting one lookup per link in list order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class ChainProductModule
    {
        /// <summary>
        /// Each link's ChainId is converted to a string and looked up as a PLU, not as a product
        /// id. The result has one entry per link, in chain order, holding whatever GetProductByPlu
        /// returns.
        /// </summary>
        public static async Task<List<Product>> GetProductsFromChainList(List<ChainedProduct> chain)
        {
            List<Product> dbProducts = new List<Product>();
            foreach ( ChainedProduct chainedProduct in chain)
            {
              dbProducts.Add(await ProductsModule.GetProductByPlu(chainedProduct.ChainId.ToString()));
			}
			return dbProducts;
		}

		public static async Task<List<ChainedProduct>> GetChainByMasterId(int masterId)
		{
			ChainProductsDbAdapter dba = new ChainProductsDbAdapter(Constants.MySqlConnection);
			return await dba.GetProductChainByProductId(masterId);
		}


        public static async Task<List<ChainedProduct>> GetAllChainedProducts()
        {
			ChainProductsDbAdapter dba = new ChainProductsDbAdapter(Constants.MySqlConnection);
			return await dba.GetAllChainedProducts();
		}

		/// <summary>
		/// Unlike GetProductsFromChainList, this looks up the chain's ChainId values as product
		/// ids.
		/// </summary>
		public static async Task<List<Product>> GetProductsFromMasterId(int masterId)
		{
			List<Product> dbProducts = new List<Product>();
			List<ChainedProduct> productsInChain = await new ChainProductsDbAdapter(Constants.MySqlConnection).GetProductChainByProductId(masterId); 
			foreach (ChainedProduct chainedProduct in productsInChain)
			{
				dbProducts.Add(await ProductsModule.GetProductById(chainedProduct.ChainId));
			}
			return dbProducts;
		}

		public static async Task<List<Product>> GetProductsFromChainIds(List<int> chainIds)
		{
			List<Product> dbProducts = new List<Product>();
			foreach (int id in chainIds)
			{
				dbProducts.Add(await ProductsModule.GetProductById(id));
			}
			return dbProducts;
		}



        public static async Task<bool> SaveChainedProduct(ChainedProduct toSave)
        {
            ChainProductsDbAdapter dba = new ChainProductsDbAdapter(Constants.MySqlConnection);
            return await dba.InsertChainLink(toSave) > 0;
        }

        /// <summary>
        /// Both overloads report true only when the adapter returns more than zero; a product
        /// without links gives false.
        /// </summary>
        public static async Task<bool> DeleteChainsFromProduct(Product toClean)
        {
            ChainProductsDbAdapter dba = new ChainProductsDbAdapter(Constants.MySqlConnection);
            return await dba.DeleteChainLinks(toClean) > 0;
        }

        public static async Task<bool> DeleteChainsFromProduct(int toClean)
        {
            ChainProductsDbAdapter dba = new ChainProductsDbAdapter(Constants.MySqlConnection);
            return await dba.DeleteChainLinks(toClean) > 0;
        }

		public static async Task<bool> DeleteLinkFromChain(int chainId)
		{
			ChainProductsDbAdapter dba = new ChainProductsDbAdapter(Constants.MySqlConnection);
			return await dba.DeleteSingleLink(chainId) > 0;
		}

        /// <summary>
        /// Builds one ChainedProduct per id, all sharing masterId, in input order. Nothing is
        /// written to the database here.
        /// </summary>
        public static List<ChainedProduct> SaveChain(List<int> chainLinks, int masterId)
        {
            List<ChainedProduct> newChain = new List<ChainedProduct>();
            foreach (int chainId in chainLinks)
            {
                newChain.Add(new ChainedProduct
                {
                    MasterId = masterId,
                    ChainId =  chainId,
                });
            }
            return newChain;
        }
    }
}
