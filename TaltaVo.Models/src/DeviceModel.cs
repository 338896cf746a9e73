/*
 * Describes one device together with its hardware, recording server and storage, and keeps its
 * active and available streams as DeviceStreamModel lists. Several string setters normalise input:
 * ServerId is lowercased, and the driver name, model names and product id are trimmed. Brand is
 * derived lazily from the first word of DriverName and cached in a field.
 */
using System;
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models
{
    public class DeviceModel
    {
        /// <summary>
        /// Both stream lists start empty, and ServerId starts as an empty string, so a fresh
        /// instance reports "" rather than null for it.
        /// </summary>
        public DeviceModel()
        {
            StreamsActive = new List<DeviceStreamModel>();
            StreamsAvailable = new List<DeviceStreamModel>();
            _serverId = string.Empty;
        }

        public Guid SiteId { get; set; }
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public string HardwareId { get; set; }
        public string HardwareName { get; set; }
        public bool HardwareEnabled { get; set; }

        private string _serverId;
        public string ServerId
        {
            get { return _serverId; }
            // Lowercases on assignment with the current culture, so "SRV-01" is stored as
            // "srv-01"; null stays null.
            set { _serverId = value?.ToLower(); }
        }
        public string ServerName { get; set; }
        public string StorageId { get; set; }
        public string StorageName { get; set; }
        public bool Enabled { get; set; }
        public string InputType { get; set; }
        public string Uri { get; set; }
        public string DeviceSettings { get; set; }
        public string DeviceStreams { get; set; }
        public string Username { get; set; }
        private string _detectedModelName;
        public string DetectedModelName
        {
            get { return _detectedModelName; }
            set { _detectedModelName = value?.Trim(); }
        }
        private string _productId;
        public string ProductId
        {
            get { return _productId; }
            set { _productId = value?.Trim(); }
        }
        public string FirmwareVersion { get; set; }
        public string MacAddress { get; set; }
        public string HttpsEnabledValue { get; set; }
        public string SerialNumber { get; set; }
        public DateTime LastModifiedDate { get; set; }
        private string _driverName;
        public string DriverName
        {
            get { return _driverName; }
            // Trimming here matters to Brand: a value of only spaces becomes "", which Brand
            // treats as no driver.
            set { _driverName = value?.Trim(); }
        }
        private string _modelName;
        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value?.Trim(); }
        }

        private string _brand;

        // DriverName string e.q AXIS Q1645 Network Camera (driver)
        // Return => AXIS
        public string Brand
        {
            get
            {
                // Checked before the cache, so clearing DriverName makes Brand return "" even if a
                // brand was cached earlier.
                if (string.IsNullOrEmpty(DriverName))
                    return string.Empty;

                // The cached value is never reset, so changing DriverName after the first read
                // keeps returning the old first word.
                if (!string.IsNullOrEmpty(_brand))
                    return _brand;

                // Splits on single spaces and drops empty pieces, so "AXIS  Q1645 Network Camera
                // (driver)" yields "AXIS" as words[0].
                string[] words = DriverName.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 0)
                    _brand = words[0];

                return _brand;
            }
        }
        public NodeType DeviceType { get; set; }
        public List<DeviceStreamModel> StreamsActive { get; set; }
        public List<DeviceStreamModel> StreamsAvailable { get; set; }
        public bool HttpsEnabled { get; set; }
        public bool Selected { get; set; }
        public long DiskUsedSize { get; set; }
        public long ImageSize { get; set; }
        /// <summary>
        /// Nullable, so it starts as null and stays distinct from an explicit false.
        /// </summary>
        public bool? ProvidingVideo { get; set; }
    }
}
