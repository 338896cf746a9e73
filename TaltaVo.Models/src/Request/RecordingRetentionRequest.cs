/*
 * Lists device ids for a recording retention lookup; the collection is not created by default.
 */
using System;
using System.Collections.Generic;

namespace TaltaVo.Models.Request
{
    public class RecordingRetentionRequest
    {
        public ICollection<Guid> DeviceIds { get; set; }
    }
}
