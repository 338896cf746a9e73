/*
 * Reports only a status code for a hardware deletion.
 */
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class DeleteHardwareResponse
    {
        public StatusCode Status { get; set; }
    }
}
