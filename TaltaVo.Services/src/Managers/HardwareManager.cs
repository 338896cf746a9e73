/*
 * Serves hardware listings, server and storage statistics, device settings and hardware deletion
 * from the common SQL database through Dapper. Every public entry point first checks the request
 * token with TokenValidationProvider and throws AccessViolationException if it is invalid, then
 * fills a response whose Status is Success or Failure. GetServers is the shared path: it runs
 * CMS_ServerBrowserQuery, reads servers and then recording services from two result sets, builds
 * each server's web service URL, and attaches storage details through StorageManager. Server
 * statistics, storage statistics and the database-backed listing all start from that list. Storage
 * statistics also resolves the server host through DNS before asking VideoStatisticProvider for
 * per-device figures.
 */
using TaltaVo.Models;
using TaltaVo.Models.Request;
using TaltaVo.Models.Response;
using TaltaVo.Services.DataServices;
using TaltaVo.Services.Providers;
using Dapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Enum = TaltaVo.Models.Enum;

namespace TaltaVo.Services.Managers
{
    public class HardwareManager
    {
        protected static readonly ILog Logger = LogManager.GetLogger("HardwareManager");

        public static GetServerStatisticsResponse GetServerStatistics(ServerStatisticsRequest request)
        {
            // The token check sits outside the try, so a rejected token surfaces as an exception
            // to the caller rather than as a Failure status.
            if (!TokenValidationProvider.IsTokenValid(request.Token))
            {
                throw new AccessViolationException("Access denied");
            }

            var response = new GetServerStatisticsResponse();

            try
            {
                Logger.Info("Get Server Statistics");

                // Passing false asks the procedure to leave out devices, so only server, URL and
                // storage data is returned.
                response.ServerModels = GetServers(request.Token, false);
                response.Status = Enum.StatusCode.Success;

                Logger.Info("Get Server Statistics complete");
            }
            catch (Exception)
            {
                response.Status = Enum.StatusCode.Failure;
                throw;
            }

            return response;
        }

        public static GetStorageStatisticsResponse GetStorageStatistics(StorageStatisticsRequest request)
        {
            if (!TokenValidationProvider.IsTokenValid(request.Token))
            {
                throw new AccessViolationException("Access denied");
            }

            var response = new GetStorageStatisticsResponse();             
            // Built from the request values so the response always names the requested server,
            // even when it is not registered or its lookup fails.
            var serverModel = new ServerModel {  Id = request.ServerId, Name = request.ServerName, WebserviceUrl = request.WebserviceUrl };
            
            try
            {
                Logger.InfoFormat("Get Storage Statistics for {0}", request.ServerId);

                // Loads the whole server list on each call and matches the id case-insensitively.
                var registeredServer = GetServers(request.Token, false).FirstOrDefault(item => string.Equals(item.Id, request.ServerId, StringComparison.InvariantCultureIgnoreCase));
                if (registeredServer != null)
                {
                    // For a registered server, the stored URL replaces the one sent in the
                    // request.
                    serverModel.WebserviceUrl = registeredServer.WebserviceUrl;
                }

                // Statistics are gathered only for a registered server whose host resolves;
                // otherwise ServerModel is returned with Status as constructed and
                // WebServiceOnline not set to true.
                if (serverModel != null && registeredServer != null && GetIpFromDns(serverModel))
                {
                    // An empty DeviceIds list also skips statistics, leaving Status as
                    // constructed.
                    if (request.DeviceIds.Any())
                    {
                        var deviceStatistics = VideoStatisticProvider.GetVideoStatistics(request.DeviceIds, request.Token, serverModel.WebserviceUrl, serverModel.Name, serverModel.Id);

                        serverModel.DeviceStatistics = deviceStatistics;

                        Logger.InfoFormat("Get Storage Statistics {0} found {1} active devices", request.ServerId, deviceStatistics.Count);

                        response.Status = Enum.StatusCode.Success;
                        // The server is marked online only after device statistics have come back.
                        serverModel.WebServiceOnline = true;
                    }                    
                }

                response.ServerModel = serverModel;                 

                Logger.InfoFormat("Get Storage Statistics complete {0}", request.ServerId);
            }
            catch (Exception)
            {
                // Errors are not rethrown here; the caller gets a Failure response, and only the
                // URL is logged, not the exception.
                serverModel.WebServiceOnline = false;
                response.Status = Enum.StatusCode.Failure;
                Logger.ErrorFormat("Get Storage Statistics failed to get storages- {0}", serverModel.WebserviceUrl);
            }
            
            return response;
        }

        public static GetHardwareListResponse GetHardware(HardwareListingRequest request)
        {
            if (!TokenValidationProvider.IsTokenValid(request.Token))
            {
                throw new AccessViolationException("Access denied");
            }              

            var response = new GetHardwareListResponse();
            
            try
            {
                // The helper builds a new response, which may be mock data; the status is applied
                // afterwards.
                response = GetHardwareAndDeviceListings(request);
                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception)
            {
                response.Status = Enum.StatusCode.Failure;
                throw;
            }

            return response;

        }

        public static HardwareSettingsResponse GetHardwareSettings(HardwareSettingsRequest request)
        {
            if (!TokenValidationProvider.IsTokenValid(request.Token))
            {
                throw new AccessViolationException("Access denied");
            }

            var response = new HardwareSettingsResponse();
            
            try
            {
                // The helper builds the response, and the status is set on that returned instance.
                response = GetHardwareSettingsResult(request);
                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception)
            {
                response.Status = Enum.StatusCode.Failure;
                throw;
            }

            return response;

        }

        public static DeleteHardwareResponse DeleteHardware(DeleteHardwareRequest request)
        {
            if (!TokenValidationProvider.IsTokenValid(request.Token))
            {
                throw new AccessViolationException("Access denied");
            }

            var response = new DeleteHardwareResponse();

            try
            {
                // A null HardwareIds list throws at Count, which lands in the catch below and
                // yields Failure.
                Logger.InfoFormat("Delete {0} hardware", request.HardwareIds.Count);

                // With an empty id list, nothing touches the database and the response still
                // reports Success.
                if (request.HardwareIds.Any())
                {
                    using (var con = SqlConnectionProvider.GetCommonConnection())
                    {
                        con.Open();
                        // Both deletes share one transaction: if either fails, Commit is never
                        // reached and disposing the transaction rolls the work back.
                        using (var tx = con.BeginTransaction())
                        {
                            // Device rows pointing at the hardware are deleted before the hardware
                            // rows; Dapper expands IN @ids into one parameter per id.
                            con.Execute("DELETE FROM devices WHERE hardwareid IN @ids", new { ids = request.HardwareIds }, tx);
                            con.Execute("DELETE FROM hardware WHERE pkid IN @ids", new { ids = request.HardwareIds }, tx);
                            tx.Commit();
                        }
                    }
                }

                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                response.Status = Enum.StatusCode.Failure;
            }

            return response;
        }

        // MARK:- Private Methods

        private static GetHardwareListResponse GetHardwareAndDeviceListings(HardwareListingRequest request)
        {               
            var response = new GetHardwareListResponse();

            // The string comparison is exact, so only the lowercase value "true" switches on mock
            // data.
            if (ConfigurationManager.AppSettings["UseMock"] == "true")
            {
                // The generated data is stored in MockHardwareDataSet's static properties, which
                // are read straight back.
                MockHardwareDataSet.GenerateMockData(120, 225, 32, true);

                response.ServerModels = MockHardwareDataSet.ServerModels;
                response.DeviceModels = MockHardwareDataSet.DeviceModels;

                return response;
            }

            try
            {
                Logger.Info("Get Hardware listings");

                // Servers are fetched on their own connection before the device procedure runs.
                var servers = GetServers(request.Token, false); 

                var sql = "CMS_DeviceBrowserQueryWithCount";
                
                using (var con = SqlConnectionProvider.GetCommonConnection())
                {
                    con.Open();
                    try
                    {
                        Logger.Info("Building input parameters");
                        
                        var parameters = new DynamicParameters();
                        parameters.Add("@License_DeviceCount", request.LicenseDeviceCount);
                        // A null or missing filter is passed as a null @Filter.
                        parameters.Add("@Filter", request.Filter?.Value);
                        
                        bool bAll = true;

                        // @bAll is false only when the filter text contains "{"; for example,
                        // "abc" gives @bAll true, "{...}" gives false, and null also gives true.
                        if (request.Filter != null && !string.IsNullOrEmpty(request.Filter.Value))
                        {
                            if (request.Filter.Value.Contains("{")) //its a JSON object of sorts
                            {
                                parameters.Add("@bAll", false, DbType.Boolean);
                                bAll = false;
                            }
                        }

                        if (bAll)
                        {
                            parameters.Add("@bAll", true, DbType.Boolean);
                        }
                        
                        // The timeout is in seconds, so the procedure may run up to ten minutes;
                        // only its first result set is read.
                        using (var reader = con.QueryMultiple(sql, parameters, commandTimeout: 600))
                        {
                            var devices = reader.Read<DeviceModel>(true).ToList();

                            // Only devices whose InputType equals "network", ignoring case, get
                            // stream models.
                            foreach (var device in devices.Where(item => item.InputType.Equals("network", StringComparison.InvariantCultureIgnoreCase)))
                            {
                                DeviceManager.AddStreamModels(device);

                                // Once AddStreamModels has processed a network device, its raw
                                // settings and stream strings are emptied before the response is
                                // sent.
                                device.DeviceSettings = string.Empty;
                                device.DeviceStreams = string.Empty;
                            }
                           
                            Logger.InfoFormat("Discovered {0} devices from DB", devices.Count);                        

                            response.ServerModels = servers;
                            response.DeviceModels = devices;                        

                            Logger.Info("Get Hardware listings complete");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        throw ex;
                    }
                    finally
                    {
                        // The connection is closed in finally on both success and error; the using
                        // block disposes it afterwards.
                        con.Close();
                    }
                }
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }

            Logger.Info("Get Hardware listings complete");

            return response;
        }

        private static List<ServerModel> GetServers(string token, bool readDevices)
        {
            List<ServerModel> serverResponse = new List<ServerModel>();

            try
            {
                var sql = "CMS_ServerBrowserQuery";

                using (var con = SqlConnectionProvider.GetCommonConnection())
                {
                    con.Open();
                    try
                    {
                        Logger.Info("Building input parameters");

                        var parameters = new DynamicParameters();
                        parameters.Add("@IncludeDevices", readDevices);

                        using (var reader = con.QueryMultiple(sql, parameters, commandTimeout: 600))
                        {
                            // The result sets must be read in the order the procedure returns
                            // them: servers first, then recording services.
                            serverResponse = reader.Read<ServerModel>(true).ToList();

                            var recordingServices = reader.Read<RecordingService>(true).ToList();

                            foreach (var service in recordingServices)
                            {
                                // A recording service is matched to a server by pkid, ignoring
                                // case; services with no matching server are skipped, and if
                                // several match one server, the last one sets its URL.
                                var server = serverResponse.FirstOrDefault(item => item.Id.Equals(service.pkid, StringComparison.InvariantCultureIgnoreCase));
                                if (server != null)
                                {
                                    var webserviceUrl = service.webserver_uri;
                                    if (string.IsNullOrEmpty(webserviceUrl))
                                    {
                                        webserviceUrl = string.Format("http://{0}:{1}", service.webserver_hostname, service.webserver_port);
                                    }
                                    server.WebserviceUrl = webserviceUrl;
                                }
                            }

                            // Attaches each server's recording storages and archive disks; the
                            // returned list is not needed here.
                            StorageManager.GetServerStorageDetails(serverResponse);

                            Logger.InfoFormat("Get Hardware listings response {0}", serverResponse.Count);

                            Logger.Info("Get Hardware listings complete");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        throw ex;
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }

            return serverResponse;
        }

        /// <summary>
        /// Resolves the host from the server's WebserviceUrl and stores an IP address on the model;
        /// any exception, including a null URL or an empty DNS result, returns false.
        /// </summary>
        private static bool GetIpFromDns(ServerModel serverModel)
        {
            bool isSuccess = false;

            try
            {
                var scheme = string.Empty;

                if (serverModel.WebserviceUrl.ToLower().StartsWith("http://"))
                {
                    scheme = "http://";
                }
                else
                {
                    scheme = "https://";
                }

                string[] urlParts = serverModel.WebserviceUrl.ToLower().Split(new string[] { scheme, ":", "/" }, StringSplitOptions.RemoveEmptyEntries);
                string host = urlParts[0];
                int port;
                int.TryParse(urlParts.ElementAtOrDefault(1), out port);

                IPAddress[] ipaddresses = Dns.GetHostAddresses(host);
                // Indexing the first address throws when DNS returns nothing, which the catch
                // turns into false.
                var ipaddress = ipaddresses[0];

                // Prefers the first IPv4 address among those returned.
                ipaddress = ipaddresses.FirstOrDefault(item => item.AddressFamily == AddressFamily.InterNetwork); //force to ipv4
                // When no IPv4 address exists, the host name is stored instead.
                serverModel.IpAddress = ipaddress != null ? ipaddress.ToString() : host;

                isSuccess = true;
            }
            catch (Exception)
            {
                Logger.ErrorFormat("Get Storage Statistics failed to get storages- {0}", serverModel.WebserviceUrl);
                isSuccess = false;
            }

            return isSuccess;
        }

        private static HardwareSettingsResponse GetHardwareSettingsResult(HardwareSettingsRequest request)
        {
            var response = new HardwareSettingsResponse();
            
            // Only enabled, non-deactivated devices are read.
            var sql = "SELECT pkid,settingStream FROM devices WHERE enable = 1 AND deactivated = 0";
            
            // Without ids, no IN clause is added and all matching devices are returned.
            if (request.HardwareIds.Any())
            {
                sql += " AND pkid IN @ids";
            }

            using (var con = SqlConnectionProvider.GetCommonConnection())
            {
                con.Open();
                try
                {
                    // Dapper's dynamic rows are read as dictionaries keyed by column name.
                    foreach (dynamic item in con.Query(sql, new { ids = request.HardwareIds.Distinct() }, commandTimeout: 600).ToList())
                    {
                        var dbDict = (IDictionary<string, object>)item;

                        var key = dbDict["pkid"].ToString();
                        var value = dbDict["settingStream"];

                        // When a pkid appears more than once, only the first row with settings is
                        // kept.
                        var hardwareModel = response.HardwareModels.FirstOrDefault(model => model.Id.Equals(key, StringComparison.InvariantCultureIgnoreCase));
                        // A row whose settingStream is database null comes back as null and is
                        // skipped.
                        if (hardwareModel == null && value != null)
                        {
                            hardwareModel = new HardwareModel { Id = key };
                            // The settingStream text is handed to HardwareStreamManager to fill
                            // the model's settings.
                            HardwareStreamManager.AddHardwareSettings(hardwareModel, value.ToString());
                            response.HardwareModels.Add(hardwareModel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);                    
                    throw;
                }
                finally
                {
                    con.Close();
                }
            }

            return response;
        }
    }
}
