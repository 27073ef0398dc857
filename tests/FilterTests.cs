/*
 * Drives the example's Guarded and Traced services through the shared ExampleHost and checks each
 * expectation twice, once through the .rest URL that names the method in its query string and once
 * through the route form. Signed-in state lives in the cookie container of the HttpClient that ran
 * SignIn, so each user's checks reuse that client; anonymous checks use a fresh client with no
 * cookies. Allowed calls must answer 200 with an exact body. Refused calls must answer a given
 * status with a message contained in the body.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    /// <summary>
    /// Calls the example's filtered methods, each through its .rest URL and through its route.
    /// </summary>
    [Collection("Example")]
    public class FilterTests
    {
        /// <summary>
        /// Shared by every test class in the Example collection, so the example process is started
        /// once for all of them and not once per test.
        /// </summary>
        private readonly ExampleHost host;

        public FilterTests(ExampleHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Yields two URLs for the same call. For Guarded, Staff and a=1 these are
        /// /Example/Services/Guarded.rest?Staff&amp;a=1 and /guarded/Staff?a=1. With an empty
        /// query, the .rest URL ends with the method name and the route URL has no question mark.
        /// Only the service name is lowercased, so the method segment keeps its case.
        /// </summary>
        private static IEnumerable<string> Urls(string service, string method, string query = "")
        {
            yield return "/Example/Services/" + service + ".rest?" + method + (query.Length > 0 ? "&" + query : "");
            yield return "/" + service.ToLowerInvariant() + "/" + method + (query.Length > 0 ? "?" + query : "");
        }

        private HttpResponseMessage Send(HttpClient client, HttpMethod verb, string path)
        {
            // Passing the client makes ExampleHost reuse it and not dispose it, so cookies set by
            // earlier calls on that client go with this request.
            return host.Send(verb, path, null, client);
        }

        /// <summary>
        /// Returns a client whose cookie container holds what SignIn set, and the caller disposes
        /// it. The assertion stops the test when signing in does not answer 200, so a later refusal
        /// cannot come from a failed sign-in.
        /// </summary>
        private HttpClient SignedIn(string user)
        {
            HttpClient client = host.NewClient();
            Assert.Equal(HttpStatusCode.OK, Send(client, HttpMethod.Get, "/Example/Services/Guarded.rest?SignIn&user=" + user).StatusCode);
            return client;
        }

        /// <summary>
        /// Asserts a 200 and the same exact body for both URL forms, so a method that works through
        /// only one of them fails the test.
        /// </summary>
        private void AssertAnswer(HttpClient client, string method, string query, string expected)
        {
            foreach (string url in Urls("Guarded", method, query))
            {
                HttpResponseMessage response = Send(client, HttpMethod.Get, url);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal(expected, response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// The status is compared exactly, but the message is only checked with Contains because
        /// the refusal text sits inside a larger error body.
        /// </summary>
        private void AssertRefused(HttpClient client, HttpMethod verb, string method, string query, HttpStatusCode status, string message)
        {
            foreach (string url in Urls("Guarded", method, query))
            {
                HttpResponseMessage response = Send(client, verb, url);
                Assert.Equal(status, response.StatusCode);
                Assert.Contains(message, response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Anyone answers without a sign-in, and ann passes Members, Staff and Admins. BOB, signed
        /// in with capitals, still passes Staff, and each answer echoes the name as it was given at
        /// sign-in.
        /// </summary>
        [Fact]
        public void AuthorizeLetsSignedInUsersThroughByNameAndRole()
        {
            using (HttpClient anonymous = host.NewClient())
                AssertAnswer(anonymous, "Anyone", "", "Anyone");
            using (HttpClient ann = SignedIn("ann"))
            {
                AssertAnswer(ann, "Members", "", "Members: ann");
                AssertAnswer(ann, "Staff", "", "Staff: ann");
                AssertAnswer(ann, "Admins", "", "Admins: ann");
            }
            using (HttpClient bob = SignedIn("BOB"))
                AssertAnswer(bob, "Staff", "", "Staff: BOB");
        }

        /// <summary>
        /// RawEcho accepts the same encoded script tag that Echo refuses in FiltersRefuseCalls, and
        /// the tag comes back with its angle brackets HTML-encoded.
        /// </summary>
        [Fact]
        public void FiltersSwitchedOffLetCallsThrough()
        {
            using (HttpClient client = host.NewClient())
            {
                AssertAnswer(client, "Plain", "", "Plain");
                AssertAnswer(client, "RawEcho", "text=%3Cscript%3E", "&lt;script&gt;");
            }
        }

        /// <summary>
        /// Every refusal here is expected as a 500 carrying its filter's message: Members without a
        /// sign-in, Secure over plain http, a script tag in the Echo query, carl for Staff and bob
        /// for Admins.
        /// </summary>
        [Fact]
        public void FiltersRefuseCalls()
        {
            const string authorizationFailed = "Authorization of the requested method was not successful.";
            using (HttpClient anonymous = host.NewClient())
            {
                AssertRefused(anonymous, HttpMethod.Get, "Members", "", HttpStatusCode.InternalServerError, authorizationFailed);
                AssertRefused(anonymous, HttpMethod.Get, "Secure", "", HttpStatusCode.InternalServerError,
                    "This service does not allow non-secure calls. Please use https protocol.");
                AssertRefused(anonymous, HttpMethod.Get, "Echo", "text=%3Cscript%3E", HttpStatusCode.InternalServerError,
                    "A potentially dangerous Request.QueryString value was detected");
            }
            using (HttpClient carl = SignedIn("carl"))
                AssertRefused(carl, HttpMethod.Get, "Staff", "", HttpStatusCode.InternalServerError, authorizationFailed);
            using (HttpClient bob = SignedIn("bob"))
                AssertRefused(bob, HttpMethod.Get, "Admins", "", HttpStatusCode.InternalServerError, authorizationFailed);
        }

        [Fact]
        public void WebMethodFilterAllowsOnlyItsVerbs()
        {
            // Lists the verbs each Guarded method accepts. Every verb in messages that is not
            // listed for a method must be refused by it.
            var allowed = new Dictionary<string, string[]>
            {
                { "GetOnly", new[] { "GET" } },
                { "PostOnly", new[] { "POST" } },
                { "GetOrPost", new[] { "GET", "POST" } },
                { "PutOnly", new[] { "PUT" } },
                { "DeleteOnly", new[] { "DELETE" } }
            };
            // Holds the expected refusal text for each verb. PATCH gets a generic message without
            // a verb name, unlike the four verbs that are named.
            var messages = new Dictionary<string, string>
            {
                { "GET", "HTTP GET method not allowed to the requested url." },
                { "POST", "HTTP POST method not allowed to the requested url." },
                { "PUT", "HTTP PUT method not allowed to the requested url." },
                { "DELETE", "HTTP DELETE method not allowed to the requested url." },
                { "PATCH", "HTTP method not allowed." }
            };
            using (HttpClient client = host.NewClient())
            {
                foreach (var method in allowed)
                {
                    foreach (string verb in messages.Keys)
                    {
                        // For an allowed verb, only the body is compared with the method name; the
                        // status is not checked.
                        if (System.Array.IndexOf(method.Value, verb) >= 0)
                        {
                            foreach (string url in Urls("Guarded", method.Key))
                                Assert.Equal(method.Key, Send(client, new HttpMethod(verb), url).Content.ReadAsStringAsync().Result);
                        }
                        else
                        {
                            // A refused verb must answer 405 with that verb's message. PATCH is in
                            // no allowed list, so all five methods must refuse it.
                            AssertRefused(client, new HttpMethod(verb), method.Key, "", (HttpStatusCode)405, messages[verb]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Traced answers with the trace its own filter recorded: one step before the handler is
        /// created, one before the call, then one after the call with its result. The middle step
        /// names four filters in a fixed order, so changing how filters are ordered fails this
        /// test.
        /// </summary>
        [Fact]
        public void OwnFilterRunsAroundCallInOrder()
        {
            using (HttpClient client = host.NewClient())
            {
                foreach (string url in Urls("Traced", "Run"))
                {
                    Assert.Equal("BeforeHandlerCreated > BeforeMethodCall(AuthorizeFilter,TraceFilter,RequiresSslFilter,ValidateRequestFilter) > AfterMethodCall(result)",
                        Send(client, HttpMethod.Get, url).Content.ReadAsStringAsync().Result);
                }
            }
        }
    }
}
