/*
 * Data contract carrying device groups, a selection count and a user context. SiteId has no
 * DataMember attribute, so it is not serialized and is left at Guid.Empty after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class UpdateDeviceGroupsRequest
    {
        public UpdateDeviceGroupsRequest()
        {
            DeviceGroups = new List<DeviceGroupModel>();
        }

        public Guid SiteId { get; set; }
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public Guid UserContextId { get; set; }
        [DataMember]
        public List<DeviceGroupModel> DeviceGroups { get; set; }
        [DataMember]
        public int SelectionCount { get; set; }
    }
}
