/*
 * Data contract listing device ids for a snapshot request; DeviceIds must be present when
 * deserialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    [DataContract]
    public class CameraSnapshotRequest
    {
        [DataMember(IsRequired = true)]
        public ICollection<Guid> DeviceIds { get; set; }
    }
}
