/*
 * Tests run against the example site in ExampleHost, shared through the Example collection. One
 * drives Default.aspx in headless Chromium and checks the DOM that its proxy calls produce. The
 * others send HTTP requests or call code directly to check culture-independent call strings, proxy
 * rendering, the help and metadata services, and the metadata switch.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Web;
using Web.Enhancements.Rest.Help;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    /// <summary>
    /// The JavaScript client in a browser, and the built-in services behind it.
    /// </summary>
    [Collection("Example")]
    public class ClientTests
    {
        private readonly ExampleHost host;

        /// <summary>
        /// xUnit injects the collection's shared host, so every test talks to one running site.
        /// </summary>
        public ClientTests(ExampleHost host)
        {
            this.host = host;
        }

        private HttpResponseMessage Get(string path)
        {
            return host.Send(HttpMethod.Get, path);
        }

        private static string RenderClassUrl(Type type)
        {
            // typeName is the UTF-8 assembly-qualified name in Base64, URL-encoded because Base64
            // may hold +, / and =.
            return "/base.WebRestExplorer.rest?RenderClass&typeName=" +
                HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(type.AssemblyQualifiedName)));
        }

        [Fact]
        public void PageCallsProxiesInBrowser()
        {
            // A fresh profile per run keeps Chromium from reusing earlier state; the finally block
            // deletes it.
            string profile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(profile);
            try
            {
                // The virtual time budget gives the page's scripts 10 seconds of virtual time
                // before --dump-dom prints the DOM to standard output.
                ProcessStartInfo start = new ProcessStartInfo("chromium",
                    "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
                    "--disable-component-update --disable-sync --user-data-dir=" + profile +
                    " --virtual-time-budget=10000 --dump-dom " + host.BaseUrl + "/Default.aspx")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (Process chromium = Process.Start(start))
                {
                    // Standard error is drained asynchronously, so a full error pipe cannot stall
                    // Chromium while standard output is read to the end.
                    chromium.ErrorDataReceived += (sender, e) => { };
                    chromium.BeginErrorReadLine();
                    string dom = chromium.StandardOutput.ReadToEnd();
                    // Waits at most 120000 ms, two minutes, for the browser to exit.
                    Assert.True(chromium.WaitForExit(120000));

                    Assert.Contains("<span id=\"sum\">42</span>", dom);
                    Assert.Contains("<span id=\"greeting\">Hello from Calculator</span>", dom);
                    // The span holds the exception's message, which WebRestHandler writes as the
                    // response body.
                    Assert.Contains("<span id=\"error\">Calculator failed on purpose</span>", dom);
                    Assert.Contains("<span id=\"quotient\">42</span>", dom);
                    // Divide's proxy records the click position, so 55,66 shows that the page's
                    // click reached it.
                    Assert.Contains("<span id=\"position\">55,66</span>", dom);
                    // Ampersands appear as &amp; because the dumped DOM escapes them in
                    // attributes; both link forms use the Demo/Calc alias.
                    Assert.Contains("href=\"/Demo/Calc.rest?Add&amp;a=2&amp;b=3\"", dom);
                    Assert.Contains("href=\"javascript:Demo.Calc.Add(4,5);\"", dom);
                    Assert.Contains("href=\"/Demo/Calc.rest?Add&amp;a=6&amp;b=7\"", dom);
                    Assert.Contains("href=\"javascript:Demo.Calc.Add(8,9);\"", dom);
                }
            }
            finally
            {
                Directory.Delete(profile, true);
            }
        }

        [Fact]
        public void CallStringsKeepArgumentsUnderADecimalCommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as 1,5, so the asserts show that call strings ignore the current
            // culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("Example.Services.Binding.Describe(3,1.5,true);",
                    WebRestClient.GetJSClientFunctionCallUnwrapped(typeof(Example.Services.Binding), "Describe", 3, 1.5, true));

                // GetUrlFunctionCall's query, from its formatter, which needs no page around it.
                Type formatterType = typeof(WebRestClient).Assembly.GetType("Web.Enhancements.Rest.ParameterUrlFormatter");
                // The formatter is looked up by name and called through reflection.
                object formatter = formatterType.GetMethod("CreateInstance").Invoke(null, new object[] { typeof(Example.Services.Binding).GetMethod("Describe") });
                string query = (string)formatterType.GetMethod("FormatParameters").Invoke(formatter,
                    new object[] { new object[] { 3, 1.5, true, "2026-12-13", Example.Services.Color.Blue, 7, "hi" } });
                // The server's invariant output closes the round trip: 1.5 stays 1.5 and the
                // one-element ids prints as 7.
                Assert.Equal("count=3 ratio=1.5 flag=True when=2026-12-13 color=Blue ids=7 note=hi",
                    Get("/Example/Services/Binding.rest?Describe&" + query).Content.ReadAsStringAsync().Result);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RenderClassAnswersProxyOfServicesOnly()
        {
            HttpResponseMessage proxy = Get(RenderClassUrl(typeof(Example.Services.Calculator)));
            Assert.Equal(HttpStatusCode.OK, proxy.StatusCode);
            Assert.Equal("application/x-javascript", proxy.Content.Headers.ContentType.MediaType);
            Assert.True(proxy.Headers.CacheControl.Public);
            // 86400 seconds is one day of public caching for the proxy script.
            Assert.Equal(TimeSpan.FromSeconds(86400), proxy.Headers.CacheControl.MaxAge);
            string script = proxy.Content.ReadAsStringAsync().Result;
            // The alias Demo.Calc becomes a registered namespace plus an object named after the
            // class.
            Assert.Contains("webRestExplorer.registerNS('Demo');\nDemo.Calc = function Calculator() {};", script);
            // Each proxy takes the method's parameters plus a trailing dynamicCallback.
            Assert.Contains("Demo.Calc.Add = function Add(a,b,dynamicCallback) {", script);

            HttpResponseMessage refused = Get(RenderClassUrl(typeof(string)));
            // string is not a service type, and the refusal comes back as 500 with its message
            // first.
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.StartsWith("Invalid class type: System.String", refused.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void HelpAnswersLicenceNotice()
        {
            HttpResponseMessage response = Get("/base.help.rest?GetLicenseInfo");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("No licence terms ship with this source. All rights stay with its authors.", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void MetadataListsClassesAndMethodsWhileAllowed()
        {
            // No method is named, so the DefaultHttpGet method GetMetadata answers.
            HttpResponseMessage response = Get("/base.metadata.rest");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string page = response.Content.ReadAsStringAsync().Result;
            Assert.Contains("<title>Index of Restful methods", page);
            Assert.Contains("<li>Demo.Calc (Example.Services.Calculator)", page);
            // Parameter types show by short name and the link carries no arguments.
            Assert.Contains("<li>Add(Int32 a, Int32 b): <a href=\"/Demo/Calc.rest?Add\">/Demo/Calc.rest?Add</a></li>", page);
        }

        [Fact]
        public void MetadataIsRefusedWhileConfigurationDoesNotAllowIt()
        {
            // Called with no request around it: the configuration check comes first, so the method
            // throws before touching HttpContext.
            WebRestException refused = Assert.Throws<WebRestException>(() => new MetadataExplorer().GetMetadata());
            Assert.Equal("Cannot expose this service because configuration does not allow it.", refused.Message);
        }
    }
}
