/*
 * Pairs a platform Hardware item with its recording server name; Clone is shallow, so copies share
 * one Hardware object.
 */
using System;
using VideoOS.Platform.ConfigurationItems;

namespace TaltaVo.Models
{
    public class CameraHardwareModel : ICloneable
    {
        public string RecordingServerName { get; set; }
        public Hardware Hardware { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
