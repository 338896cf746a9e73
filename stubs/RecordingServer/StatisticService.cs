// Stand-in for the recording server's statistics service: it answers from the files of a storage
// folder that holds one folder per device id, each with one folder per stream.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using TaltaVo.Models;
using TaltaVo.Services.Providers;

namespace TaltaVo.Stubs.RecordingServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class StatisticService : IVideoStatisticService
    {
        private readonly string storageFolder;

        public StatisticService(string storageFolder)
        {
            this.storageFolder = storageFolder;
        }

        /// <summary>
        /// Opens the service at url, serving the given storage folder.
        /// </summary>
        public static ServiceHost Open(string url, string storageFolder)
        {
            var host = new ServiceHost(new StatisticService(storageFolder), new System.Uri(url));
            host.AddServiceEndpoint(typeof(IVideoStatisticService), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        public List<DeviceStatistics> GetDeviceStatistics(string token, List<string> deviceIds)
        {
            var statistics = new List<DeviceStatistics>();

            foreach (var deviceId in deviceIds ?? new List<string>())
            {
                var deviceFolder = new DirectoryInfo(Path.Combine(storageFolder, deviceId));
                if (!deviceFolder.Exists)
                {
                    continue;
                }

                var device = new DeviceStatistics
                {
                    Id = deviceId,
                    UsedSpace = deviceFolder.EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length)
                };

                foreach (var streamFolder in deviceFolder.EnumerateDirectories())
                {
                    var newest = streamFolder.EnumerateFiles("*", SearchOption.AllDirectories).OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault();
                    device.DeviceStreamStatistics.Add(new DeviceStreamStatistic
                    {
                        StreamName = streamFolder.Name,
                        ImageSize = (newest != null ? newest.Length : 0).ToString()
                    });
                }

                statistics.Add(device);
            }

            return statistics;
        }
    }
}
