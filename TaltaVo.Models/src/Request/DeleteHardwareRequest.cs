/*
 * Data contract listing hardware ids for deletion under a token and user context. The
 * constructor's empty list does not apply on DataContractSerializer deserialization, where an
 * absent HardwareIds stays null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class DeleteHardwareRequest
    {
        public DeleteHardwareRequest()
        {
            HardwareIds = new List<string>();
        }

        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember]
        public Guid UserContextId { get; set; }
        [DataMember]
        public List<string> HardwareIds { get; set; }
    }
}
