/*
 * Data contract for a login with username, password, server address and authorization mode; no
 * member is marked required.
 */
using System.Runtime.Serialization;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class LoginRequest
    {
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string ServerAddress { get; set; }
        [DataMember]
        public AuthorizationMode AuthorizationMode { get; set; }
    }
}
