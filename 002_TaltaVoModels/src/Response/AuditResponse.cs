using System.Runtime.Serialization;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    /// <summary>
    /// It carries DataContract but Status has no DataMember attribute, so the
    /// DataContractSerializer leaves Status out.
    /// </summary>
    [DataContract]
    public class AuditResponse
    {
        public StatusCode Status { get; set; }
    }
}
