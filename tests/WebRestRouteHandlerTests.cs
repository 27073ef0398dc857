/*
 * Tests WebRestRouteHandler's private path building and query parsing directly through reflection,
 * and tests route registration on the process-wide RouteTable. FakeContext supplies only a raw
 * URL, an application root of / and an Items table. Substitute turns an anonymous object into
 * RouteData values and asks the handler for the rewritten .rest path.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Web;
using System.Web.Routing;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    public class WebRestRouteHandlerTests
    {
        private class FakeRequest : HttpRequestBase
        {
            private readonly string rawUrl;
            public FakeRequest(string rawUrl) { this.rawUrl = rawUrl; }
            public override string RawUrl { get { return rawUrl; } }
            public override string ApplicationPath { get { return "/"; } }
        }

        private class FakeContext : HttpContextBase
        {
            private readonly HttpRequestBase request;
            private readonly Hashtable items = new Hashtable();
            public FakeContext(string rawUrl) { request = new FakeRequest(rawUrl); }
            public override HttpRequestBase Request { get { return request; } }
            public override IDictionary Items { get { return items; } }
        }

        private static object CallPrivate(string name, params object[] args)
        {
            // Looks up a non-public instance method by name and invokes it on a new handler, so a
            // renamed method makes GetMethod return null and this call throw.
            return typeof(WebRestRouteHandler).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new WebRestRouteHandler(), args);
        }

        private static string Substitute(string rawUrl, object values)
        {
            RouteData routeData = new RouteData();
            foreach (var pair in new RouteValueDictionary(values))
                routeData.Values.Add(pair.Key, pair.Value);
            return (string)CallPrivate("GetSubstitutedVirtualPath", new RequestContext(new FakeContext(rawUrl), routeData));
        }

        [Fact]
        public void RestPathIsBuiltFromNamespaceClassAndQueryValues()
        {
            // A namespace value wins over ns tokens; what follows the class token stays as the query.
            Assert.Equal("~/Shop/Api/Orders.rest?method=Get&id=5",
                Substitute("/orders/5", new { @namespace = "Shop.Api", ns0 = "Other", @class = "Orders", method = "Get", id = "5" }));
            // Without it, ns0, ns1, ... form the path up to the first missing token.
            Assert.Equal("~/Shop/Api/Orders.rest?id=5",
                Substitute("/orders/5", new { ns0 = "Shop", ns1 = "Api", ns3 = "Skipped", @class = "Orders", id = "5" }));
            // When the class token comes last, the method still leads the query and nothing else is repeated.
            Assert.Equal("~/Shop/Api/Orders.rest?method=Get",
                Substitute("/orders/5/Get", new { id = "5", method = "Get", @namespace = "Shop.Api", @class = "Orders" }));

            // a=b=c splits at the first equals sign only, so a maps to b=c. A key without an
            // equals sign is stored as the value of the null key, and x= gives an empty string.
            NameValueCollection parsed = (NameValueCollection)CallPrivate("ParseQueryString", "a=b=c&flag&x=");
            Assert.Equal("b=c", parsed["a"]);
            Assert.Equal("flag", parsed[null]);
            Assert.Equal("", parsed["x"]);
        }
    
        [Fact]
        public void RegisterTypeRoutesAddsEachRouteOnceAndOnlyForServices()
        {
            // Counts are taken relative to the starting count because RouteTable.Routes is static
            // and shared with everything else in the process.
            int before = RouteTable.Routes.Count;
            // Shop must add four routes, and registering it a second time must add none.
            WebRestClient.RegisterTypeRoutes(typeof(Example.Services.Shop));
            Assert.Equal(before + 4, RouteTable.Routes.Count);
            WebRestClient.RegisterTypeRoutes(typeof(Example.Services.Shop));
            Assert.Equal(before + 4, RouteTable.Routes.Count);

            // A type that is not a service must throw WebRestException.
            Assert.Throws<WebRestException>(() => WebRestClient.RegisterTypeRoutes(typeof(string)));
        }
    }
}
