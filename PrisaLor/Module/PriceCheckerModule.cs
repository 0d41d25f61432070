/*
 * Maps three GET routes, PriceChecker, PriceCheckerLeft and PriceCheckerRight, each to its view of
 * the same name starting in lower case, with no model passed.
 */
using Nancy;

namespace PrisaLor.Module
{
    public sealed class PriceCheckerModule : NancyModule
    {
        public PriceCheckerModule()
        {
            Get<Nancy.Responses.Negotiation.Negotiator>("PriceChecker", _ => View["priceChecker"]);
            Get<Nancy.Responses.Negotiation.Negotiator>("PriceCheckerLeft", _ => View["priceCheckerLeft"]);
            Get<Nancy.Responses.Negotiation.Negotiator>("PriceCheckerRight", _ => View["priceCheckerRight"]);
        }
    }
}
