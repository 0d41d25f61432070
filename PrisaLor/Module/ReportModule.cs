/*
 * Serves the InventoryReport and ProductReport pages by returning the same-named views for GET
 * requests.
 */
namespace PrisaLor.Module
{
    using LorsaLio.Module;
    using Nancy;

    public class ReportModule : NancyModule
    {
        public ReportModule()
        {
            this.Get("/InventoryReport", _ => this.View["InventoryReport"]);
            this.Get("/ProductReport", _ => this.View["ProductReport"]);
        }
    }
}
