using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using WeltaLin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorroLor.Tests
{
    /// <summary>
    /// Starts the stand-in fax service on a free port of 127.0.0.1, with a fresh copy of its data,
    /// and points the program's ApiClient at it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public string Url { get; private set; }
        public string DataDir { get; private set; }
        private HttpListener listener;

        public ServiceFixture()
        {
            Environment.SetEnvironmentVariable("TMP", Path.GetTempPath());
            // strings cached by an earlier run of the program would hide the program's own
            System.IO.File.Delete(fax.Ui.frmContainer.PathDir + "\\en.xml");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            DataDir = Path.Combine(Path.GetTempPath(), "dorrolor-test-" + Guid.NewGuid().ToString("N"));
            listener = FaxService.Service.Start(port.ToString(), DataDir);
            Url = "http://127.0.0.1:" + port + "/";
            ApiClient.Init("test-app", "test-secret", Url);
        }

        public void Dispose()
        {
            listener.Stop();
            Directory.Delete(DataDir, true);
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
