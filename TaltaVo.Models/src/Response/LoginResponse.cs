/*
 * Returns a login outcome: the token with its time-to-live as a DateTime, the server host and port
 * as strings, a corporate flag, the user context id and a status.
 */
using System;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Response
{
    public class LoginResponse
    {
        public string Username { get; set; }
        public string Token { get; set; }
        public DateTime TokenTimeToLive { get; set; }
        public string ServerName { get; set; }
        public string ServerHostName { get; set; }
        public string ServerPort { get; set; }
        public bool Corporate { get; set; }
        public StatusCode Status { get; set; }
        public Guid UserContextId { get; set; }
    }
}
