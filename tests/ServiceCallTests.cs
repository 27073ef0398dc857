using System.Net;
using System.Net.Http;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    [Collection("Example")]
    public class ServiceCallTests
    {
        private readonly ExampleHost host;

        public ServiceCallTests(ExampleHost host)
        {
            this.host = host;
        }

        private HttpResponseMessage Get(string path)
        {
            using (HttpClient client = host.NewClient())
                return client.GetAsync(host.BaseUrl + path).Result;
        }

        [Fact]
        public void CallByNameBindsArguments()
        {
            HttpResponseMessage response = Get("/Example/Services/Calculator.rest?Add&a=2&b=40");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("42", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void BareCallReachesDefaultHttpGetMethod()
        {
            HttpResponseMessage response = Get("/Example/Services/Calculator.rest");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Hello from Calculator", response.Content.ReadAsStringAsync().Result);
        }
    }
}
