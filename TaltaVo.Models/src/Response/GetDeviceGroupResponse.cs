/*
 * Pairs one DeviceGroupModel, null unless set, with a status code.
 */
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class GetDeviceGroupResponse
    {
        public DeviceGroupModel DeviceGroup { get; set; }
        public StatusCode Status { get; set; }
    }
}
