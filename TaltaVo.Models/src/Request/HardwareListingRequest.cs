using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    /// <summary>
    /// Hardware and device listing, capped at the licensed device count.
    /// </summary>
    [DataContract]
    public class HardwareListingRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public FilterRequest Filter { get; set; }
        [DataMember]
        public int LicenseDeviceCount { get; set; }
    }
}
