/*
 * Data contract requiring both a token and the IncludeInterconnect flag, so the flag cannot be
 * left out of serialized data.
 */
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class ServerStatisticsRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember(IsRequired = true)]
        public bool IncludeInterconnect { get; set; }
    }
}
