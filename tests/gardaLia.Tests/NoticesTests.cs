using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using gardaLia.Engine;
using gardaLia.ViewModels.DebugVM;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>Notices, desktop and debug jobs, as far as they run off WPF.</summary>
    [Collection("Engine")]
    public class NoticesTests
    {
        /// <summary>Points Core's service address at this machine and drops the engine's Core link while it runs.</summary>
        private static async Task<bool> IsCoreOnlineAt(string url)
        {
            EngineTests.StartEngine();
            string oldUrl = PropertyManager.CoreServiceUrl1.Value;
            bool oldConnected = ConferenceManager.IsCoreConnected;
            try
            {
                PropertyManager.CoreServiceUrl1.Value = url;
                ConferenceManager.IsCoreConnected = false;
                return await new CoreRequest().IsCoreOnline();
            }
            finally
            {
                PropertyManager.CoreServiceUrl1.Value = oldUrl;
                ConferenceManager.IsCoreConnected = oldConnected;
            }
        }

        [Fact]
        public async Task CoreIsOnlineWhenItsServiceAddressAnswers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task answer = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                await stream.ReadAsync(new byte[4096]);
                byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(reply);
            });
            try
            {
                Assert.True(await IsCoreOnlineAt("http://127.0.0.1:" + port + "/core"));
                await answer;
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public async Task CoreIsOfflineWhenNothingAnswersOrNoAddressIsSet()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.False(await IsCoreOnlineAt("http://127.0.0.1:" + port + "/"));
            Assert.False(await IsCoreOnlineAt(""));
        }

        [Fact]
        public void CorePropertyEditedInTheDebugEditorReachesTheEngine()
        {
            EngineTests.StartEngine();
            int before = PropertyManager.MinimumDiskSpaceMB.Value;
            using var editor = new CorePropertyEditorVM();
            var row = editor.Categories.SelectMany(c => c.Properties).OfType<IntPropertyVM>().Single(p => p.Name == PropertyManager.MinimumDiskSpaceMB.Name);
            try
            {
                row.Value = before + 250;
                Assert.Equal(before + 250, PropertyManager.MinimumDiskSpaceMB.Value);
            }
            finally
            {
                PropertyManager.MinimumDiskSpaceMB.Value = before;
            }
        }

        [Fact]
        public void DebugTraceLevelIsTheEnginePropertyOfItsName()
        {
            EngineTests.StartEngine();
            var trace = new gardaLia.Trace.DebugTraceVM("NoticesTestsTrace") { Level = 3 };
            Assert.Equal(3, PropertyManager.GetPropertyInt("NoticesTestsTrace", 0));
            PropertyManager.SetPropertyValue("NoticesTestsTrace", 1);
            Assert.Equal(1, trace.Level);
        }
    }
}
