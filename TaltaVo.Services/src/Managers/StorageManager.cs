/*
 * Loads the recording storages and archive disks of a list of servers in two queries. It then puts
 * them onto each server's RecordingStorages and ArchiveDiskDetails, changing the passed servers in
 * place. The return value is the flat list of all storages, so archives are reachable only through
 * the servers. Errors are logged and rethrown rather than turned into a status.
 */
using TaltaVo.Models;
using TaltaVo.Services.Providers;
using Dapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaltaVo.Services.Managers
{
    public class StorageManager
    {
        protected static readonly ILog Logger = LogManager.GetLogger("StorageManager");

        /// <summary>
        /// Reads the servers' recording storages and archive disks and attaches them to each server.
        /// </summary>
        public static List<RecordingStorage> GetServerStorageDetails(List<ServerModel> servers)
        {
            // A null or empty list returns an empty list without creating a connection.
            if (servers == null || !servers.Any())
            {
                return new List<RecordingStorage>();
            }

            var ids = servers.Select(item => item.Id).ToList();

            using (var con = SqlConnectionProvider.GetCommonConnection())
            {
                con.Open();
                try
                {
                    var storages = con.Query<RecordingStorage>("SELECT pkid AS Id, recorderid AS RecordingServerId, name AS Name, description AS Description, path AS Path, isdefault AS IsDefault, retainminutes AS RetainMinutes, maxsizemb AS MaxSizeMb, created AS CreatedDate, modified AS LastModifiedDate FROM storages WHERE recorderid IN @ids", new { ids }).ToList();
                    var archives = con.Query<ArchiveDiskDetail>("SELECT pkid AS ArchiveId, storageid AS StorageId, recorderid AS RecordingServerId, name AS Name, path AS Path, retainminutes AS RetainMinutes FROM archives WHERE recorderid IN @ids", new { ids }).ToList();

                    foreach (var server in servers)
                    {
                        // Matching here ignores case, so a row whose recorderid differs from the
                        // server Id only in case still attaches if the database's IN comparison
                        // returned it.
                        server.RecordingStorages = storages.Where(item => server.Id.Equals(item.RecordingServerId, StringComparison.InvariantCultureIgnoreCase)).ToList();
                        server.ArchiveDiskDetails = archives.Where(item => server.Id.Equals(item.RecordingServerId, StringComparison.InvariantCultureIgnoreCase)).ToList();
                    }

                    Logger.InfoFormat("Read {0} storages and {1} archives of {2} servers", storages.Count, archives.Count, servers.Count);

                    return storages;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // throw; keeps the original stack trace for the caller.
                    throw;
                }
            }
        }
    }
}
