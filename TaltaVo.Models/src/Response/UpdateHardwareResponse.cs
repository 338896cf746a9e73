/*
 * Reports only a status code for a hardware update.
 */
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class UpdateHardwareResponse
    {
        public StatusCode Status { get; set; }
    }
}
