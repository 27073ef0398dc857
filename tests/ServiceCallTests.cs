/*
 * Exercises the example's Calculator, Binding and Results services and a configured alias through
 * .rest URLs. The calls cover method choice, argument binding from query, form and body, result
 * writing, templates, files, errors, session and cache headers. Most calls go through Body, which
 * requires a 200 and returns the text. Calls that expect another status or need headers use Send
 * directly. Every call without a client gets a new one, so only SessionKeepsStateAcrossCalls
 * carries cookies from one request to the next.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    /// <summary>
    /// Calls the started example through .rest URLs, as a site's clients would.
    /// </summary>
    [Collection("Example")]
    public class ServiceCallTests
    {
        /// <summary>
        /// Virtual folder of the example's service files. The alias test uses its own path instead
        /// of this one.
        /// </summary>
        private const string Services = "/Example/Services/";
        private readonly ExampleHost host;

        public ServiceCallTests(ExampleHost host)
        {
            this.host = host;
        }

        private HttpResponseMessage Send(HttpMethod method, string path, HttpContent content = null, HttpClient client = null)
        {
            return host.Send(method, path, content, client);
        }

        private string Body(HttpMethod method, string path, HttpContent content = null)
        {
            HttpResponseMessage response = Send(method, path, content);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private static HttpContent Text(string text, string contentType)
        {
            // The text is encoded as UTF-8 under the given media type, so the non-ASCII items
            // below test the server's decoding while ExampleHost runs it in an ASCII locale.
            return new StringContent(text, Encoding.UTF8, contentType);
        }

        private static HttpContent Form(string form)
        {
            return Text(form, "application/x-www-form-urlencoded");
        }

        /// <summary>
        /// The method is taken from the first bare query key or from a method= key, in any letter
        /// case, and the service file name also matches in any case. Extra path after .rest is
        /// ignored, and an unknown method answers 404.
        /// </summary>
        [Fact]
        public void CallByNameBindsArguments()
        {
            Assert.Equal("42", Body(HttpMethod.Get, Services + "Calculator.rest?Add&a=2&b=40"));
            Assert.Equal("5", Body(HttpMethod.Get, Services + "Calculator.rest?method=Add&a=2&b=3"));
            Assert.Equal("7", Body(HttpMethod.Get, Services + "calculator.rest?aDD&a=3&b=4"));
            Assert.Equal("42", Body(HttpMethod.Get, Services + "Calculator.rest/extra?Add&a=2&b=40"));
            Assert.Equal(HttpStatusCode.NotFound, Send(HttpMethod.Get, Services + "Calculator.rest?Subtract&a=1").StatusCode);
        }

        /// <summary>
        /// Without a method name, the service answers through its default method for the request
        /// verb, so GET and POST reach different methods.
        /// </summary>
        [Fact]
        public void BareCallReachesDefaultMethodOfItsVerb()
        {
            Assert.Equal("Hello from Calculator", Body(HttpMethod.Get, Services + "Calculator.rest"));
            Assert.Equal("Posted to Calculator", Body(HttpMethod.Post, Services + "Calculator.rest"));
        }

        [Fact]
        public void ConfiguredAliasReachesItsClass()
        {
            Assert.Equal("3", Body(HttpMethod.Get, "/Demo/Calc.rest?Add&a=1&b=2"));
        }

        /// <summary>
        /// Values bind by parameter name from the query on GET and from the form body on POST.
        /// Repeated ids build the list 1,2, a missing ids prints as empty, and a missing note
        /// prints none. A missing count answers 500 with a message that names it.
        /// </summary>
        [Fact]
        public void ArgumentsBindFromQueryStringAndForm()
        {
            Assert.Equal("count=3 ratio=1.5 flag=True when=2026-12-13 color=Blue ids=1,2 note=none",
                Body(HttpMethod.Get, Services + "Binding.rest?Describe&count=3&ratio=1.5&flag=true&when=2026-12-13&color=Blue&ids=1&ids=2"));
            Assert.Equal("count=4 ratio=0.25 flag=False when=2025-01-02 color=Green ids=5 note=hi",
                Body(HttpMethod.Post, Services + "Binding.rest?Describe",
                    Form("count=4&ratio=0.25&flag=false&when=2025-01-02&color=Green&ids=5&note=hi")));
            Assert.Equal("count=3 ratio=1.5 flag=True when=2026-12-13 color=Blue ids= note=none",
                Body(HttpMethod.Get, Services + "Binding.rest?Describe&count=3&ratio=1.5&flag=true&when=2026-12-13&color=Blue"));

            HttpResponseMessage missing = Send(HttpMethod.Get, Services + "Binding.rest?Describe&ratio=1&flag=true&when=2026-01-01&color=Red&ids=1");
            Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
            Assert.Contains("Parameter count is missing.", missing.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The body is converted according to each method's hint. It can be JSON with capitalised
        /// names, JSON with lower-case names for ContractOrder, or XML sent as text/xml or as a
        /// URL-encoded form field named order. AnyOrder takes either JSON or XML by content type.
        /// The é cases check UTF-8 decoding of JSON and of form-escaped XML. Plain text binds to
        /// Shout and Square, and seven raw bytes posted to Measure answer 7.
        /// </summary>
        [Fact]
        public void BodyParameterFollowsConversionHint()
        {
            string binding = Services + "Binding.rest?";
            Assert.Equal("2 x tea", Body(HttpMethod.Post, binding + "JsonOrder", Text("{\"Item\":\"tea\",\"Quantity\":2}", "application/json")));
            Assert.Equal("3 x tea", Body(HttpMethod.Post, binding + "ContractOrder", Text("{\"item\":\"tea\",\"quantity\":3}", "application/json")));
            Assert.Equal("3 x th\u00e9", Body(HttpMethod.Post, binding + "ContractOrder", Text("{\"item\":\"th\u00e9\",\"quantity\":3}", "application/json")));
            Assert.Equal("4 x tea", Body(HttpMethod.Post, binding + "XmlOrder", Text("<Order><Item>tea</Item><Quantity>4</Quantity></Order>", "text/xml")));
            Assert.Equal("4 x th\u00e9", Body(HttpMethod.Post, binding + "XmlOrder", Form("order=" + Uri.EscapeDataString("<Order><Item>th\u00e9</Item><Quantity>4</Quantity></Order>"))));
            Assert.Equal("5 x tea", Body(HttpMethod.Post, binding + "AnyOrder", Text("<Order><Item>tea</Item><Quantity>5</Quantity></Order>", "text/xml")));
            Assert.Equal("6 x tea", Body(HttpMethod.Post, binding + "AnyOrder", Text("{\"Item\":\"tea\",\"Quantity\":6}", "application/json")));
            Assert.Equal("QUIET", Body(HttpMethod.Post, binding + "Shout", Text("quiet", "text/plain")));
            Assert.Equal("7", Body(HttpMethod.Post, binding + "Measure", new ByteArrayContent(new byte[] { 0, 1, 2, 3, 4, 5, 255 })));
            Assert.Equal("49", Body(HttpMethod.Post, binding + "Square", Text("7", "text/plain")));
        }

        [Fact]
        public void FormOrQueryVarsFillsAClass()
        {
            // The form keys full_name, Age and Tags fill one object, and the repeated Tags come
            // back in order as [a,b].
            Assert.Equal("Ann, 30, [a,b]", Body(HttpMethod.Post, Services + "Binding.rest?Register", Form("full_name=Ann&Age=30&Tags=a&Tags=b")));

            // Without Age, the call answers 500 with a message naming the missing property.
            HttpResponseMessage missing = Send(HttpMethod.Post, Services + "Binding.rest?Register", Form("full_name=Ann"));
            Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
            Assert.Contains("Property Age is missing.", missing.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// A plain value is written as text/html. JSON keeps the member-name case of its type, as
        /// Json and ContractJson show, and an XML result is text/xml and contains an Order element.
        /// </summary>
        [Fact]
        public void ResultIsWrittenByContentType()
        {
            HttpResponseMessage text = Send(HttpMethod.Get, Services + "Calculator.rest?Add&a=1&b=1");
            Assert.Equal("text/html", text.Content.Headers.ContentType.MediaType);

            HttpResponseMessage json = Send(HttpMethod.Get, Services + "Results.rest?Json");
            Assert.Equal("application/json", json.Content.Headers.ContentType.MediaType);
            Assert.Equal("{\"Item\":\"tea\",\"Quantity\":2}", json.Content.ReadAsStringAsync().Result);
            Assert.Equal("{\"item\":\"tea\",\"quantity\":2}", Body(HttpMethod.Get, Services + "Results.rest?ContractJson"));

            HttpResponseMessage xml = Send(HttpMethod.Get, Services + "Results.rest?Xml");
            Assert.Equal("text/xml", xml.Content.Headers.ContentType.MediaType);
            Assert.Contains("<Order>", xml.Content.ReadAsStringAsync().Result);
            Assert.Contains("<Quantity>2</Quantity>", xml.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void TemplatedResultRendersItsTemplate()
        {
            // Trim drops whitespace the template renders around its markup, so only the paragraph
            // is compared.
            Assert.Equal("<p>Welcome, Ann! Restful call: True</p>", Body(HttpMethod.Get, Services + "Results.rest?Greeting&name=Ann").Trim());
        }

        /// <summary>
        /// The file keeps its text/plain type, is sent as an attachment named notes.txt, and
        /// arrives unchanged with its final newline.
        /// </summary>
        [Fact]
        public void StaticFileResultSendsFileWithItsHeaders()
        {
            HttpResponseMessage response = Send(HttpMethod.Get, Services + "Results.rest?Download");
            Assert.Equal("text/plain", response.Content.Headers.ContentType.MediaType);
            Assert.Equal("attachment; filename=notes.txt", string.Join(",", response.Content.Headers.GetValues("Content-Disposition")));
            Assert.Equal("Notes sent as a file.\n", response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Each failure body is compared exactly, so it must hold only the message. Fail answers
        /// 500, and dividing by zero answers 400, so a method's failure can carry its own status. A
        /// method whose parameters cannot be read answers a fixed message that names the method.
        /// </summary>
        [Fact]
        public void ExceptionAnswersItsStatusAndMessageOnly()
        {
            HttpResponseMessage failed = Send(HttpMethod.Get, Services + "Calculator.rest?Fail");
            Assert.Equal(HttpStatusCode.InternalServerError, failed.StatusCode);
            Assert.Equal("Calculator failed on purpose", failed.Content.ReadAsStringAsync().Result);

            HttpResponseMessage badRequest = Send(HttpMethod.Get, Services + "Calculator.rest?Divide&a=1&b=0");
            Assert.Equal(HttpStatusCode.BadRequest, badRequest.StatusCode);
            Assert.Equal("Cannot divide by zero", badRequest.Content.ReadAsStringAsync().Result);

            HttpResponseMessage unbound = Send(HttpMethod.Get, Services + "Binding.rest?Unbound&order=x");
            Assert.Equal(HttpStatusCode.InternalServerError, unbound.StatusCode);
            Assert.Equal("The parameters of method Unbound cannot be read from this request.", unbound.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void SessionKeepsStateAcrossCalls()
        {
            // One client carries the session cookie, so the count goes from 1 to 2 and Visits
            // reads the stored 2.
            using (HttpClient client = host.NewClient())
            {
                Assert.Equal("1", Send(HttpMethod.Get, Services + "Results.rest?CountVisit", null, client).Content.ReadAsStringAsync().Result);
                Assert.Equal("2", Send(HttpMethod.Get, Services + "Results.rest?CountVisit", null, client).Content.ReadAsStringAsync().Result);
                Assert.Equal("2", Send(HttpMethod.Get, Services + "Results.rest?Visits", null, client).Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Cached must send public with a max-age of 60 seconds and an Expires about a minute
        /// ahead. Methods without caching must answer no-cache.
        /// </summary>
        [Fact]
        public void OutputCacheHeadersFollowCacheAttribute()
        {
            HttpResponseMessage cached = Send(HttpMethod.Get, Services + "Results.rest?Cached");
            Assert.True(cached.Headers.CacheControl.Public);
            Assert.Equal(TimeSpan.FromSeconds(60), cached.Headers.CacheControl.MaxAge);
            // The 30 to 61 second range leaves room for the time between the server writing the
            // header and this check.
            Assert.InRange(cached.Content.Headers.Expires.Value - DateTimeOffset.UtcNow, TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(61));

            HttpResponseMessage uncached = Send(HttpMethod.Get, Services + "Calculator.rest?Add&a=1&b=1");
            Assert.True(uncached.Headers.CacheControl.NoCache);
        }
    }
}
