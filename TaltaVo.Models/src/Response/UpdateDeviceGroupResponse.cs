/*
 * Returns the group id as a Guid, though DeviceGroupModel keeps Id as a string, along with member
 * ids and a status.
 */
using System;
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class UpdateDeviceGroupResponse
    {
        public Guid GroupId { get; set; }
        public List<string> MemberIds { get; set; }
        public StatusCode Status { get; set; }
    }
}
