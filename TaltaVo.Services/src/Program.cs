/*
 * Configures log4net from the application config, opens the management service host and then
 * blocks forever, so the service runs until the process is stopped. StartHost takes its endpoints
 * from App.config and hands the opened host to its caller.
 */
using log4net;
using log4net.Config;
using System.ServiceModel;
using System.Threading;

namespace TaltaVo.Services
{
    public class Program
    {
        protected static readonly ILog Logger = LogManager.GetLogger("Program");

        public static void Main(string[] args)
        {
            XmlConfigurator.Configure();

            using (StartHost())
            {
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Opens the management service as App.config describes it.
        /// </summary>
        public static ServiceHost StartHost()
        {
            var host = new ServiceHost(typeof(ManagementService));
            host.Open();

            foreach (var endpoint in host.Description.Endpoints)
            {
                Logger.InfoFormat("Management service listening at {0}", endpoint.Address);
            }

            return host;
        }
    }
}
