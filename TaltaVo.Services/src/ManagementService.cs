/*
 * Implements the management service contract by handing each operation, unchanged, to a static
 * method of DeviceGroupManager, HardwareManager, AuditManager or PerformanceManager, and returning
 * that method's response as it is. The class keeps no state, so its operations share nothing here.
 * Token checks, database access and status codes are all handled in the managers.
 */
using TaltaVo.Models.Request;
using TaltaVo.Models.Response;
using TaltaVo.Services.Managers;

namespace TaltaVo.Services
{
    /// <summary>
    /// The service behind IManagementService: each operation is handed on to its manager.
    /// </summary>
    public class ManagementService : IManagementService
    {
        public GetDeviceGroupsResponse GetDeviceGroups(DeviceGroupsRequest request)
        {
            return DeviceGroupManager.GetDeviceGroups(request);
        }

        public GetDeviceGroupResponse GetDeviceGroup(DeviceGroupRequest request)
        {
            return DeviceGroupManager.GetDeviceGroup(request);
        }

        public GetServerStatisticsResponse GetServerStatistics(ServerStatisticsRequest request)
        {
            return HardwareManager.GetServerStatistics(request);
        }

        public GetStorageStatisticsResponse GetStorageStatistics(StorageStatisticsRequest request)
        {
            return HardwareManager.GetStorageStatistics(request);
        }

        /// <summary>
        /// The hardware listing goes to HardwareManager.GetHardware, whose name differs from this
        /// operation's name.
        /// </summary>
        public GetHardwareListResponse GetHardwareList(HardwareListingRequest request)
        {
            return HardwareManager.GetHardware(request);
        }

        /// <summary>
        /// Both delete operations take a DeleteDeviceGroupRequest. This one removes only the listed
        /// member links of GroupId. DeleteDeviceGroup removes the group, its descendant groups and
        /// all of their links.
        /// </summary>
        public DeleteDeviceGroupResponse DeleteDeviceGroupMembers(DeleteDeviceGroupRequest request)
        {
            return DeviceGroupManager.DeleteDeviceGroupMembers(request);
        }

        public DeleteDeviceGroupResponse DeleteDeviceGroup(DeleteDeviceGroupRequest request)
        {
            return DeviceGroupManager.DeleteDeviceGroup(request);
        }

        public DeleteHardwareResponse DeleteHardware(DeleteHardwareRequest request)
        {
            return HardwareManager.DeleteHardware(request);
        }

        /// <summary>
        /// Create and UpdateGroupMembers share UpdateDeviceGroupsRequest. Only creation inserts
        /// group rows; both then add the missing member links.
        /// </summary>
        public UpdateDeviceGroupResponse CreateDeviceGroup(UpdateDeviceGroupsRequest updateRequest)
        {
            return DeviceGroupManager.CreateDeviceGroup(updateRequest);
        }

        public UpdateDeviceGroupResponse UpdateGroupMembers(UpdateDeviceGroupsRequest request)
        {
            return DeviceGroupManager.UpdateGroupMembers(request);
        }

        public HardwareSettingsResponse GetHardwareSettings(HardwareSettingsRequest request)
        {
            return HardwareManager.GetHardwareSettings(request);
        }

        /// <summary>
        /// The audit entries go to the service log, and AuditManager sets only the status of this
        /// response.
        /// </summary>
        public AuditResponse GetOverflowAudit(AuditRequest request)
        {
            return AuditManager.GetOverflowAudit(request);
        }

        /// <summary>
        /// No request is passed, so no token is checked on this path.
        /// </summary>
        public ServerPerformanceResponse GetSystemPerformance()
        {
            return PerformanceManager.GetSystemPerformance();
        }
    }
}
