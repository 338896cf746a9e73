/*
 * Batches group renames, each a GroupId and a new Name, under a token; Renames is not created by
 * default.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TaltaVo.Models.Request
{
    public class DeviceGroupRenameItem
    {
        public string GroupId { get; set; }
        public string Name { get; set; }
    }

    public class RenameDeviceGroupRequest
    {
        [DataMember(IsRequired = true)]
        public string Token { get; set; }
        public ICollection<DeviceGroupRenameItem> Renames { get; set; }
    }
}
