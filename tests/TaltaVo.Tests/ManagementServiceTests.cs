/*
 * Calls ManagementService directly for hardware deletion, the overflow audit and system
 * performance, then through a WCF host to check the same contract over HTTP. xUnit creates a new
 * instance for each test, so the service field and the token stored in the field initializer are
 * fresh every time. The overflow audit is checked through log4net output captured in memory. The
 * performance test compares its figures with the memory total read from /proc/meminfo.
 */
using log4net.Appender;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using TaltaVo.Models.Enum;
using TaltaVo.Models.Request;
using TaltaVo.Services;
using Xunit;

namespace TaltaVo.Tests
{
    public class ManagementServiceTests
    {
        private readonly ManagementService service = new ManagementService();
        private readonly string token = TestDb.StoreToken();

        [Fact]
        public void DeleteHardware_DeletesTheNamedHardwareAndItsDevices()
        {
            // Two hardware rows on one server: the first, with two devices, is deleted, and the
            // second, with one device, must survive.
            var serverId = TestDb.StoreServer();
            var deleted = TestDb.StoreHardware(serverId);
            var kept = TestDb.StoreHardware(serverId);
            var deletedDevices = new[] { TestDb.StoreDevice(deleted), TestDb.StoreDevice(deleted) };
            var keptDevice = TestDb.StoreDevice(kept);

            var response = service.DeleteHardware(new DeleteHardwareRequest { Token = token, HardwareIds = new List<string> { deleted } });

            Assert.Equal(StatusCode.Success, response.Status);
            // Querying both sets of ids at once shows that only the kept hardware row and the kept
            // device remain. The delete reaches the devices of the named hardware and nothing
            // else.
            Assert.Equal(new[] { kept }, TestDb.Query<string>("SELECT pkid FROM hardware WHERE pkid IN @ids", new { ids = new[] { deleted, kept } }));
            Assert.Equal(new[] { keptDevice }, TestDb.Query<string>("SELECT pkid FROM devices WHERE pkid IN @ids", new { ids = deletedDevices.Concat(new[] { keptDevice }) }));
            // An unknown token is refused with AccessViolationException even when the request is
            // otherwise valid.
            Assert.Throws<AccessViolationException>(() => service.DeleteHardware(new DeleteHardwareRequest { Token = "unknown", HardwareIds = new List<string> { kept } }));
        }

        [Fact]
        public void GetOverflowAudit_LogsTheOverflowsOfTheWindow()
        {
            var deviceId = TestDb.StoreDevice(TestDb.StoreHardware(TestDb.StoreServer()));
            var day = new DateTime(2031, 5, 20);
            // Overflows start 1, 5 and 30 hours after midnight and last ten minutes each. The
            // audit window below spans one day, so the one at 30 hours falls outside it.
            foreach (var hours in new[] { 1, 5, 30 })
            {
                TestDb.Execute("INSERT INTO overflows (deviceid, started, ended) VALUES (@deviceId, @started, @ended)", new { deviceId, started = day.AddHours(hours), ended = day.AddHours(hours).AddMinutes(10) });
            }
            var log = new MemoryAppender();
            // Attaches the memory appender to the log4net root so the audit's log lines can be
            // read back.
            BasicConfigurator.Configure(log);

            var response = service.GetOverflowAudit(new AuditRequest { Token = token, StartDate = day, EndDate = day.AddDays(1) });

            Assert.Equal(StatusCode.Success, response.Status);
            // Keeps only the lines that mention this device, since the appender may also capture
            // other messages.
            var audit = log.GetEvents().Select(item => item.RenderedMessage).Where(item => item.Contains(deviceId)).ToList();
            // Each line ends with the start, " to " and the end, both in yyyy-MM-dd HH:mm:ss form.
            // That is 19 + 4 + 19 = 42 characters, so the last 42 are compared.
            Assert.Equal(new[] { "2031-05-20 01:00:00 to 2031-05-20 01:10:00", "2031-05-20 05:00:00 to 2031-05-20 05:10:00" }, audit.Select(item => item.Substring(item.Length - 42)));
        }

        [Fact]
        public void GetSystemPerformance_ReadsCpuAndMemoryOfThisMachine()
        {
            // The first line of /proc/meminfo is MemTotal in kB; its second field times 1024 gives
            // bytes.
            var memTotal = long.Parse(File.ReadAllLines("/proc/meminfo").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;

            var performance = service.GetSystemPerformance().Performance;

            // CPU usage may pass 100 on a multi-core machine, so the upper bound scales with the
            // processor count.
            Assert.InRange(performance.CpuUsagePercent, 0f, 100f * Environment.ProcessorCount);
            Assert.True(performance.MemoryAvailableRaw > 0 && performance.MemoryUsageRaw > 0);
            // Available plus used memory must equal the total within 1 MiB (1 << 20 bytes) either
            // way, which allows for memory changing between the two reads.
            Assert.InRange(performance.MemoryAvailableRaw + performance.MemoryUsageRaw, memTotal - (1 << 20), memTotal + (1 << 20));
        }

        [Fact]
        public void Host_ServesTheContractOverHttp()
        {
            var serverId = TestDb.StoreServer("localhost", "7563");

            // StartHost is expected to expose exactly one endpoint. The client channel targets its
            // address with a binding that accepts large messages.
            using (var host = Program.StartHost())
            using (var factory = new ChannelFactory<IManagementService>(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, host.Description.Endpoints.Single().Address))
            {
                var client = factory.CreateChannel();

                var response = client.GetServerStatistics(new ServerStatisticsRequest { Token = token });

                Assert.Equal(StatusCode.Success, response.Status);
                Assert.Equal("http://localhost:7563", response.ServerModels.Single(item => item.Id == serverId).WebserviceUrl);
                // No start or end date is set here, and the call must still succeed.
                Assert.Equal(StatusCode.Success, client.GetOverflowAudit(new AuditRequest { Token = token }).Status);
                // The AccessViolationException thrown in the service reaches the client as a
                // fault, so any FaultException subtype is accepted.
                Assert.ThrowsAny<FaultException>(() => client.GetServerStatistics(new ServerStatisticsRequest { Token = "unknown" }));
            }
        }
    }
}
