/*
 * Runs the hardware listing, statistics and settings jobs of HardwareManager on rows written
 * through TestDb, then checks the models each job returns. DeviceSettings and DeviceStreams are
 * stored on a device and parsed into available and active stream models. HardwareDefinition is
 * stored as a device's setting stream and parsed into option lists for each stream. Each call
 * passes a token stored by TestDb.StoreToken, and the last test expects a missing, unknown or
 * expired token to be refused.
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
    public class HardwareManagerTests
    {
        // Three streams: S1 described with the v: prefix, S2 with the t: prefix, S3 not configured.
        public const string DeviceSettings =
            "<Device xmlns:v='urn:test:v' xmlns:t='urn:test:t'><StreamsAvailable>" +
            "<StreamAvailable Hwid='S1'><CodecVideoSourceConfiguration><v:VideoSourceConfiguration><v:SourceToken><Value>H.264</Value></v:SourceToken></v:VideoSourceConfiguration></CodecVideoSourceConfiguration>" +
            "<CodecVideoEncoderConfiguration><Encoding><Value>H264</Value></Encoding><v:Resolution><v:Height><Value>1080</Value></v:Height></v:Resolution><v:RateControl><v:FrameRateLimit><Value>25</Value></v:FrameRateLimit></v:RateControl>" +
            "<v:Multicast><v:Address><v:IPv4Address><Value>239.0.0.1</Value></v:IPv4Address></v:Address></v:Multicast></CodecVideoEncoderConfiguration></StreamAvailable>" +
            "<StreamAvailable Hwid='S2'><CodecVideoEncoderConfiguration><t:Resolution><t:Width><Value>1280</Value></t:Width><t:Height><Value>720</Value></t:Height></t:Resolution>" +
            "<t:RateControl><t:FrameRateLimit><Value>15</Value></t:FrameRateLimit></t:RateControl><t:Multicast><t:Address><t:IPv4Address><Value>239.0.0.2</Value></t:IPv4Address></t:Address></t:Multicast></CodecVideoEncoderConfiguration></StreamAvailable>" +
            "<StreamAvailable Hwid='S3'/></StreamsAvailable></Device>";

        /// <summary>
        /// Names and flags for the configured streams: S1 is the default live stream and is not
        /// recorded, and S2 is recorded. S3 has no entry, so the listing gives it a fallback name
        /// and leaves it out of the active streams.
        /// </summary>
        public const string DeviceStreams =
            "<Streams><parameters_1><Name>Main stream</Name><DefaultLiveStream>true</DefaultLiveStream><RecordStream>false</RecordStream><LiveStream>Always</LiveStream><Capabilities><Hwid>S1</Hwid></Capabilities></parameters_1>" +
            "<parameters_2><Name>Sub stream</Name><DefaultLiveStream>false</DefaultLiveStream><RecordStream>true</RecordStream><Capabilities><Hwid>S2</Hwid></Capabilities></parameters_2></Streams>";

        /// <summary>
        /// The stream list sits under Hardware/Streams/Stream, and each stream takes its Hwid from
        /// its Index value. The settings sit under Hardware/Stream/Streams, where each element's id
        /// becomes a reference id. Each value attribute chooses the streams an item goes to, with
        /// "#:" matching a stream name or a Hwid.
        /// </summary>
        public const string HardwareDefinition =
            "<Hardware><Streams><Streams/><Stream>" +
            "<Stream><Name>Stream-1</Name><DisplayName>Main</DisplayName><Index value='H1'/></Stream>" +
            "<Stream><Name>Stream-2</Name><DisplayName>Sub</DisplayName><Index value='H2'/></Stream>" +
            "</Stream></Streams><Stream><Streams>" +
            "<FrameRate id='fps'><Listitem value=\"for 'Stream-1'\" unit='Fps'><ListitemFps value='#:Stream-1'><Min>1</Min><Max>30</Max><Default>25</Default></ListitemFps></Listitem></FrameRate>" +
            "<EncodingType id='codec'><Codecs value='#:H2'><Listitem><Default>h264</Default><TestItem><Name>H264</Name><Tag>h264</Tag><DisplayName>H.264</DisplayName></TestItem></Listitem></Codecs></EncodingType>" +
            "<ResolutionType id='res'><Sizes><Listitem><TestItem><Name>1080p</Name><Tag>1920x1080</Tag><DisplayName>1080p</DisplayName></TestItem></Listitem></Sizes></ResolutionType>" +
            "<StreamingMode id='mode'><Modes><Listitem><TestItem value='#:Stream-1'><Name>Multicast</Name><Tag>multicast</Tag><DisplayName>Multicast</DisplayName></TestItem></Listitem></Modes></StreamingMode>" +
            "</Streams></Stream></Hardware>";

        [Fact]
        public void GetServerStatistics_ListsServersWithWebServiceUrlAndStorages()
        {
            var token = TestDb.StoreToken();
            var serverId = TestDb.StoreServer("recorder.local", "7563");
            // The second server is stored with a full URI instead of a host and port, and the test
            // expects that URI back unchanged as its web-service URL.
            var otherId = TestDb.StoreServer(uri: "https://recorder2.local:443/");
            var hardwareId = TestDb.StoreHardware(serverId);
            // Passing false stores a second hardware row that the counts below treat as disabled;
            // the same holds for the second device.
            TestDb.StoreHardware(serverId, false);
            TestDb.StoreDevice(hardwareId);
            TestDb.StoreDevice(hardwareId, false);
            // One storage and one archive for the first server. The archive's retention comes back
            // as the string "10080", while the storage's stays a number.
            TestDb.Execute("INSERT INTO storages (pkid, recorderid, name, path, isdefault, retainminutes, maxsizemb) VALUES (@id, @serverId, 'Local', '/data', 1, 1440, 500)", new { id = TestDb.NewId(), serverId });
            TestDb.Execute("INSERT INTO archives (pkid, storageid, recorderid, name, path, retainminutes) VALUES (@id, 's', @serverId, 'Archive', '/archive', 10080)", new { id = TestDb.NewId(), serverId });

            var response = HardwareManager.GetServerStatistics(new ServerStatisticsRequest { Token = token });

            Assert.Equal(StatusCode.Success, response.Status);
            var server = response.ServerModels.Single(item => item.Id == serverId);
            // When the server row has no full URI, its host and port are joined under the http
            // scheme.
            Assert.Equal("http://recorder.local:7563", server.WebserviceUrl);
            Assert.Equal("https://recorder2.local:443/", response.ServerModels.Single(item => item.Id == otherId).WebserviceUrl);
            // The server has two hardware rows, one enabled and one disabled, and two devices on
            // the enabled hardware, again one of each. The disabled-device count is read from
            // CameraDisabledCount.
            Assert.Equal(new[] { 2, 1, 1, 2, 1, 1 }, new[] { server.HardwareCount, server.HardwareEnabledCount, server.HardwareDisabledCount, server.DeviceCount, server.DeviceEnabledCount, server.CameraDisabledCount });
            var storage = Assert.Single(server.RecordingStorages);
            Assert.Equal(new object[] { "Local", true, 1440, 500 }, new object[] { storage.Name, storage.IsDefault, storage.RetainMinutes, storage.MaxSizeMb });
            Assert.Equal("10080", Assert.Single(server.ArchiveDiskDetails).RetainMinutes);
        }

        [Fact]
        public void GetHardware_ListsDevicesWithStreamsFromTheirXml()
        {
            var token = TestDb.StoreToken();
            var hardwareId = TestDb.StoreHardware(TestDb.StoreServer("localhost", "7563"));
            // The camera and the analog input share the same XML, so any difference between their
            // models comes from the input type alone.
            var cameraId = TestDb.StoreDevice(hardwareId, settings: DeviceSettings, streams: DeviceStreams);
            var inputId = TestDb.StoreDevice(hardwareId, inputType: "analog", settings: DeviceSettings, streams: DeviceStreams);
            // A disabled device with no XML: the unfiltered listing must include it, and the
            // filters below must separate it from the others.
            var disabledId = TestDb.StoreDevice(hardwareId, false);

            // LicenseDeviceCount is set far above the number of stored devices so the license cap
            // drops none of them. The last call sets it to 1 and expects a single device model.
            var response = HardwareManager.GetHardware(new HardwareListingRequest { Token = token, LicenseDeviceCount = 1000000 });

            Assert.Equal(StatusCode.Success, response.Status);
            var camera = response.DeviceModels.Single(item => item.DeviceId == cameraId);
            Assert.Equal(hardwareId, camera.HardwareId);
            // The settings XML is emptied on the returned model, although the available streams
            // were parsed out of it.
            Assert.Equal(string.Empty, camera.DeviceSettings);
            Assert.Equal(new[] { "S1", "S2", "S3" }, camera.StreamsAvailable.Select(item => item.Hwid));
            // S1 and S2 take the Name of their DeviceStreams entry, while S3 has no entry and
            // falls back to "Stream 3".
            Assert.Equal(new[] { "Main stream", "Sub stream", "Stream 3" }, camera.StreamsAvailable.Select(item => item.Name));
            // Resolution joins the values found under Resolution with ", ". S1 has only a height,
            // giving "1080"; S2 has width then height, giving "1280, 720". The unconfigured S3
            // gets an empty string, while its Fps and StreamingMode are null.
            Assert.Equal(new[] { "1080", "1280, 720", "" }, camera.StreamsAvailable.Select(item => item.Resolution));
            Assert.Equal(new[] { "25", "15", null }, camera.StreamsAvailable.Select(item => item.Fps));
            // StreamingMode holds the multicast IPv4 address, read the same way whether the
            // elements carry the v: or the t: prefix.
            Assert.Equal(new[] { "239.0.0.1", "239.0.0.2", null }, camera.StreamsAvailable.Select(item => item.StreamingMode));
            // Only streams named in DeviceStreams become active.
            Assert.Equal(new[] { "S1", "S2" }, camera.StreamsActive.Select(item => item.Hwid));
            var active = camera.StreamsActive[0];
            // The active S1 codec comes from its source token "H.264", which maps to STREAM_2. Its
            // Fps matches S1's frame-rate limit, and its three flags come from the first
            // DeviceStreams entry.
            Assert.Equal(new object[] { "STREAM_2", "25", true, false, "Always" }, new object[] { active.Codec, active.Fps, active.DefaultLiveStream, active.RecordStream, active.LiveStream });
            Assert.Equal(new object[] { "Sub stream", false, true }, new object[] { camera.StreamsActive[1].Name, camera.StreamsActive[1].DefaultLiveStream, camera.StreamsActive[1].RecordStream });
            // The analog input gets no available streams, even though its XML matches the
            // camera's.
            Assert.Empty(response.DeviceModels.Single(item => item.DeviceId == inputId).StreamsAvailable);
            Assert.Contains(response.DeviceModels, item => item.DeviceId == disabledId);

            // The filter value is a JSON object. "enabled" keeps only enabled or only disabled
            // devices, and the second call narrows to one device by a name built as "Device " plus
            // its id.
            var enabledOnly = HardwareManager.GetHardware(new HardwareListingRequest { Token = token, LicenseDeviceCount = 1000000, Filter = new FilterRequest { Value = "{\"enabled\":true}" } });
            Assert.Contains(enabledOnly.DeviceModels, item => item.DeviceId == cameraId);
            Assert.DoesNotContain(enabledOnly.DeviceModels, item => item.DeviceId == disabledId);
            var disabledOnly = HardwareManager.GetHardware(new HardwareListingRequest { Token = token, LicenseDeviceCount = 1000000, Filter = new FilterRequest { Value = "{\"enabled\":false,\"name\":\"Device " + disabledId + "\"}" } });
            Assert.Equal(new[] { disabledId }, disabledOnly.DeviceModels.Select(item => item.DeviceId));

            // With a license for one device, the listing holds exactly one device model although
            // three are stored.
            Assert.Single(HardwareManager.GetHardware(new HardwareListingRequest { Token = token, LicenseDeviceCount = 1 }).DeviceModels);
        }

        [Fact]
        public void GetHardwareSettings_BuildsStreamDefinitionsFromSettingStream()
        {
            var token = TestDb.StoreToken();
            var hardwareId = TestDb.StoreHardware(TestDb.StoreServer());
            // Only this device carries the hardware definition; the second has no setting stream.
            var deviceId = TestDb.StoreDevice(hardwareId, settingStream: HardwareDefinition);
            var withoutSettings = TestDb.StoreDevice(hardwareId);

            // Both device ids are passed as hardware ids. The device without a setting stream
            // yields no model, so the response is expected to hold exactly one.
            var response = HardwareManager.GetHardwareSettings(new HardwareSettingsRequest { Token = token, HardwareIds = new List<string> { deviceId, withoutSettings } });

            Assert.Equal(StatusCode.Success, response.Status);
            var hardware = Assert.Single(response.HardwareModels);
            // The model id is the device id, and each reference id is the id attribute of the
            // matching settings element.
            Assert.Equal(new[] { deviceId, "fps", "codec", "res", "mode" }, new[] { hardware.Id, hardware.FpsRefId, hardware.CodecRefId, hardware.ResolutionRefId, hardware.StreamingModeRefId });
            Assert.Equal(new[] { "H1", "H2" }, hardware.Streams.Select(item => item.Hwid));
            // Index is the 1-based position in the stream list, while Hwid comes from the Index
            // element's value attribute.
            Assert.Equal(new[] { 1, 2 }, hardware.Streams.Select(item => item.Index));
            var main = hardware.Streams[0];
            var sub = hardware.Streams[1];
            // The frame-rate item chosen with "#:Stream-1" reaches only the main stream. Min and
            // Max become doubles, while Default stays the string "25".
            var fps = Assert.Single(main.FpsList);
            Assert.Equal(new object[] { 1d, 30d, "25" }, new object[] { fps.MinValue, fps.MaxValue, fps.DefaultValue });
            Assert.Empty(sub.FpsList);
            Assert.Empty(main.CodecTypeList);
            // The codec list chosen with "#:H2" reaches only the sub stream, matched by Hwid.
            Assert.Equal("h264", Assert.Single(sub.CodecTypeList).Tag);
            Assert.Equal("1920x1080", Assert.Single(main.ResolutionTypeList).Tag);
            // The resolution list has no selector, so both streams receive it.
            Assert.Single(sub.ResolutionTypeList);
            // The streaming-mode selector sits on the TestItem itself and still limits it to the
            // main stream.
            Assert.Equal("multicast", Assert.Single(main.StreamingModeList).Tag);
            Assert.Empty(sub.StreamingModeList);
        }

        [Fact]
        public void EveryJob_RefusesAnUnknownOrExpiredToken()
        {
            var expired = Guid.NewGuid().ToString("N");
            // Stores a token whose expiry lies one minute in the past, so it exists but has
            // expired.
            TestDb.Execute("INSERT INTO tokens (token, expires_utc) VALUES (@expired, @past)", new { expired, past = DateTime.UtcNow.AddMinutes(-1) });

            // Each of the four jobs is tried with a different bad token (expired, unknown, empty
            // and null), and each must throw AccessViolationException.
            Assert.Throws<AccessViolationException>(() => HardwareManager.GetServerStatistics(new ServerStatisticsRequest { Token = expired }));
            Assert.Throws<AccessViolationException>(() => HardwareManager.GetHardware(new HardwareListingRequest { Token = "unknown" }));
            Assert.Throws<AccessViolationException>(() => HardwareManager.GetHardwareSettings(new HardwareSettingsRequest { Token = "" }));
            Assert.Throws<AccessViolationException>(() => HardwareManager.GetStorageStatistics(new StorageStatisticsRequest { Token = null }));
        }
    }
}
