/*
 * Checks GetStorageStatistics against a stub recording server that reports on a folder of
 * recordings written to disk. FreePort picks a port for the stub, and WriteFile lays out files of
 * known sizes for each device and stream. The server row registered in TestDb tells the manager
 * where to ask. The stub stays open only for the using block, and all three requests run inside
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using TaltaVo.Models.Enum;
using TaltaVo.Models.Request;
using TaltaVo.Services.Managers;
using TaltaVo.Stubs.RecordingServer;
using Xunit;

namespace TaltaVo.Tests
{
    public class StorageStatisticsTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick an unused port, which is read back and then
        /// released for the stub to take.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WriteFile(string path, int bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file holds the given number of zero bytes, so its size is known exactly.
            File.WriteAllBytes(path, new byte[bytes]);
        }

        [Fact]
        public void GetStorageStatistics_AsksTheRegisteredRecordingServer()
        {
            var token = TestDb.StoreToken();
            var port = FreePort();
            // The scheme is stored in capitals while the stub is opened with a lower-case one, and
            // the request is still expected to succeed.
            var serverId = TestDb.StoreServer(uri: "HTTP://localhost:" + port + "/");
            var recorded = TestDb.NewId();
            var storage = Path.Combine(Path.GetTempPath(), "taltavo-storage-" + TestDb.NewId());
            // Files sit under storage/deviceId/streamName and total 1000 + 300 + 70 = 1370 bytes
            // for the recorded device.
            WriteFile(Path.Combine(storage, recorded, "Stream 1", "a.rec"), 1000);
            WriteFile(Path.Combine(storage, recorded, "Stream 1", "b.rec"), 300);
            // a.rec is back-dated an hour, which makes b.rec the newest file in Stream 1.
            File.SetLastWriteTimeUtc(Path.Combine(storage, recorded, "Stream 1", "a.rec"), System.DateTime.UtcNow.AddHours(-1));
            WriteFile(Path.Combine(storage, recorded, "Stream 2", "c.rec"), 70);

            using (StatisticService.Open("http://localhost:" + port + "/", storage))
            {
                // The request's WebserviceUrl points nowhere reachable, yet the call succeeds, so
                // the address comes from the stored server row. The second device id has no folder
                // and yields no statistics.
                var response = HardwareManager.GetStorageStatistics(new StorageStatisticsRequest { Token = token, ServerId = serverId, ServerName = "Recorder", WebserviceUrl = "http://ignored:1/", DeviceIds = new List<string> { recorded, TestDb.NewId() } });

                Assert.Equal(StatusCode.Success, response.Status);
                Assert.True(response.ServerModel.WebServiceOnline);
                var device = Assert.Single(response.ServerModel.DeviceStatistics);
                Assert.Equal(new object[] { recorded, 1370L, serverId, "Recorder" }, new object[] { device.Id, device.UsedSpace, device.ServerId, device.ServerName });
                // Each stream's ImageSize is its newest file's size: 300 for Stream 1 (not a.rec's
                // 1000) and 70 for Stream 2. The entries are sorted for a stable comparison.
                Assert.Equal(new[] { "Stream 1:300", "Stream 2:70" }, device.DeviceStreamStatistics.Select(item => item.StreamName + ":" + item.ImageSize).OrderBy(item => item));

                // An unregistered server id fails even though the request's URL points at the
                // running stub.
                var unknown = HardwareManager.GetStorageStatistics(new StorageStatisticsRequest { Token = token, ServerId = TestDb.NewId(), ServerName = "Nowhere", WebserviceUrl = "http://localhost:" + port + "/", DeviceIds = new List<string> { recorded } });

                Assert.NotEqual(StatusCode.Success, unknown.Status);
                Assert.Empty(unknown.ServerModel.DeviceStatistics);

                var withoutPort = HardwareManager.GetStorageStatistics(new StorageStatisticsRequest { Token = token, ServerId = TestDb.StoreServer(uri: "http://localhost/statistics") });
                // With no port in the stored URI, the host name localhost is resolved to the IPv4
                // loopback address.
                Assert.Equal("127.0.0.1", withoutPort.ServerModel.IpAddress);
            }
        }
    }
}
