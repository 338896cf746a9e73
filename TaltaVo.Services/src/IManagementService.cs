/*
 * Declares the WCF service contract for device groups, hardware, statistics, audit and
 * performance, with each method exposed as an operation through OperationContract.
 */
using TaltaVo.Models.Request;
using TaltaVo.Models.Response;
using System.ServiceModel;

namespace TaltaVo.Services
{
    [ServiceContract]
    public interface IManagementService
    {
        [OperationContract]
        GetDeviceGroupsResponse GetDeviceGroups(DeviceGroupsRequest request);

        [OperationContract]
        GetDeviceGroupResponse GetDeviceGroup(DeviceGroupRequest request);

        [OperationContract]
        GetServerStatisticsResponse GetServerStatistics(ServerStatisticsRequest request);

        [OperationContract]
        GetStorageStatisticsResponse GetStorageStatistics(StorageStatisticsRequest request);

        [OperationContract]
        GetHardwareListResponse GetHardwareList(HardwareListingRequest request);

        /// <summary>
        /// Shares DeleteDeviceGroupRequest and DeleteDeviceGroupResponse with DeleteDeviceGroup, so
        /// one request type serves both removing members and removing a whole group.
        /// </summary>
        [OperationContract]
        DeleteDeviceGroupResponse DeleteDeviceGroupMembers(DeleteDeviceGroupRequest request);

        [OperationContract]
        DeleteDeviceGroupResponse DeleteDeviceGroup(DeleteDeviceGroupRequest request);

        [OperationContract]
        DeleteHardwareResponse DeleteHardware(DeleteHardwareRequest request);

        /// <summary>
        /// CreateDeviceGroup and UpdateGroupMembers take the same UpdateDeviceGroupsRequest and
        /// return the same response type.
        /// </summary>
        [OperationContract]
        UpdateDeviceGroupResponse CreateDeviceGroup(UpdateDeviceGroupsRequest updateRequest);

        [OperationContract]
        UpdateDeviceGroupResponse UpdateGroupMembers(UpdateDeviceGroupsRequest request);

        [OperationContract]
        HardwareSettingsResponse GetHardwareSettings(HardwareSettingsRequest request);

        [OperationContract]
        AuditResponse GetOverflowAudit(AuditRequest request);

        /// <summary>
        /// This is the only operation that takes no request parameter.
        /// </summary>
        [OperationContract]
        ServerPerformanceResponse GetSystemPerformance();
    }
}
