/*
 * Describes one video stream of a device: codec, resolution, frame rate, streaming mode and
 * whether it is the default live or the recording stream.
 */
namespace TaltaVo.Models
{
    public class DeviceStreamModel
    {
        public string Name { get; set; }
        public string Hwid { get; set; }
        public bool DefaultLiveStream { get; set; }
        public bool RecordStream { get; set; }
        public string LiveStream { get; set; }
        public string Codec { get; set; }
        public string Resolution { get; set; }
        public string ResolutionValue { get; set; }
        public string Fps { get; set; }
        public string StreamingMode { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// Copies every property into a new instance. All of them are strings or bools, so the copy
        /// shares nothing mutable, and the method returns the concrete type rather than object.
        /// </summary>
        public DeviceStreamModel Clone()
        {
            return new DeviceStreamModel
            {
                Name = Name,
                Hwid = Hwid,
                DefaultLiveStream = DefaultLiveStream,
                RecordStream = RecordStream,
                LiveStream = LiveStream,
                Codec = Codec,
                Resolution = Resolution,
                ResolutionValue = ResolutionValue,
                Fps = Fps,
                StreamingMode = StreamingMode,
                Enabled = Enabled
            };
        }
    }
}
