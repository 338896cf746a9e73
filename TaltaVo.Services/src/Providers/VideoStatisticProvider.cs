using TaltaVo.Models;
using log4net;
using System.Collections.Generic;
using System.ServiceModel;

namespace TaltaVo.Services.Providers
{
    /// <summary>
    /// The recording server's statistics web service: per-device disk use and stream figures.
    /// </summary>
    [ServiceContract]
    public interface IVideoStatisticService
    {
        [OperationContract]
        List<DeviceStatistics> GetDeviceStatistics(string token, List<string> deviceIds);
    }

    public class VideoStatisticProvider
    {
        protected static readonly ILog Logger = LogManager.GetLogger("VideoStatisticProvider");

        /// <summary>
        /// Asks the recording server at webserviceUrl for the devices' statistics and stamps each
        /// result with the server it came from.
        /// </summary>
        public static List<DeviceStatistics> GetVideoStatistics(List<string> deviceIds, string token, string webserviceUrl, string serverName, string serverId)
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };

            using (var factory = new ChannelFactory<IVideoStatisticService>(binding, new EndpointAddress(webserviceUrl)))
            {
                Logger.InfoFormat("Get video statistics of {0} devices from {1}", deviceIds.Count, webserviceUrl);

                var statistics = factory.CreateChannel().GetDeviceStatistics(token, deviceIds) ?? new List<DeviceStatistics>();

                foreach (var item in statistics)
                {
                    item.ServerId = serverId;
                    item.ServerName = serverName;
                }

                return statistics;
            }
        }
    }
}
