using TaltaVo.Models;
using TaltaVo.Models.Response;
using log4net;
using Microsoft.VisualBasic.Devices;
using System.Diagnostics;
using System.Threading;

namespace TaltaVo.Services.Managers
{
    public class PerformanceManager
    {
        protected static readonly ILog Logger = LogManager.GetLogger("PerformanceManager");

        /// <summary>
        /// CPU load of the whole machine and its physical memory in bytes. The processor counter's
        /// first reading is always 0, so it is read again after a short pause.
        /// </summary>
        public static ServerPerformanceResponse GetSystemPerformance()
        {
            using (var cpu = new PerformanceCounter("Processor", "% Processor Time", "_Total"))
            {
                cpu.NextValue();
                Thread.Sleep(500);

                var memory = new ComputerInfo();
                var performance = new ServerPerformanceModel
                {
                    CpuUsagePercent = cpu.NextValue(),
                    MemoryAvailableRaw = (long)memory.AvailablePhysicalMemory,
                    MemoryUsageRaw = (long)(memory.TotalPhysicalMemory - memory.AvailablePhysicalMemory)
                };

                Logger.InfoFormat("System performance: CPU {0}%, memory used {1}, available {2}", performance.CpuUsagePercent, performance.MemoryUsageRaw, performance.MemoryAvailableRaw);

                return new ServerPerformanceResponse { Performance = performance };
            }
        }
    }
}
