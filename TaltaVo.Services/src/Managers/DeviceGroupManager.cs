/*
 * Keeps device groups in the common database as a tree of device_groups rows (id, parentid, name),
 * with device links in device_group_members. Each public method calls CheckToken outside its try
 * block, so a rejected token throws to the caller, while any later exception is logged and
 * returned as Failure. Reads go through ReadGroups, which attaches members. Create and update
 * share ChangeGroups, which adds missing links in one transaction. Deletion removes a group, its
 * descendants and their links in another transaction.
 */
using TaltaVo.Models;
using TaltaVo.Models.Request;
using TaltaVo.Models.Response;
using TaltaVo.Services.DataServices;
using TaltaVo.Services.Providers;
using Dapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Enum = TaltaVo.Models.Enum;

namespace TaltaVo.Services.Managers
{
    public class DeviceGroupManager
    {
        protected static readonly ILog Logger = LogManager.GetLogger("DeviceGroupManager");

        /// <summary>
        /// The column aliases match the DeviceGroupModel properties so that Dapper can fill them.
        /// Callers append a WHERE clause, or use the string as it is to get every group.
        /// </summary>
        private const string GroupColumns = "SELECT id AS Id, parentid AS ParentId, name AS Name FROM device_groups";

        public static GetDeviceGroupsResponse GetDeviceGroups(DeviceGroupsRequest request)
        {
            CheckToken(request.Token);

            var response = new GetDeviceGroupsResponse();

            try
            {
                Logger.Info("Get Device Groups");

                // Only the exact string "true" switches to generated mock groups, and
                // device_groups is then not read.
                if (ConfigurationManager.AppSettings["UseMock"] == "true")
                {
                    MockDeviceGroupsDataSet.GenerateMockData(10, 100, true, true);
                    response.DeviceGroupModels = MockDeviceGroupsDataSet.DeviceGroupModels;
                }
                else
                {
                    using (var con = SqlConnectionProvider.GetCommonConnection())
                    {
                        response.DeviceGroupModels = ReadGroups(con, GroupColumns, null);
                    }
                }

                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                response.Status = Enum.StatusCode.Failure;
            }

            return response;
        }

        public static GetDeviceGroupResponse GetDeviceGroup(DeviceGroupRequest request)
        {
            CheckToken(request.Token);

            var response = new GetDeviceGroupResponse();

            try
            {
                Logger.InfoFormat("Get Device Group {0} {1}", request.Id, request.Name);

                // An empty ParentId is treated as null, meaning a top-level group, both for the
                // lookup and for a group created below.
                var parentId = string.IsNullOrEmpty(request.ParentId) ? null : request.ParentId;

                using (var con = SqlConnectionProvider.GetCommonConnection())
                {
                    // A given Id decides alone, and Name and ParentId are then ignored. Otherwise
                    // the name is looked up among groups with the same parent. The IS NULL branch
                    // is needed because parentid = NULL never matches in SQL.
                    var group = !string.IsNullOrEmpty(request.Id)
                        ? ReadGroups(con, GroupColumns + " WHERE id = @Id", new { request.Id }).FirstOrDefault()
                        : ReadGroups(con, GroupColumns + " WHERE name = @Name AND (parentid = @parentId OR (parentid IS NULL AND @parentId IS NULL))", new { request.Name, parentId }).FirstOrDefault();

                    if (group == null)
                    {
                        // When nothing is found, a new group is inserted, keeping the requested Id
                        // if one was given. A lookup by an unknown Id therefore creates a group
                        // with that Id. Exists is not set here, which tells the caller the group
                        // is new.
                        group = new DeviceGroupModel { Id = string.IsNullOrEmpty(request.Id) ? Guid.NewGuid().ToString() : request.Id, ParentId = parentId, Name = request.Name };
                        con.Execute("INSERT INTO device_groups (id, parentid, name) VALUES (@Id, @ParentId, @Name)", group);
                        Logger.InfoFormat("Created Device Group {0}", group.Id);
                    }
                    else
                    {
                        group.Exists = true;
                    }

                    response.DeviceGroup = group;
                }

                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                response.Status = Enum.StatusCode.Failure;
            }

            return response;
        }

        public static UpdateDeviceGroupResponse CreateDeviceGroup(UpdateDeviceGroupsRequest request)
        {
            CheckToken(request.Token);

            return ChangeGroups(request, "Create Device Groups", (con, tx, group) =>
            {
                // The id is written back into the request's group object, so ChangeGroups links
                // members to it and the response reports it. For example, an empty Id becomes a
                // fresh GUID.
                group.Id = string.IsNullOrEmpty(group.Id) ? Guid.NewGuid().ToString() : group.Id;
                con.Execute("INSERT INTO device_groups (id, parentid, name) VALUES (@Id, @parentId, @Name)", new { group.Id, parentId = string.IsNullOrEmpty(group.ParentId) ? null : group.ParentId, group.Name }, tx);
            });
        }

        public static UpdateDeviceGroupResponse UpdateGroupMembers(UpdateDeviceGroupsRequest request)
        {
            CheckToken(request.Token);

            // The prepare step does nothing, so each group must already exist under its Id.
            // Members are only added, never removed.
            return ChangeGroups(request, "Update Group Members", (con, tx, group) => { });
        }

        public static DeleteDeviceGroupResponse DeleteDeviceGroupMembers(DeleteDeviceGroupRequest request)
        {
            CheckToken(request.Token);

            var response = new DeleteDeviceGroupResponse();

            try
            {
                Logger.InfoFormat("Delete {0} members of Device Group {1}", request.MemberIds.Count, request.GroupId);

                // With no member ids, nothing is deleted and Success is still returned. Dapper
                // expands IN @MemberIds into one parameter per id.
                if (request.MemberIds.Any())
                {
                    using (var con = SqlConnectionProvider.GetCommonConnection())
                    {
                        con.Execute("DELETE FROM device_group_members WHERE groupid = @GroupId AND deviceid IN @MemberIds", new { request.GroupId, request.MemberIds });
                    }
                }

                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                response.Status = Enum.StatusCode.Failure;
            }

            return response;
        }

        public static DeleteDeviceGroupResponse DeleteDeviceGroup(DeleteDeviceGroupRequest request)
        {
            CheckToken(request.Token);

            var response = new DeleteDeviceGroupResponse();

            try
            {
                Logger.InfoFormat("Delete Device Group {0}", request.GroupId);

                using (var con = SqlConnectionProvider.GetCommonConnection())
                {
                    // BeginTransaction needs a connection that is already open.
                    con.Open();
                    using (var tx = con.BeginTransaction())
                    {
                        var ids = new List<string> { request.GroupId };
                        // children starts as the root list itself, so the first query asks for the
                        // root's children. Each later round adds one generation. Example: root P,
                        // child C and grandchild G give [C], then [G], then an empty list, ending
                        // with ids = [P, C, G].
                        var children = ids;
                        while (children.Any())
                        {
                            // Except(ids) drops ids already collected, so a cycle in parentid
                            // cannot repeat forever. ToList runs the query before AddRange changes
                            // ids.
                            children = con.Query<string>("SELECT id FROM device_groups WHERE parentid IN @children", new { children }, tx).Except(ids).ToList();
                            ids.AddRange(children);
                        }

                        // Links are deleted before their groups, and both deletes commit together.
                        // An exception before Commit leaves the transaction uncommitted, and
                        // disposing it rolls back. A GroupId that matches no row deletes nothing
                        // and still returns Success.
                        con.Execute("DELETE FROM device_group_members WHERE groupid IN @ids", new { ids }, tx);
                        con.Execute("DELETE FROM device_groups WHERE id IN @ids", new { ids }, tx);
                        tx.Commit();
                    }
                }

                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                response.Status = Enum.StatusCode.Failure;
            }

            return response;
        }

        // MARK:- Private Methods

        private static void CheckToken(string token)
        {
            // Checks the token against the database on every call. The exception escapes because
            // callers invoke this before their try blocks.
            if (!TokenValidationProvider.IsTokenValid(token))
            {
                throw new AccessViolationException("Access denied");
            }
        }

        /// <summary>
        /// Runs prepare on each request group, then links its members that the group does not hold
        /// yet; the response names the first group and its members afterwards.
        /// </summary>
        private static UpdateDeviceGroupResponse ChangeGroups(UpdateDeviceGroupsRequest request, string operation, Action<IDbConnection, IDbTransaction, DeviceGroupModel> prepare)
        {
            // MemberIds starts empty, so a request with no groups still returns a list, GroupId
            // keeps its default and Status is Success.
            var response = new UpdateDeviceGroupResponse { MemberIds = new List<string>() };

            try
            {
                Logger.InfoFormat("{0}: {1} groups", operation, request.DeviceGroups.Count);

                using (var con = SqlConnectionProvider.GetCommonConnection())
                {
                    con.Open();
                    using (var tx = con.BeginTransaction())
                    {
                        foreach (var group in request.DeviceGroups)
                        {
                            // prepare runs inside the same transaction, so a created group row and
                            // its links are stored or discarded together.
                            prepare(con, tx, group);

                            var memberIds = con.Query<string>("SELECT deviceid FROM device_group_members WHERE groupid = @Id", new { group.Id }, tx).ToList();
                            // Requested ids are deduplicated and already linked ones are skipped.
                            // Each inserted id joins memberIds, which then lists all links.
                            // Example: stored [d0, d1] and requested [d1, d2, d2] inserts only d2
                            // and ends with [d0, d1, d2].
                            foreach (var memberId in group.Members.Select(item => item.Id).Distinct().Except(memberIds).ToList())
                            {
                                con.Execute("INSERT INTO device_group_members (groupid, deviceid) VALUES (@groupId, @memberId)", new { groupId = group.Id, memberId }, tx);
                                memberIds.Add(memberId);
                            }

                            if (group == request.DeviceGroups.First())
                            {
                                // Only the first request group, compared by reference, fills the
                                // response. Guid.Parse throws on an id that is not a GUID. The
                                // catch then reports Failure, and the uncommitted transaction
                                // stores none of the groups.
                                response.GroupId = Guid.Parse(group.Id);
                                response.MemberIds = memberIds;
                            }
                        }

                        tx.Commit();
                    }
                }

                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                response.Status = Enum.StatusCode.Failure;
            }

            return response;
        }

        /// <summary>
        /// Reads the groups that sql selects, each with its members taken from their device rows.
        /// </summary>
        private static List<DeviceGroupModel> ReadGroups(IDbConnection con, string sql, object values)
        {
            var groups = con.Query<DeviceGroupModel>(sql, values).ToList();
            if (!groups.Any())
            {
                return groups;
            }

            // splitOn "GroupId" maps the columns before GroupId to DeviceMemberModel and GroupId
            // to the string, and Tuple.Create pairs them. The inner JOIN leaves out links whose
            // device row is missing.
            var members = con.Query<DeviceMemberModel, string, Tuple<DeviceMemberModel, string>>(
                "SELECT d.pkid AS Id, d.name AS Name, d.enable AS Enabled, d.uri AS Uri, d.macaddress AS MacAddress, m.groupid AS GroupId FROM device_group_members m JOIN devices d ON d.pkid = m.deviceid WHERE m.groupid IN @ids",
                Tuple.Create, new { ids = groups.Select(item => item.Id) }, splitOn: "GroupId").ToList();

            foreach (var group in groups)
            {
                // Members are matched in memory by exact string comparison of group ids. A group
                // without links gets an empty list.
                group.Members = members.Where(item => item.Item2 == group.Id).Select(item => item.Item1).ToList();
            }

            return groups;
        }
    }
}
