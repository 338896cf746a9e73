/*
 * Describes one configurable setting for a stream, with numeric and string bounds, a default value
 * and the streams that support it. SupportedStreams starts empty.
 */
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models
{
    public class SettingDefinition
    {
        public SettingDefinition()
        {
            SupportedStreams = new List<string>();
        }

        public string Id { get; set; }
        public string StreamName { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Tag { get; set; }
        /// <summary>
        /// Bounds exist in two forms, numeric MinValue/MaxValue and string MinSetting/MaxSetting,
        /// and nothing here keeps them in step.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public string MinSetting { get; set; }
        public string MaxSetting { get; set; }
        public string DefaultValue { get; set; }
        public SettingType SettingType { get; set; }
        public List<string> SupportedStreams { get; set; }
    }
}
