/*
 * Wraps one ServerPerformanceModel, null unless set; it has no status code.
 */
namespace TaltaVo.Models.Response
{
    public class ServerPerformanceResponse
    {
        public ServerPerformanceModel Performance { get; set; }
    }
}
