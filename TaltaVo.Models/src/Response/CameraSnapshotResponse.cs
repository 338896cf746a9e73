/*
 * Returns image bytes per device id in a nested CameraSnapshot type. Snapshots starts as an empty
 * list, so items can be added directly.
 */
using System;
using System.Collections.Generic;

namespace TaltaVo.Models.Response
{
    public class CameraSnapshotResponse
    {
        public ICollection<CameraSnapshot> Snapshots { get; set; } = new List<CameraSnapshot>();

        public class CameraSnapshot
        {
            public Guid DeviceId { get; set; }
            public byte[] Image { get; set; }
        }
    }
}
