using System;
using PrisaLor.Model;
using Nancy;

namespace PrisaLor.Module
{
    public class MockTseWrapper
    {
        public int AdminKey { get; set; }
        public int TimeAdminKey { get; set; }
        public int MaxClients { get; set; }
        public int MaxTransactions { get; set; }
        public string ClientId { get; set; }
        public bool AllowChanges { get; set; }
    }

    /// <summary>
    /// The InsikaModule
    /// </summary>
    public sealed class InsikaModule : NancyModule
    {
        /// <summary>
        /// TIM entry handler
        /// </summary>
        private static void FiscalCard_Inserted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// TIM exit handler
        /// </summary>
        private static void FiscalCard_Removed(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Initialize insika connection
        /// </summary>
        private static void InitFiscalConnect()
        {
        }

        /// <summary>
        /// The constructor of the InsikaModule
        /// </summary>
        public InsikaModule()
        {
            Get("/TimStatus", param =>
            {
                // The connection is initialized on every status request, before the status is
                // built.
                InitFiscalConnect();

                // A new status object is serialized per request; nothing is cached between calls.
                return Newtonsoft.Json.JsonConvert.SerializeObject(new TIMStatusResponseObject());
            });
        }
    }
}
