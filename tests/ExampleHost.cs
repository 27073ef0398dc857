using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Web.Enhancements.Rest.Tests
{
    /// <summary>
    /// Starts the example through its start script on a free port, waits for its first answer
    /// and stops it by process id when the tests end.
    /// </summary>
    public class ExampleHost : IDisposable
    {
        private readonly Process script;

        public string BaseUrl { get; private set; }

        public ExampleHost()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "example", "run.sh")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));

            int port = FreePortPair();
            BaseUrl = "http://127.0.0.1:" + port;
            ProcessStartInfo start = new ProcessStartInfo("bash", "example/run.sh " + port)
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            // The POSIX locale of a server that sets none, where Mono's default code page is ASCII.
            start.EnvironmentVariables["LANG"] = "C";
            start.EnvironmentVariables.Remove("LC_ALL");
            start.EnvironmentVariables.Remove("LC_CTYPE");
            script = Process.Start(start);

            DateTime deadline = DateTime.Now.AddSeconds(180);
            while (true)
            {
                try
                {
                    using (HttpClient client = NewClient())
                    {
                        if (client.GetAsync(BaseUrl + "/Example/Services/Calculator.rest").Result.StatusCode == HttpStatusCode.OK)
                            return;
                    }
                }
                catch (AggregateException)
                {
                }
                if (DateTime.Now > deadline)
                    throw new TimeoutException("The example did not answer.");
                Thread.Sleep(500);
            }
        }

        public HttpClient NewClient()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
            {
                Timeout = TimeSpan.FromSeconds(120)
            };
        }

        /// <summary>
        /// Sends one request to the example, on the given client (to keep its cookies) or on a new one.
        /// </summary>
        public HttpResponseMessage Send(HttpMethod method, string path, HttpContent content = null, HttpClient client = null)
        {
            HttpClient used = client ?? NewClient();
            try
            {
                return used.SendAsync(new HttpRequestMessage(method, BaseUrl + path) { Content = content }).Result;
            }
            finally
            {
                if (client == null)
                    used.Dispose();
            }
        }

        /// <summary>
        /// nginx takes the port and FastCGI the one after it, so both must be free.
        /// </summary>
        private static int FreePortPair()
        {
            while (true)
            {
                TcpListener first = new TcpListener(IPAddress.Loopback, 0);
                first.Start();
                int port = ((IPEndPoint)first.LocalEndpoint).Port;
                try
                {
                    TcpListener second = new TcpListener(IPAddress.Loopback, port + 1);
                    second.Start();
                    second.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    first.Stop();
                }
            }
        }

        public void Dispose()
        {
            Process.Start("kill", script.Id.ToString()).WaitForExit();
            script.WaitForExit(30000);
        }
    }

    [CollectionDefinition("Example")]
    public class ExampleCollection : ICollectionFixture<ExampleHost>
    {
    }
}
