/*
 * Data contract listing hardware ids under a token and user context. DataContractSerializer does
 * not run the constructor, so an absent HardwareIds stays null after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class HardwareSettingsRequest
    {
        public HardwareSettingsRequest()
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
