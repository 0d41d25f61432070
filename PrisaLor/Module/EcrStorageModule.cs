/*
 * Binds posted ECR payment data, stores it through EcrPaymentModule.Insert and replies with JSON
 * true or false; the GET route always answers true.
 */
using System;
using LorsaLio.Module;
using IxnoNo.Wrappers.Ecr;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    public sealed class EcrStorageModule : NancyModule
    {
        public EcrStorageModule()
        {
            Post("/StoreEcrPayment",
                async o => await EcrPaymentModule.Insert(this.Bind<EcrZvtResponseWrapper>()) == true
                    ? Response.AsJson(true)
                    : Response.AsJson(false));
            Get("/EcrPayment", o => true);
        }
    }
}
