/*
 * Returns servers and devices as two lists with a status. Both lists start empty, so an unfilled
 * response holds empty lists rather than null.
 */
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class GetHardwareListResponse
    {
        public GetHardwareListResponse()
        {
            ServerModels = new List<ServerModel>();
            DeviceModels = new List<DeviceModel>();
        }

        public List<ServerModel> ServerModels { get; set; }
        public List<DeviceModel> DeviceModels { get; set; }
        public StatusCode Status { get; set; }
    }
}
