/*
 * Holds the settings for a camera report request: whether the report covers recording servers or
 * device groups, status and modification-date filters, stream filters, and flags for optional
 * sections.
 */
using System;
using System.Collections.Generic;

namespace TaltaVo.Models
{
    public class CameraReportRequestModel
    {
        public enum ReportType
        {
            RecordingServers,
            DeviceGroups
        }
        public enum Operand
        {
            Equal,
            GreaterThanOrEqual,
            LessThanOrEqual,
        }
        /// <summary>
        /// The values are set explicitly, so a Status property left unset holds 0, which is
        /// Disabled rather than All; a caller that wants no status filter must set All (-1).
        /// </summary>
        public enum Status
        {
            All = -1,
            Enabled = 1,
            Disabled = 0,
        }

        /// <summary>
        /// Both lists start empty rather than null, so items can be added to them without a null
        /// check.
        /// </summary>
        public CameraReportRequestModel()
        {
            Type = ReportType.RecordingServers;
            ServerList = new List<string>();
            DeviceGroups = new List<DeviceGroupModel>();
        }
        public ReportType Type { get; set; }
        public List<string> ServerList { get; set; }
        public List<DeviceGroupModel> DeviceGroups { get; set; }

        public Status HardwareStatus { get; set; }
        public Status DeviceStatus { get; set; }
        public DateTime DateModifiedFrom { get; set; }
        public DateTime DateModifiedTo { get; set; }

        public bool IncludePassword { get; set; }

        public bool IncludeStreams { get; set; }
        public string StreamName { get; set; }
        public string Codec { get; set; }
        public string Resolution { get; set; }
        /// <summary>
        /// Left unset, this filter is Equal, because Equal is the enum's value 0.
        /// </summary>
        public Operand ResolutionFilter { get; set; }

        public bool IncludeSnapshot { get; set; }

        public bool IncludeRecorderStorage { get; set; }
        public bool IncludeCameraStorage { get; set; }
        public bool IncludeSnapshotRetention { get; set; }
    }
}
