/*
 * Registers Nancy GET routes that record, clear and check a EULA acceptance event in the
 * log.events table, list TSE initialisation attempts, track a 30-day demo period through a stored
 * settings parameter, and start a database update. The EULA routes share one table: SaveEulaRead
 * inserts an EULA_READ row, ResetEula deletes them all, and EulaStatus reports whether any remain.
 * Most handlers answer with a JSON boolean.
 */
using System;
using System.Collections.Generic;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Module;
using LorsaLio.Utility;
using Nancy;
using Nancy.ModelBinding;

using IxnoNo;

namespace PrisaLor.Module
{
    public sealed class LogRestModule : NancyModule
    {
        public LogRestModule()
        {
            Get("/SaveEulaRead",_ =>
            {
                // Double quotes and slashes are stripped from the me query value before it is
                // compared with a fixed value. On a mismatch nothing is written and false is
                // returned.
                if (((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "").Equals("9376680"))
                {
                    var query = "INSERT INTO log.events (EventType, Timestamp, Comment) VALUES (?,?,?)";

                    // These values bind in order to the three placeholders: the event type, the
                    // current local time as millisecond-epoch text, and the comment.
                    var myarray = new List<string> { "EULA_READ", DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(), "Eula was accepted" };
                    DirectSqlToDataTable.InsertQuery(query, myarray);
                               
                    return Response.AsJson(true);
                }

                return Response.AsJson(false);

            });

            Get("/ResetEula", _ =>
            {
                if (((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "").Equals("9376680"))
                {
                    // Every EULA_READ row is removed, so EulaStatus reports false until
                    // SaveEulaRead runs again.
                    const string querydelete = "DELETE FROM log.events WHERE EventType = 'EULA_READ'";

                    DirectSqlToDataTable.InsertQuery(querydelete, null);

                    
                    return Response.AsJson(true);
                }

                return Response.AsJson(false);

            });


            Get("/TseIni", async _ =>
            {
                var entries = await LogModule.GetTseInitAttempts();
                return Response.AsJson(entries);
            });
            Get("/EulaStatus", _ =>
            {
                var dt = LorsaLio.Data.DbAdapter.DirectSqlToDataTable.ReturnTable("SELECT * FROM log.events WHERE EventType like 'EULA_READ'", null);

                // Any number of EULA_READ rows counts as accepted, so duplicates from repeated
                // saves do not change the result.
                if (dt.Rows.Count == 0)
                {
                    return Response.AsJson(false);
                }
            
                return Response.AsJson(true);

            });
            Get("/CheckDemo", async _ =>
            {
                // A stamp of zero means no demo start is recorded. A missing or unparsable
                // DEMO_STAMP value is caught and treated the same way.
                long old = 0;
                try
                {
                    old = long.Parse (await SettingsParameterModule.GetSettingsParameterValueByName("DEMO_STAMP"));
                }
                catch (Exception e)
                {
                    old = 0;
                }
                try
                {
                    // The first call starts the demo by storing the current time, then reports
                    // true.
                    if (old == 0)
                    {
                                
                        try
                        {
                            old = DateUtility.ToMillisecondEpoch(DateTime.Now);


                            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEMO_STAMP", old.ToString()));

                            
                            return Response.AsJson(true);
                        }
                        catch (Exception e)
                        {
                            return Response.AsJson(false);
                        }

                    }
                    else
                    {
                        try
                        {
                            // The result is true while the stored stamp plus 30 days lies after
                            // now. For example, a stamp from 10 days ago gives true and one from
                            // 31 days ago gives false. Conversion errors give false.
                            return Response.AsJson((DateUtility.ConvertFromUnixTimestamp(old).AddDays(30) > DateTime.Now) ? true : false);
                        }

                        catch (Exception e)
                        {
                            return Response.AsJson(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    return Response.AsJson(false);
                }
            });
            Get("/UpdateDatabase", _ => {

                // True is returned once UpdateDatabase comes back, without looking at any result
                // from it.
                SettingsDbAdapter.UpdateDatabase();

                return Response.AsJson(true);
            });
        }
        
    }
}
