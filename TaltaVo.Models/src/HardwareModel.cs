/*
 * Describes one hardware unit on a recording server, the DeviceModel items it hosts and its
 * StreamDefinition list.
 */
using System;
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models
{
    public class HardwareModel
    {
        public HardwareModel()
        {
            // Only Devices is created here; Streams stays null until assigned, so code reading it
            // must check for null.
            Devices = new List<DeviceModel>();
        }

        public Guid SiteId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public NodeType DeviceType { get; set; }
        public string ServerId { get; set; }
        public string ServerName { get; set; }
        public List<DeviceModel> Devices { get; set; }
        public string CodecRefId { get; set; }
        public string FpsRefId { get; set; }
        public string ResolutionRefId { get; set; }
        public string StreamingModeRefId { get; set; }
        public string CropWindowWidthRefId { get; set; }
        public string CropWindowHeightRefId { get; set; }
        public List<StreamDefinition> Streams { get; set; }
        public string Username { get; set; }
        public string SerialNumber { get; set; }
        public bool Selected { get; set; }
    }
}
