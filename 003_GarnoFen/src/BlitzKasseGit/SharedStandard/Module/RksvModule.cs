using GarnoFen.Data.DbAdapter;
using IxnoNo;
using System;
using System.Threading.Tasks;

namespace GarnoFen.Module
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
