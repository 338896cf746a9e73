/*
 * Data contract pairing one recording server's id, name and web service URL with a list of device
 * ids. Every member is marked required, so each must appear in serialized data, even an empty
 * DeviceIds list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class StorageStatisticsRequest
    {
        public StorageStatisticsRequest()
        {
            DeviceIds = new List<string>();
        }

        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        [DataMember(IsRequired = true)]
        public string ServerId { get; set; }
        [DataMember(IsRequired = true)]
        public string ServerName { get; set; }
        [DataMember(IsRequired = true)]
        public string WebserviceUrl { get; set; }
        [DataMember(IsRequired = true)]
        public List<string> DeviceIds { get; set; }
    }
}
