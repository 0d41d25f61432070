/*
 * Registers a GET handler for the PaymentDeviceUsers route whose task completes at once without
 * producing any response content.
 */
using System.Threading.Tasks;
using PrisaLor.Model;
using IxnoNo;
using LorsaLio.Module;
using Nancy;

namespace PrisaLor.Module
{
    public class PaymentDeviceModule : NancyModule
    {
        public PaymentDeviceModule()
        {
            Get<Task>("/PaymentDeviceUsers", async _ =>
            {
                return;
            });
        }
    }
}
