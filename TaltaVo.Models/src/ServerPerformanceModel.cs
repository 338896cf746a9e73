/*
 * Holds a CPU usage percentage and raw figures for memory used and memory available, stored as
 * longs.
 */
namespace TaltaVo.Models
{
    public class ServerPerformanceModel
    {
        public float CpuUsagePercent { get; set; }
        public long MemoryUsageRaw { get; set; }
        public long MemoryAvailableRaw { get; set; }
    }
}
