/*
 * Describes a device group in a tree, linked to its parent by ParentId and holding its member
 * devices as DeviceMemberModel items. Clone produces a copy with its own member list, cloning each
 * member through DeviceMemberModel.Clone and stamping it with the group's SiteId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaVo.Models.Enum;

namespace TaltaVo.Models
{
    public class DeviceGroupModel : ICloneable
    {
        public DeviceGroupModel()
        {
            Members = new List<DeviceMemberModel>();
        }

        public Guid SiteId { get; set; }
        public string Id { get; set; }
        public string ParentId { get; set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            // Trims on assignment, so "  Lobby " is stored as "Lobby"; null passes through as
            // null.
            set { _name = value?.Trim(); }
        }
        public int Level { get; set; }
        public bool Exists { get; set; }
        /// <summary>
        /// False both when Members was set to null and when the list is empty.
        /// </summary>
        public bool HasChildren => Members != null && Members.Any();
        public List<DeviceMemberModel> Members { get; set; }
        public string Path { get; set; }

        public object Clone()
        {
            var cloned = (DeviceGroupModel)MemberwiseClone();

            cloned.SiteId = this.SiteId;
            cloned.Id = this.Id != null ? string.Copy(this.Id) : this.Id;
            cloned.ParentId = this.ParentId != null ? string.Copy(this.ParentId) : this.ParentId;
            cloned.Name = this.Name != null ? string.Copy(this.Name.Trim()) : this.Name;
            cloned.Exists = this.Exists;
            cloned.Level = this.Level;
            cloned.Path = this.Path != null ? string.Copy(this.Path) : this.Path;
            // A new list keeps later adds or removes on the clone from touching the original
            // group's members.
            cloned.Members = new List<DeviceMemberModel>();

            if (this.Members != null && this.Members.Any())
            {
                foreach (var member in this.Members)
                {
                    var cloneMember = (DeviceMemberModel)member.Clone();
                    // The cloned members always carry the group's SiteId, even where the originals
                    // held a different one.
                    cloneMember.SiteId = this.SiteId;
                    cloned.Members.Add(cloneMember);
                }
            }

            return cloned;
        }
    }
}
