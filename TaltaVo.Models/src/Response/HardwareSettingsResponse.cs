/*
 * Returns hardware models with a status; the list starts empty, so a response with no hardware
 * holds an empty list.
 */
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class HardwareSettingsResponse
    {
        public HardwareSettingsResponse()
        {
            HardwareModels = new List<HardwareModel>();
        }

        public List<HardwareModel> HardwareModels { get; set; }
        public StatusCode Status { get; set; }
    }
}
