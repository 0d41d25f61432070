/*
 * Builds dashboard chart data. For each of the latest seven tbl_zpayment rows by key_ident, it
 * labels the entry with its end date and sums tbl_paymentreceipts.summ over that row's
 * receipt-number range. A flag from the software edition decides whether an ad is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using PrisaLor.Model;
using LorsaLio.Data;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using Nancy;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    public sealed class FrontDashModule : NancyModule
    {
        public FrontDashModule()
        {
            Get("/DashVm", async _ =>
            {
                var model = new FrontDashContainer();

                var drawerPullLabels = new List<string>();
                var drawerPullValues = new List<float>();

                DataTable dataTable =
                    await new DataTableDbAdapter(Constants.MySqlConnection).GetDataTableFromQuery(
                        "SELECT * FROM storage.tbl_zpayment ORDER BY key_ident DESC LIMIT 7");

                // dasher keeps the first table, since dataTable is reassigned to each sum query
                // inside the loop.
                var dasher = dataTable;

                for (var i = 0; i < dasher.Rows.Count; i++)
                {
                    var localStart = long.Parse(dasher.Rows[i]["StartBonNumber"].ToString());
                    var localEnd = long.Parse(dasher.Rows[i]["EndBonNumber"].ToString());

                    // Swaps a reversed range in the row itself so the sum query gets start not
                    // above end, for example 120 and 100 become 100 to 120.
                    if (localStart > localEnd)
                    {
                        dasher.Rows[i]["EndBonNumber"] = localStart;
                        dasher.Rows[i]["StartBonNumber"] = localEnd;
                    }

                    // enddate is read as milliseconds since the epoch and formatted with the
                    // invariant culture.
                    drawerPullLabels.Add(DateUtility.FromMillisecondEpoch(default, long.Parse(dasher.Rows[i]["enddate"].ToString()))
                        .ToString(CultureInfo.InvariantCulture));

                    dataTable =
                        await new DataTableDbAdapter(Constants.MySqlConnection).GetDataTableFromQuery(
                            "SELECT sum(summ) as summe FROM storage.tbl_paymentreceipts where bonnumber>=" +
                            dasher.Rows[i]["StartBonNumber"] + " and bonnumber<=" + dasher.Rows[i]["EndBonNumber"]);

                    // SUM over no matching rows returns NULL, which maps to 0.
                    drawerPullValues.Add(dataTable.Rows[0]["summe"] == DBNull.Value ? 0f : float.Parse(dataTable.Rows[0]["summe"].ToString()));
                }

                model.SumLabels = drawerPullLabels.ToArray();
                model.SumValues = drawerPullValues.ToArray();

                // The ad is hidden when the edition name contains tax in any letter case.
                model.ShowAd = !SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.ToLower().Contains("tax");
                
                return new[] {model};
            });
        }
    }
}
