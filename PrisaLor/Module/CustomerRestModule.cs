using System;
using System.IO;
using System.Linq;
using IxnoNo;
using LorsaLio.Module;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    /// <summary>
    /// Kunden und ihre Bilder für die Kassen (HttpDataService der Express-Kasse)
    /// </summary>
    public sealed class CustomerRestModule : NancyModule
    {
        private static string ImageFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FenviZaImages");

        public CustomerRestModule()
        {
            // ?search= filtert nach Nummer, Name, Firma, Ort und Karte
            Get<Response>("/GetCustomers", async _ =>
            {
                var search = (string)Request.Query.search.Value;
                var customers = await CustomersModule.GetAllCustomers();
                if (!string.IsNullOrWhiteSpace(search))
                {
                    customers = customers.Where(x => new[] { x.CustomerNumber, x.CustomerName, x.CustomerCompany, x.CustomerCity, x.CustomerCard }
                        .Any(field => field != null && field.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
                }
                return Response.AsJson(customers);
            });

            Post<Response>("/SaveCustomer", async _ =>
            {
                await CustomersModule.SaveCustomer(this.Bind<Customer>());
                return Response.AsJson(await CustomersModule.GetAllCustomers());
            });

            Post<Response>("/SaveCustomerSingle", async _ =>
            {
                var customer = this.Bind<Customer>();
                if (!await CustomersModule.SaveCustomer(customer))
                    return Response.AsJson(customer, HttpStatusCode.InternalServerError);
                return Response.AsJson(customer.CustomerId == 0
                    ? await CustomersModule.GetLastCreatedCustomer()
                    : await CustomersModule.GetCustomerById(customer.CustomerId));
            });

            Post<Response>("/DeleteCustomer", async _ =>
            {
                var customer = this.Bind<Customer>();
                await CustomerToImageModule.DeleteRelationRangeAsync(customer.CustomerId);
                await CustomersModule.DeleteCustomer(customer);
                return Response.AsJson(await CustomersModule.GetAllCustomers());
            });

            Post<Response>("/GetCustomerImages", async _ =>
                Response.AsJson(await CustomerToImageModule.GetUrlsByCustomerIdAsync(this.Bind<int>())));

            Post<Response>("/DeleteCustomerImage", async _ =>
            {
                var image = this.Bind<CustomerToImage>();
                await CustomerToImageModule.DeleteRelationAsync(image);
                var file = Path.Combine(ImageFolder, Path.GetFileName(image.ImageUrl ?? ""));
                if (File.Exists(file)) File.Delete(file);
                return Response.AsJson(await CustomerToImageModule.GetUrlsByCustomerIdAsync(image.CustomerId));
            });

            // ?me= ist hier die Kundennummer (Id), das Bild liegt danach unter /user/images/<Datei>
            Post<Response>("/UploadCustomerImage", async _ =>
            {
                var customerId = int.Parse(((string)Request.Query.me.Value).Replace("\"", "").Replace("/", ""));
                var file = Request.Files.Single();
                var fileName = "Customer" + customerId + "_" + Path.GetFileName(file.Name);
                using (var destination = File.Open(Path.Combine(ImageFolder, fileName), FileMode.Create))
                {
                    file.Value.CopyTo(destination);
                }
                await CustomerToImageModule.SaveRelationAsync(new CustomerToImage { CustomerId = customerId, ImageUrl = "/user/images/" + fileName });
                return Response.AsJson(await CustomerToImageModule.GetUrlsByCustomerIdAsync(customerId));
            });
        }
    }
}
