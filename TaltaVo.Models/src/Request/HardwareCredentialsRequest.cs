/*
 * Data contract requiring both a token and a collection of hardware ids; no collection is created
 * by default.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class HardwareCredentialsRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember(IsRequired = true)]
        public ICollection<string> HardwareIds { get; set; }
    }
}
