/*
 * Reports only a status code for a device group deletion.
 */
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class DeleteDeviceGroupResponse
    {
        public StatusCode Status { get; set; }
    }
}
