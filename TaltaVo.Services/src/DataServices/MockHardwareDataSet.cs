/*
 * Builds a three-level fake inventory of servers, hardware under each server, and devices under
 * each hardware, kept in three static lists. GenerateMockData resets all three lists and calls
 * GenerateServers. Its nested loops create each parent first and pass it down, so children copy
 * the parent's Id, name and enabled state. Counts come from a local Random, while names, device
 * types and serial strings come from the shared static one. Devices are added to their list before
 * their hardware, and hardware before its server.
 */
using TaltaVo.Models;
using TaltaVo.Models.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaltaVo.Services.DataServices
{
    public static class MockHardwareDataSet
    {
        public static List<DeviceModel> DeviceModels;
        public static List<ServerModel> ServerModels;
        public static List<HardwareModel> HardwareModels;

        private static readonly Random random = new Random();

        private static readonly string[] Names = new[] { "Savannah", "Lorene", "Queenie", "Melisa", "Oliver", "Seymour", "Domonique", "Lorelei", "Lakenya", "Odell", "Wallace", "Tammie", "Magaly", "Nelly", "Bobbi", "Selene", "Marisol" };
        private static readonly string[] Surnames = new[] { "Felts", "Fitch", "Collie", "Kaplan", "Swink", "Severino", "Courson", "Noderer", "Brining", "Locsin", "Beckmann", "Hensel", "Dunford" };
        private static readonly NodeType[] HardwareTypes = new NodeType[] { NodeType.HB120, NodeType.BHD120, NodeType.BHD200, NodeType.S3000, NodeType.D2000, NodeType.DSA4000 };

        public static void GenerateMockData(int serverCount, int hardwareCount, int deviceCount, bool random)
        {
            DeviceModels = new List<DeviceModel>();
            HardwareModels = new List<HardwareModel>();
            ServerModels = new List<ServerModel>();
            GenerateServers(serverCount, hardwareCount, deviceCount, random);
        }

        #region Private 

        private static void GenerateServers(int serverCountToGenerate, int hardwareCountToGenerate, int deviceCountToGenerate, bool randomCounts)
        {
            Random rnd = new Random();
            int serverCount = randomCounts ? rnd.Next(1, serverCountToGenerate) : serverCountToGenerate;

            for (int serverIndex = 0; serverIndex < serverCount; serverIndex++)
            {
                var serverModel = CreateServerModel(serverIndex + 1);
                // In random mode this count is redrawn for every server, and the device count
                // below is redrawn for every hardware, so sizes vary from parent to parent.
                int hardwareCount = randomCounts ? rnd.Next(1, hardwareCountToGenerate) : hardwareCountToGenerate;

                for (int hardwareIndex = 0; hardwareIndex < hardwareCount; hardwareIndex++)
                {
                    var hardwareModel = CreateHardwareModel(hardwareIndex + 1, serverModel);

                    int deviceCount = randomCounts ? rnd.Next(1, deviceCountToGenerate) : deviceCountToGenerate;

                    for (int deviceIndex = 0; deviceIndex < deviceCount; deviceIndex++)
                    {
                        var deviceModel = CreateDeviceModel(deviceIndex + 1, hardwareModel);
                        DeviceModels.Add(deviceModel);
                    }

                    HardwareModels.Add(hardwareModel);
                }

                ServerModels.Add(serverModel);
            }
        }

        private static ServerModel CreateServerModel(int index)
        {
            var serverModel = new ServerModel
            {
                Name = string.Format("Server #{0}", index)
            };
            // The Id is set here, before the server is passed to CreateHardwareModel, which copies
            // it into ServerId.
            serverModel.Id = Guid.NewGuid().ToString();
            return serverModel;
        }

        private static HardwareModel CreateHardwareModel(int index, ServerModel serverModel)
        {
            var hardwareModel = new HardwareModel
            {
                Id = Guid.NewGuid().ToString(),
                Name = Names[MockHardwareDataSet.random.Next(0, Names.Length)] + " " + Surnames[MockHardwareDataSet.random.Next(0, Surnames.Length)],
                ServerId = serverModel.Id,
                ServerName = serverModel.Name,
                Enabled = index % 10 != 0,
                DeviceType = NodeType.Hardware,
                Username = "Admin",
                SerialNumber = RandomString(6)
            };
            return hardwareModel;
        }

        private static DeviceModel CreateDeviceModel(int index, HardwareModel hardwareModel)
        {
            // One six-character value fills ProductId, FirmwareVersion, StorageName, MacAddress
            // and SerialNumber alike.
            var serialNumberAndProductNameAndFirmwareVersion = RandomString(6);

            var deviceType = HardwareTypes[MockHardwareDataSet.random.Next(0, HardwareTypes.Length)];

            var deviceModel = new DeviceModel
            {
                DeviceId = Guid.NewGuid().ToString(),
                HardwareId = hardwareModel.Id,
                ServerId = hardwareModel.ServerId,
                Name = deviceType == NodeType.HB120 ? string.Format("Device{0}", index) : string.Format("Device-{0}-{1}", deviceType, index),
                ProductId = serialNumberAndProductNameAndFirmwareVersion,
                FirmwareVersion = serialNumberAndProductNameAndFirmwareVersion,
                HardwareName = hardwareModel.Name,
            };

            deviceModel.DeviceType = deviceType;
            deviceModel.ServerName = hardwareModel.ServerName;
            deviceModel.StorageId = Guid.NewGuid().ToString();
            deviceModel.StorageName = serialNumberAndProductNameAndFirmwareVersion;
            deviceModel.HardwareEnabled = hardwareModel.Enabled;
            // The index is one-based, so devices 5, 10 and so on are disabled, regardless of the
            // HardwareEnabled value copied just above.
            deviceModel.Enabled = index % 5 != 0;
            deviceModel.LastModifiedDate = DateTime.Today;
            deviceModel.Uri = "https://192.168.177.26/path";
            deviceModel.MacAddress = serialNumberAndProductNameAndFirmwareVersion;
            deviceModel.Username = "Admin";
            deviceModel.SerialNumber = serialNumberAndProductNameAndFirmwareVersion;

            return deviceModel;
        }

        public static string RandomString(int length)
        {
            var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ789";
            // Draws each character from a 29-character set with Next(chars.Length), which returns
            // 0 to 28, so any position in the set can be picked.
            return new string(Enumerable.Range(1, length).Select(_ => chars[random.Next(chars.Length)]).ToArray());
        }

        #endregion

    }
}
