/*
 * Returns a list of device groups with a status; the list starts empty, so a response with no
 * groups holds an empty list rather than null.
 */
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class GetDeviceGroupsResponse
    {
        public GetDeviceGroupsResponse()
        {
            DeviceGroupModels = new List<DeviceGroupModel>();
        }

        public List<DeviceGroupModel> DeviceGroupModels { get; set; }
        public StatusCode Status { get; set; }
    }
}
