/*
 * Describes a storage or archive disk with size, usage and retention figures. RetainDays and
 * RecRetain are ints, while StorageSize and StorageUsed are longs.
 */
namespace TaltaVo.Models
{
    public class StorageDiskDetail
    {
        public string StorageId { get; set; }
        public string ArchiveId { get; set; }
        public string StorageName { get; set; }
        public string StoragePath { get; set; }
        public bool IsDefaultStorage { get; set; }
        public long StorageSize { get; set; }
        public int RetainDays { get; set; }
        public int RecRetain { get; set; }
        public long StorageUsed { get; set; }
        public int max_retain { get; set; }
    }
}
