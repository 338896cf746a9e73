/*
 * Holds the storage used by one device on a recording server, plus image sizes per stream kept as
 * strings. The stream list starts empty, so items can be added without a null check.
 */
using System.Collections.Generic;

namespace TaltaVo.Models
{
    public class DeviceStatistics
    {
        public DeviceStatistics()
        {
            DeviceStreamStatistics = new List<DeviceStreamStatistic>();
        }

        public string Id { get; set; }
        public string ServerId { get; set; }
        public string ServerName { get; set; }
        public long UsedSpace { get; set; }
        public List<DeviceStreamStatistic> DeviceStreamStatistics { get; set; }
    }

    public class DeviceStreamStatistic
    {
        public string StreamName { get; set; }
        public string ImageSize { get; set; }
    }
}
