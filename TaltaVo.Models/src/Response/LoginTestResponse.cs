/*
 * Reports whether a login test succeeded, plus server details, without the token or status code
 * that LoginResponse carries.
 */
namespace TaltaVo.Models.Response
{
    public class LoginTestResponse
    {
        public bool Success { get; set; }
        public string Username { get; set; }
        public string ServerName { get; set; }
        public string ServerHostName { get; set; }
        public string ServerPort { get; set; }
        public bool Corporate { get; set; }
    }
}
