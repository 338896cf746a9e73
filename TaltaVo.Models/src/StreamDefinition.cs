using System.Collections.Generic;

namespace TaltaVo.Models
{
    /// <summary>
    /// One stream profile of the hardware, with the options offered for resolution, codec, FPS and
    /// streaming mode. Each list starts empty.
    /// </summary>
    public class StreamDefinition
    {
        public StreamDefinition()
        {
            ResolutionTypeList = new List<SettingDefinition>();
            CodecTypeList = new List<SettingDefinition>();
            FpsList = new List<SettingDefinition>();
            StreamingModeList = new List<SettingDefinition>();
        }

        public string Hwid { get; set; }
        /// <summary>
        /// ID in the order which they are shown in
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Profile1, Profile2, Profile3
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Display name shown on client interface (often this is the same as Name)
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Resolution options
        /// </summary>
        public List<SettingDefinition> ResolutionTypeList { get; set; }
        /// <summary>
        /// Codec options
        /// </summary>
        public List<SettingDefinition> CodecTypeList { get; set; }
        /// <summary>
        /// FPS options
        /// </summary>
        public List<SettingDefinition> FpsList { get; set; }
        /// <summary>
        /// StreamingMode options
        /// </summary>
        public List<SettingDefinition> StreamingModeList { get; set; }
    }
}
