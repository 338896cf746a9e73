/*
 * Integration tests of DeviceGroupManager against the test database. Each test seeds its own
 * token, hardware and devices through TestDb, calls one manager method, then checks both the
 * response and the rows in device_groups and device_group_members. xUnit builds a new instance per
 * test, so every test gets fresh devices. Groups get random names, so rows left by other tests do
 * not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaVo.Models;
using TaltaVo.Models.Enum;
using TaltaVo.Models.Request;
using TaltaVo.Services.Managers;
using Xunit;

namespace TaltaVo.Tests
{
    public class DeviceGroupManagerTests
    {
        /// <summary>
        /// A token stored in the database, so that the managers' token check passes.
        /// </summary>
        private readonly string token = TestDb.StoreToken();
        private readonly string[] devices;

        public DeviceGroupManagerTests()
        {
            var hardwareId = TestDb.StoreHardware(TestDb.StoreServer());
            // Three devices on one hardware row. The second is stored with false, which the
            // GetDeviceGroups test expects to read back as Enabled false.
            devices = new[] { TestDb.StoreDevice(hardwareId), TestDb.StoreDevice(hardwareId, false), TestDb.StoreDevice(hardwareId) };
        }

        /// <summary>
        /// Builds a group model with a random name and one member per given id. A null or empty id
        /// lets CreateDeviceGroup assign a new GUID.
        /// </summary>
        private static DeviceGroupModel Group(string id, string parentId, params string[] memberIds)
        {
            return new DeviceGroupModel { Id = id, ParentId = parentId, Name = "Group " + Guid.NewGuid(), Members = memberIds.Select(item => new DeviceMemberModel { Id = item }).ToList() };
        }

        private string[] StoredMembers(string groupId)
        {
            return TestDb.Query<string>("SELECT deviceid FROM device_group_members WHERE groupid = @groupId ORDER BY deviceid", new { groupId });
        }

        /// <summary>
        /// Returns the id the response reports for the single group, so a group created without an
        /// id yields its generated GUID.
        /// </summary>
        private string Create(DeviceGroupModel group)
        {
            return DeviceGroupManager.CreateDeviceGroup(new UpdateDeviceGroupsRequest { Token = token, DeviceGroups = new List<DeviceGroupModel> { group } }).GroupId.ToString();
        }

        [Fact]
        public void CreateDeviceGroup_StoresTheGroupsWithTheirMembers()
        {
            var child = Group(null, null, devices[2]);
            // The first group has an empty id and lists devices[0] twice, so it gets a new GUID
            // and only two links. The response describes only this first group. The second group's
            // generated id is written back into child.
            var response = DeviceGroupManager.CreateDeviceGroup(new UpdateDeviceGroupsRequest { Token = token, DeviceGroups = new List<DeviceGroupModel> { Group("", null, devices[0], devices[1], devices[0]), child } });

            Assert.Equal(StatusCode.Success, response.Status);
            Assert.Equal(devices.Take(2).OrderBy(item => item), response.MemberIds.OrderBy(item => item));
            Assert.Equal(devices.Take(2).OrderBy(item => item), StoredMembers(response.GroupId.ToString()));
            Assert.Equal(new[] { devices[2] }, StoredMembers(child.Id));
        }

        [Fact]
        public void GetDeviceGroups_ListsEveryGroupWithMembersFromTheirDevices()
        {
            var groupId = Create(Group(null, null, devices[0], devices[1]));

            var response = DeviceGroupManager.GetDeviceGroups(new DeviceGroupsRequest { Token = token });

            Assert.Equal(StatusCode.Success, response.Status);
            var group = response.DeviceGroupModels.Single(item => item.Id == groupId);
            var disabled = group.Members.Single(item => item.Id == devices[1]);
            // Member fields come from the device rows joined in ReadGroups. The expected name, Uri
            // and MAC address are the values this test expects StoreDevice to have written.
            Assert.Equal(new object[] { 2, "Device " + devices[1], false, "http://camera/" + devices[1], "00-11-22-33-44-55" }, new object[] { group.Members.Count, disabled.Name, disabled.Enabled, disabled.Uri, disabled.MacAddress });
        }

        [Fact]
        public void GetDeviceGroup_FindsByIdOrByNameUnderItsParentAndElseCreates()
        {
            var parent = Group(Guid.NewGuid().ToString(), null);
            var child = Group(null, parent.Id, devices[0], devices[1]);
            Create(parent);
            var childId = Create(child);

            var byId = DeviceGroupManager.GetDeviceGroup(new DeviceGroupRequest { Token = token, Id = childId });
            var byName = DeviceGroupManager.GetDeviceGroup(new DeviceGroupRequest { Token = token, Name = child.Name, ParentId = parent.Id });
            // No top-level group has the child's name, so this lookup creates a new group with a
            // fresh id and a null parent instead of finding the child.
            var created = DeviceGroupManager.GetDeviceGroup(new DeviceGroupRequest { Token = token, Name = child.Name });

            Assert.True(byId.DeviceGroup.Exists);
            Assert.Equal(2, byId.DeviceGroup.Members.Count);
            Assert.Equal(new object[] { StatusCode.Success, childId, true }, new object[] { byName.Status, byName.DeviceGroup.Id, byName.DeviceGroup.Exists });
            Assert.False(created.DeviceGroup.Exists);
            Assert.NotEqual(childId, created.DeviceGroup.Id);
            Assert.Equal(1, TestDb.Scalar<int>("SELECT COUNT(*) FROM device_groups WHERE id = @Id AND parentid IS NULL", new { created.DeviceGroup.Id }));
        }

        [Fact]
        public void UpdateGroupMembers_AddsNewMembersOnce()
        {
            var groupId = Create(Group(null, null, devices[0], devices[1]));

            // The group already links devices[0] and devices[1]. Sending devices[1] and devices[2]
            // adds only devices[2]; StoredMembers would show devices[1] twice if it were inserted
            // again.
            var response = DeviceGroupManager.UpdateGroupMembers(new UpdateDeviceGroupsRequest { Token = token, DeviceGroups = new List<DeviceGroupModel> { Group(groupId, null, devices[1], devices[2]) } });

            Assert.Equal(StatusCode.Success, response.Status);
            Assert.Equal(groupId, response.GroupId.ToString());
            Assert.Equal(devices.OrderBy(item => item), response.MemberIds.OrderBy(item => item));
            Assert.Equal(devices.OrderBy(item => item), StoredMembers(groupId));
        }

        [Fact]
        public void DeleteDeviceGroupMembers_RemovesOnlyTheNamedMembers()
        {
            var groupId = Create(Group(null, null, devices));

            var response = DeviceGroupManager.DeleteDeviceGroupMembers(new DeleteDeviceGroupRequest { Token = token, GroupId = groupId, MemberIds = new List<string> { devices[0], devices[2] } });

            Assert.Equal(StatusCode.Success, response.Status);
            Assert.Equal(new[] { devices[1] }, StoredMembers(groupId));
        }

        [Fact]
        public void DeleteDeviceGroup_RemovesTheGroupItsChildGroupsAndTheirMemberLinks()
        {
            var parent = Group(Guid.NewGuid().ToString(), null, devices[0], devices[1]);
            var child = Group(Guid.NewGuid().ToString(), parent.Id, devices[2]);
            var grandchild = Group(Guid.NewGuid().ToString(), child.Id, devices[0]);
            var sibling = Group(Guid.NewGuid().ToString(), null, devices[0]);
            // The tree is three levels deep, so the descendant walk must run more than one round.
            // The sibling shares devices[0] to show that link removal stays inside the deleted
            // tree.
            foreach (var group in new[] { parent, child, grandchild, sibling })
            {
                Create(group);
            }

            var response = DeviceGroupManager.DeleteDeviceGroup(new DeleteDeviceGroupRequest { Token = token, GroupId = parent.Id });

            Assert.Equal(StatusCode.Success, response.Status);
            var ids = new[] { parent.Id, child.Id, grandchild.Id };
            Assert.Equal(0, TestDb.Scalar<int>("SELECT COUNT(*) FROM device_groups WHERE id IN @ids", new { ids }));
            Assert.Equal(0, TestDb.Scalar<int>("SELECT COUNT(*) FROM device_group_members WHERE groupid IN @ids", new { ids }));
            Assert.Equal(new[] { devices[0] }, StoredMembers(sibling.Id));
        }

        [Fact]
        public void GroupOperations_RefuseABadTokenBeforeTouchingTheDatabase()
        {
            var groupId = Create(Group(null, null, devices[0], devices[1]));

            // A bad token throws out of the manager instead of returning a Failure status, and the
            // group's two links remain.
            Assert.Throws<AccessViolationException>(() => DeviceGroupManager.DeleteDeviceGroup(new DeleteDeviceGroupRequest { Token = "unknown", GroupId = groupId }));
            Assert.Equal(2, StoredMembers(groupId).Length);
        }
    }
}
