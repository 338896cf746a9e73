/*
 * Returns server models, which carry the counts and disk details, with a status; the list starts
 * empty rather than null.
 */
using System.Collections.Generic;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class GetServerStatisticsResponse
    {
        public GetServerStatisticsResponse()
        {
            ServerModels = new List<ServerModel>();
        }

        public List<ServerModel> ServerModels { get; set; }
        public StatusCode Status { get; set; }
    }
}
