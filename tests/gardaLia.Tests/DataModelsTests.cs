using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using gardaLia.DataModels.Logging;
using Microsoft.Windows.SystemQueries;
using Xunit;

// The engine stand-in is one process-wide engine, as the real one is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace gardaLia.Tests
{
    public class DataModelsTests
    {
        [Fact]
        public void SplunkSerializerWritesStartupEventAsKeyValueLine()
        {
            var data = new ApplicationStartupData
            {
                EventType = EventType.ApplicationStartup,
                NetworkInterface = "eth=\"0",
                PublicIP = "127.0.0.1",
                InstantLogIn = true
            };

            string line = new SplunkSerializer<ApplicationStartupData>(data).Serialize();

            Assert.StartsWith("EventType=ApplicationStartup ", line);
            Assert.Contains("NetworkInterface=\"eth%3D%220\"", line);
            Assert.Contains("PublicIP=127.0.0.1 ", line);
            Assert.EndsWith("InstantLogIn=1", line);
            Assert.DoesNotContain("DeviceModel", line);
        }

        [Fact]
        public void MachineDataRoundTripsItsScreensThroughJson()
        {
            var data = new MachineData
            {
                MachineName = "pc",
                ScreenCount = 1,
                Screens = new List<MonitorInformation> { new MonitorInformation { Width = 1920, Height = 1080, Format = "X8R8G8B8", SoftwareVertexProcessing = true } }
            };
            var serializer = new DataContractJsonSerializer(typeof(MachineData));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, data);
            stream.Position = 0;

            var read = (MachineData)serializer.ReadObject(stream);

            Assert.Equal("pc", read.MachineName);
            var screen = Assert.Single(read.Screens);
            Assert.Equal(1920, screen.Width);
            Assert.Equal("X8R8G8B8", screen.Format);
            Assert.True(screen.SoftwareVertexProcessing);
        }
    }
}
