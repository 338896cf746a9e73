/*
 * Plain string record of one archive: its storage, recording server, name, path and retention
 * minutes, the last kept as text.
 */
namespace TaltaVo.Models
{
    public class ArchiveDiskDetail
    {
        public string ArchiveId { get; set; }
        public string StorageId { get; set; }
        public string RecordingServerId { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string RetainMinutes { get; set; }
    }
}
