using System.Runtime.Serialization;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    /// <summary>
    /// The status of an overflow audit.
    /// </summary>
    [DataContract]
    public class AuditResponse
    {
        [DataMember]
        public StatusCode Status { get; set; }
    }
}
