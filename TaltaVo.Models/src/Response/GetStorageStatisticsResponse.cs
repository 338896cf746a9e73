/*
 * Returns one ServerModel, null unless set, with a status code.
 */
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class GetStorageStatisticsResponse
    {
        public ServerModel ServerModel { get; set; }

        public StatusCode Status { get; set; }
    }
}
