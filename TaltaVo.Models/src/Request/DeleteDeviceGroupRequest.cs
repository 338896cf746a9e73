/*
 * Data contract naming a device group and the member ids to delete, with Token required.
 * DataContractSerializer skips constructors, so an absent MemberIds deserializes as null despite
 * the empty list set here.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class DeleteDeviceGroupRequest
    {
        public DeleteDeviceGroupRequest()
        {
            MemberIds = new List<string>();
        }

        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public string GroupId { get; set; }
        [DataMember]
        public List<string> MemberIds { get; set; }
    }
}
