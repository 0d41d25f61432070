/*
 * Thin wrapper over RedirectDbAdapter. It creates a new adapter on each call and turns
 * affected-row counts into booleans.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

namespace LorsaLio.Module
{
    public class RedirectModule
    {
        
        public static async Task<List<Redirect>> GetAllRedirects()
        {
            // A null result from the adapter becomes an empty list.
            return await new RedirectDbAdapter(Constants.MySqlConnection).GetAllRedirects() ?? new List<Redirect>(); 
        }

        /// <summary>
        /// Updates the row when one with this Id exists and inserts a new one otherwise. True means
        /// at least one row changed.
        /// </summary>
        public static async Task<bool> SaveRedirect(Redirect toSave)
        {
            var dbAdapter = new RedirectDbAdapter(Constants.MySqlConnection);

            var asset = await dbAdapter.GetRedirectById(toSave.Id);
            if (asset != null)
            {
                return await dbAdapter.UpdateRedirect(toSave) > 0;
            }

            return await dbAdapter.InsertRedirect(toSave) > 0;
        }

        public static async Task<bool> DeleteRedirect(Redirect toDelete)
        {
            var dbAdapter = new RedirectDbAdapter(Constants.MySqlConnection);
            return await dbAdapter.Delete(toDelete) > 0;
        }
    }
}
