/*
 * Carries a token, a user context id and a sequence of event names; no event collection is created
 * by default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request 
{
    public class UserDefinedEventAddRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public Guid UserContextId { get; set; }
        [DataMember]
        public IEnumerable<string> EventNames { get; set; }
    }
}
