/*
 * A response that carries only a status code.
 */
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class Response
    {
        public StatusCode Status { get; set; }
    }
}
