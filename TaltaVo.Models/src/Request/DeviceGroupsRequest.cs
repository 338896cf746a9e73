/*
 * Data contract carrying a token, a FilterRequest, a list of DeviceGroupModel items and
 * LastRunDate. Only Token is required and no list is pre-created, so absent members are null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class DeviceGroupsRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public FilterRequest Filter { get; set; }
        [DataMember]
        public List<DeviceGroupModel> DeviceGroups { get; set; }
        [DataMember]
        public DateTime LastRunDate { get; set; }
    }
}
