/*
 * Describes one recording storage on a recording server, with its size limit, retention and disk
 * details. The disk list starts empty.
 */
using System;
using System.Collections.Generic;

namespace TaltaVo.Models
{
    public class RecordingStorage
    {
        public RecordingStorage()
        {
            StorageDiskDetails = new List<StorageDiskDetail>();
        }

        public string Id { get; set; }
        public string RecordingServerId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// Retention here is a whole number of minutes, while ArchiveDiskDetail keeps RetainMinutes
        /// as a string.
        /// </summary>
        public int RetainMinutes { get; set; }
        public int MaxSizeMb { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public List<StorageDiskDetail> StorageDiskDetails { get; set; }
    }
}
