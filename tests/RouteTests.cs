/*
 * Checks the Shop service's routes through the shared example host, with each call on a fresh
 * client that has no cookies. Body asserts a 200 before it returns the text, so a missing route
 * fails at the status check and not at the content check.
 */
using System.Net;
using System.Net.Http;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    /// <summary>
    /// Calls the routes that the example's Global.asax registers for its Shop service.
    /// </summary>
    [Collection("Example")]
    public class RouteTests
    {
        private readonly ExampleHost host;

        public RouteTests(ExampleHost host)
        {
            this.host = host;
        }

        private HttpResponseMessage Send(HttpMethod method, string path)
        {
            return host.Send(method, path);
        }

        private string Body(HttpMethod method, string path)
        {
            HttpResponseMessage response = Send(method, path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// The id comes from the URL segment and currency from the query string; without a currency
        /// the answer reads EUR.
        /// </summary>
        [Fact]
        public void ClassRouteBoundToMethodPassesUrlAndQueryValues()
        {
            Assert.Equal("Order 5 in EUR", Body(HttpMethod.Get, "/orders/5"));
            Assert.Equal("Order 6 in USD", Body(HttpMethod.Get, "/orders/6?currency=USD"));
        }

        [Fact]
        public void MethodRouteReachesItsMethod()
        {
            Assert.Equal("Hello, Ann", Body(HttpMethod.Get, "/greet/Ann"));
            // The encoded space in Ann%20Lee reaches the method as a real space.
            Assert.Equal("Hello, Ann Lee", Body(HttpMethod.Get, "/greet/Ann%20Lee"));
        }

        [Fact]
        public void ClassRouteWithoutMethodAnswersThroughDefaultHttpGet()
        {
            Assert.Equal("Welcome to the shop", Body(HttpMethod.Get, "/shop"));
        }

        /// <summary>
        /// GET on the POST-only path answers 404, not 405, so a verb outside the route's list
        /// leaves the route unmatched.
        /// </summary>
        [Fact]
        public void RouteLimitedByHttpMethodsRefusesOtherVerbs()
        {
            Assert.Equal("Added tea", Body(HttpMethod.Post, "/basket/tea"));
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, "/basket/tea").StatusCode);
        }
    }
}
