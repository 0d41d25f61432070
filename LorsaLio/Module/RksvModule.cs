/*
 * Adds the given amount to the stored turnover through ConfigDbAdapter. Any nonzero result,
 * negative ones included, counts as success.
 */
using LorsaLio.Data.DbAdapter;
using IxnoNo;
using System;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public static class RksvModule
    {
        public static async Task<bool> IncrementTurnover(long turnover)
        {
            var dbAdapter = new ConfigDbAdapter(Constants.MySqlConnection);
            return await dbAdapter.IncrementTurnover(turnover) != 0;
        }
    }
}
