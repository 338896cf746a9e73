/*
 * Data contract for an audit over a date span; only Token is required, so UserContextId and both
 * dates may arrive at their defaults.
 */
using System;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class AuditRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public Guid UserContextId { get; set; }
        [DataMember]
        public DateTime StartDate { get; set; }
        [DataMember]
        public DateTime EndDate { get; set; }
    }
}
