/*
 * Describes disk usage for one drive of a recording server and, when IsArchive is set, an archive
 * location.
 */
namespace TaltaVo.Models
{
    public class ServerDiskDetail
    {
        public string RecorderId { get; set; }
        public string DriveName { get; set; }
        public long MediaDataSize { get; set; }
        public long OtherDataSize { get; set; }
        public long FreeDiskSize { get; set; }
        public long TotalDiskSize { get; set; }
        
        // Archiving
        public string ArchiveId { get; set; }
        public string ArchiveName { get; set; }
        public string ArchivePath { get; set; }
        public bool IsArchive { get; set; }
        /// <summary>
        /// Percentages are stored rather than derived from the size fields, so they must be set
        /// alongside those fields to stay consistent.
        /// </summary>
        public double PercentFree { get; set; }
        public double PercentUsed { get; set; }
        public bool IsLiveDisk { get; set; }
    }
}
