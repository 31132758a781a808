using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using midaLio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test runs against the licence server stand-in, which refuses, with the log captured; it
    /// ends by disposing the licence service, so that the next test's service asks the server again.
    /// </summary>
    public abstract class RefusedLicenceTest : IDisposable
    {
        private static readonly string ServerUrl = StartServer();
        private readonly TextWriter console = Console.Out;
        protected readonly StringWriter Output = new StringWriter();

        protected RefusedLicenceTest()
        {
            Environment.SetEnvironmentVariable("MIDALIO_LICENCE_SERVER", ServerUrl);
            Console.SetOut(Output);
        }

        private static string StartServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port;
            LicenceServer.Program.Start(url);
            return url;
        }

        public void Dispose()
        {
            Console.SetOut(console);
            LicenceService.GetInstance().Dispose();
        }
    }
}
