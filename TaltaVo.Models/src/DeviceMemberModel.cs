/*
 * Describes one device inside a device group, identified by id, site and path. Clone returns a
 * separate instance. DeviceGroupModel.Clone calls it for each member and then overwrites the
 * copy's SiteId with the group's, so assigning to the clone leaves the original untouched.
 */
using System;

namespace TaltaVo.Models
{
    public class DeviceMemberModel : ICloneable
    {
        public Guid SiteId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public string Path { get; set; }
        public string Uri { get; set; }
        public string MacAddress { get; set; }

        public object Clone()
        {
            var cloned = (DeviceMemberModel)MemberwiseClone();

            cloned.SiteId = this.SiteId;
            cloned.Enabled = this.Enabled;
            cloned.Id = this.Id != null ? string.Copy(this.Id) : this.Id;
            cloned.MacAddress = this.MacAddress != null ? string.Copy(this.MacAddress) : this.MacAddress;
            cloned.Name = this.Name != null ? string.Copy(this.Name) : this.Name;
            cloned.Path = this.Path != null ? string.Copy(this.Path) : this.Path;
            cloned.Uri = this.Uri != null ? string.Copy(this.Uri) : this.Uri;

            return cloned;
        }
    }
}
