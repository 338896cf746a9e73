/*
 * Aggregates one recording server: its hardware, disks, storages, archives and statistics per
 * device, plus counts of enabled and disabled items. The counts are plain settable ints, not
 * computed from HardwareModels, so whoever fills the lists must also set them.
 */
using System;
using System.Collections.Generic;

namespace TaltaVo.Models
{
    public class ServerModel
    {
        public ServerModel()
        {
            // All five lists start empty, so callers can add items without null checks.
            HardwareModels = new List<HardwareModel>();
            ServerDiskDetails = new List<ServerDiskDetail>();
            RecordingStorages = new List<RecordingStorage>();
            ArchiveDiskDetails = new List<ArchiveDiskDetail>();
            DeviceStatistics = new List<DeviceStatistics>();

            // Enabled defaults to true here, unlike the bool default of false, so a server is
            // treated as enabled until set otherwise.
            Enabled = true;
        }

        public Guid SiteId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public List<HardwareModel> HardwareModels { get; set; }
        public int HardwareCount { get; set; }
        public int HardwareEnabledCount { get; set; }
        public int HardwareDisabledCount { get; set; }
        public int CameraCount { get; set; }
        public int CameraEnabledCount { get; set; }
        public int CameraDisabledCount { get; set; }
        public int DeviceCount { get; set; }
        public int DeviceEnabledCount { get; set; }
        public int DeviceDisabledCount { get; set; }
        public bool Selected { get; set; }
        public List<ServerDiskDetail> ServerDiskDetails { get; set; }
        public List<RecordingStorage> RecordingStorages { get; set; }
        public List<ArchiveDiskDetail> ArchiveDiskDetails { get; set; }
        public string IpAddress { get; set; }
        public string WebserviceUrl { get; set; }
        public bool WebServiceOnline { get; set; }
        public List<DeviceStatistics> DeviceStatistics { get; set; }
    }
}
