/*
 * Builds an in-memory set of device groups with fake members and publishes it through the static
 * DeviceGroupModels list. GenerateMockData resets the list and passes control to GenerateGroups.
 * GenerateGroups decides the counts, creates each group through CreateDeviceGroup, and fills
 * groups with members through GenerateGroupMembers and CreateMember. When child groups are
 * enabled, each top-level group stays empty and its children get the members instead. The list is
 * null until GenerateMockData has run, and each call replaces the previous data.
 */
using TaltaVo.Models;
using TaltaVo.Models.Enum;
using System;
using System.Collections.Generic;

namespace TaltaVo.Services.DataServices
{
    public static class MockDeviceGroupsDataSet
    {
        public static List<DeviceGroupModel> DeviceGroupModels;

        private static readonly Random random = new Random();

        private static readonly string[] Names = new[] { "Savannah", "Lorene", "Queenie", "Melisa", "Oliver", "Seymour", "Domonique", "Lorelei", "Lakenya", "Odell", "Wallace", "Tammie", "Magaly", "Nelly", "Bobbi", "Selene", "Marisol" };
        private static readonly string[] Surnames = new[] { "Felts", "Fitch", "Collie", "Kaplan", "Swink", "Severino", "Courson", "Noderer", "Brining", "Locsin", "Beckmann", "Hensel", "Dunford" };


        #region Methods

        public static void GenerateMockData(int groupCount, int memberCount, bool includeChildGroups, bool random)
        {
            DeviceGroupModels = new List<DeviceGroupModel>();
            GenerateGroups(groupCount, memberCount, includeChildGroups, random);
        }

        #region Private 

        private static void GenerateGroups(int groupCountToGenerate, int memberCountToGenerate, bool includeChildGroups, bool randomCounts)
        {
            Random rnd = new Random();
            // Random.Next excludes its upper bound and throws when that bound is below 1, so
            // random mode yields 1 to groupCountToGenerate - 1 groups, or exactly 1 when the
            // argument is 1.
            int groupCount = randomCounts ? rnd.Next(1, groupCountToGenerate) : groupCountToGenerate;
            int childGroupCount = includeChildGroups ? rnd.Next(1, 30) : 0;
            // Splits the requested members across the children by integer division, e.g. 100
            // members over 7 children gives 14 per child, so a parent ends up near the requested
            // total but not at it (98 here).
            int totalMemberCount = includeChildGroups ? memberCountToGenerate / childGroupCount : memberCountToGenerate;
            int memberCount = randomCounts ? rnd.Next(1, totalMemberCount) : totalMemberCount;

            for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
            {
                var group = CreateDeviceGroup(groupIndex + 1, string.Empty);

                if (childGroupCount > 0)
                {
                    // The parent is added before its children, so each parent is directly followed
                    // by its child groups in the list, and child names restart at 1 under every
                    // parent.
                    DeviceGroupModels.Add(group);

                    for (int childIndex = 0; childIndex < childGroupCount; childIndex++)
                    {
                        var childGroup = CreateDeviceGroup(childIndex + 1, group.Id);
                        GenerateGroupMembers(childGroup, memberCount, randomCounts);
                        DeviceGroupModels.Add(childGroup);
                    }
                }
                else
                {
                    GenerateGroupMembers(group, memberCount, randomCounts);
                    DeviceGroupModels.Add(group);
                }
            }
        }

        private static DeviceGroupModel CreateDeviceGroup(int groupIndex, string parentId)
        {
            var isChild = !string.IsNullOrEmpty(parentId);
            var group = new DeviceGroupModel
            {
                Id = Guid.NewGuid().ToString(),
                ParentId = parentId,
                Name = (isChild ? "ChildGroup-" : "Group-") + groupIndex
            };
            return group;
        }

        private static void GenerateGroupMembers(DeviceGroupModel group, int memberCount, bool random)
        {
            for (int i = 0; i < memberCount; i++)
            {
                group.Members.Add(CreateMember(i));
            }
        }

        private static DeviceMemberModel CreateMember(int index)
        {
            var member = new DeviceMemberModel
            {
                Id = Guid.NewGuid().ToString(),
                Name = Names[MockDeviceGroupsDataSet.random.Next(0, Names.Length)] + " " + Surnames[MockDeviceGroupsDataSet.random.Next(0, Surnames.Length)],
                Enabled = index % 5 != 0,
                Uri = "192.168.177.",
                MacAddress = "B8-27-EB-C3-31-71"
            };
            return member;
        }

        #endregion

        #endregion


    }
}
