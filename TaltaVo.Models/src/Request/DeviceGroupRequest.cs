/*
 * Data contract identifying one device group by id, name and parent id; only Token is required, so
 * the other fields may be null.
 */
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class DeviceGroupRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ParentId { get; set; }
    }
}
