/*
 * Pins down the parsing rules of DeviceManager.AddStreamModels and
 * HardwareStreamManager.AddHardwareSettings with small XML snippets built by helpers. Available
 * and Configured produce a device's settings and streams XML, and AddStreams runs the device parse
 * on them. Settings wraps a fragment in a two-stream hardware definition before parsing it. The
 * cases cover which streams become active, how codecs map to stream constants, how selectors
 * choose streams, culture-independent numbers and crop-window resolutions.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using TaltaVo.Models;
using TaltaVo.Services.Managers;
using Xunit;

namespace TaltaVo.Tests
{
    public class StreamRulesTests
    {
        private static string Available(params string[] codecs)
        {
            // Builds one StreamAvailable per argument, with Hwid S1, S2 and so on; a null codec
            // gives an empty element without a source token.
            var streams = codecs.Select((codec, i) => "<StreamAvailable Hwid='S" + (i + 1) + "'>" + (codec == null ? "" :
                "<CodecVideoSourceConfiguration><v:VideoSourceConfiguration><v:SourceToken><Value>" + codec + "</Value></v:SourceToken></v:VideoSourceConfiguration></CodecVideoSourceConfiguration>") +
                "</StreamAvailable>");
            return "<Device xmlns:v='urn:test:v'><StreamsAvailable>" + string.Concat(streams) + "</StreamsAvailable></Device>";
        }

        private static string Configured(params string[] hwids)
        {
            // Numbers the entries from parameters_0, each named "Configured" and pointing at one
            // Hwid. Repeating a Hwid configures that stream twice.
            return "<Streams>" + string.Concat(hwids.Select((hwid, i) => "<parameters_" + i + "><Name>Configured</Name><Capabilities><Hwid>" + hwid + "</Hwid></Capabilities></parameters_" + i + ">")) + "</Streams>";
        }

        private static DeviceModel AddStreams(string settings, string streams, string driverName = "Generic")
        {
            var device = new DeviceModel { DeviceSettings = settings, DeviceStreams = streams, DriverName = driverName };
            DeviceManager.AddStreamModels(device);
            return device;
        }

        [Fact]
        public void AddStreamModels_ActivatesOnlyAStreamConfiguredExactlyOnce()
        {
            // S2 is configured twice, so it stays inactive and keeps the fallback name "Stream 2";
            // S3 has no entry at all.
            var device = AddStreams(Available("H.264", "H.264", "H.264"), Configured("S1", "S2", "S2"));

            Assert.Equal(new[] { "Configured", "Stream 2", "Stream 3" }, device.StreamsAvailable.Select(item => item.Name));
            Assert.Equal("S1", Assert.Single(device.StreamsActive).Hwid);
        }

        [Theory]
        [InlineData("JPEG", "Generic", "STREAM_1")]
        [InlineData("h264", "Generic", "STREAM_2")]
        [InlineData("H.265", "Generic", "STREAM_3")]
        [InlineData("mpeg4", "Generic", "MPEG4")]
        [InlineData(null, "hinst 2", "STREAM_2")]
        [InlineData(null, "Generic", null)]
        public void AddStreamModels_MapsTheCodecOfAnActiveStream(string codec, string driverName, string expected)
        {
            // JPEG maps to STREAM_1, h264 to STREAM_2 and H.265 to STREAM_3, while other codecs
            // such as mpeg4 are upper-cased. With no codec, only the "hinst 2" driver gets
            // STREAM_2 and other drivers get null.
            var device = AddStreams(Available(codec), Configured("S1"), driverName);

            Assert.Equal(expected, Assert.Single(device.StreamsActive).Codec);
        }

        [Fact]
        public void AddStreamModels_NamesLaterCodeclessHinstStreamsByTheirName()
        {
            // Two streams without a codec, only the second configured, under a root element not
            // named Streams. The codec becomes the upper-cased configured name.
            var device = AddStreams(Available(null, null), "<Root><parameters_1><Name>Second</Name><Capabilities><Hwid>S2</Hwid></Capabilities></parameters_1></Root>", "hinst 2");

            Assert.Equal("SECOND", Assert.Single(device.StreamsActive).Codec);
        }

        [Fact]
        public void AddStreamModels_GivesBoschHexStreamTypesAsValues()
        {
            var settings = "<Device xmlns:v='urn:test:v'><StreamsAvailable><StreamAvailable Hwid='S1'><CodecVideoEncoderConfiguration><v:Resolution><v:Width><Value>0xe</Value></v:Width></v:Resolution></CodecVideoEncoderConfiguration></StreamAvailable></StreamsAvailable></Device>";

            var stream = Assert.Single(AddStreams(settings, Configured("S1"), "BSC Dinion").StreamsAvailable);

            Assert.Equal("0xe", stream.Resolution);
            // Resolution keeps the raw text, while ResolutionValue holds its hexadecimal value:
            // 0xe is 14.
            Assert.Equal("14", stream.ResolutionValue);
        }

        private static HardwareModel Settings(string streamSettings)
        {
            // Stream-1 gets Hwid H1 and Stream-2 gets H2, and the fragment goes into the settings
            // section.
            var definition = "<Hardware><Streams><Streams/><Stream>" +
                "<Stream><Name>Stream-1</Name><Index value='H1'/></Stream><Stream><Name>Stream-2</Name><Index value='H2'/></Stream>" +
                "</Stream></Streams><Stream><Streams>" + streamSettings + "</Streams></Stream></Hardware>";
            var hardware = new HardwareModel { Id = "hw" };
            HardwareStreamManager.AddHardwareSettings(hardware, definition);
            return hardware;
        }

        [Theory]
        [InlineData("#:Stream-1", "H1")]
        [InlineData("#:H2", "H2")]
        [InlineData("!:2", "H2")]
        [InlineData("*:Stream-1", "H2")]
        [InlineData("*:Stream-1,Stream-2", "")]
        [InlineData("!:Stream,1", "H1,H2")]
        [InlineData("Stream-1", "H1,H2")]
        [InlineData("?:Stream-1", "")]
        public void FrameRateSelector_PicksTheStreamsItNames(string selector, string expected)
        {
            // The selector sits on an inner Listitem inside an outer one labelled for Stream-1,
            // and the results show that label limits nothing. "#:" matches a name or Hwid, "*:"
            // takes every stream not listed, and a value without a prefix gives both streams. "?:"
            // gives none, "!:2" gives H2, and "!:Stream,1" gives both.
            var hardware = Settings("<FrameRate id='fps'><Listitem value=\"for 'Stream-1'\"><Listitem value='" + selector + "'><Min>1</Min><Max>30</Max></Listitem></Listitem></FrameRate>");

            // A stream's Hwid is listed once for each frame-rate item it received.
            Assert.Equal(expected, string.Join(",", hardware.Streams.SelectMany(item => item.FpsList.Select(setting => item.Hwid))));
        }

        [Fact]
        public void FrameRate_ReadsDottedDecimalsForAStreamWithoutIndexBesideOthers()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal separator, so "0.5" reads as 0.5 only if
            // parsing ignores the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var hardware = new HardwareModel { Id = "hw" };
                // Stream-0 has no Index element, so its Hwid is null, yet it keeps its place and
                // Stream-1 stays second.
                HardwareStreamManager.AddHardwareSettings(hardware, "<Hardware><Streams><Streams/><Stream><Stream><Name>Stream-0</Name></Stream><Stream><Name>Stream-1</Name><Index value='H1'/></Stream></Stream></Streams>" +
                    "<Stream><Streams><FrameRate id='fps'><Listitem value='#:Stream-1'><Listitem><Min>0.5</Min><Max>7.5</Max></Listitem></Listitem></FrameRate></Streams></Stream></Hardware>");

                Assert.Equal(new[] { null, "H1" }, hardware.Streams.Select(item => item.Hwid));
                var fps = Assert.Single(hardware.Streams[1].FpsList);
                Assert.Equal(new[] { 0.5, 7.5 }, new[] { fps.MinValue, fps.MaxValue });
            }
            finally
            {
                // Restores the culture so later tests on this thread parse as before.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TestItems_WithAnEmptySelectionGoToEveryStream()
        {
            // "?:none" matches no stream, and the codec item then goes to every stream.
            var hardware = Settings("<EncodingType id='codec'><Codecs value='?:none'><Listitem><TestItem><Tag>h264</Tag><DisplayName>H.264</DisplayName></TestItem></Listitem></Codecs></EncodingType>");

            Assert.All(hardware.Streams, item => Assert.Equal("h264", Assert.Single(item.CodecTypeList).Tag));
        }

        [Fact]
        public void CropWindow_GivesMinimumMaximumAndCustomResolutionsToEveryStream()
        {
            var hardware = Settings("<CropWindowWidth id='W'><Details><Min>64</Min><Max>1920</Max><Default>1280</Default></Details></CropWindowWidth>" +
                "<CropWindowHeight id='H'><Details><Min>48</Min><Max>1080</Max><Default>720</Default></Details></CropWindowHeight>");

            // Width and height take their reference ids from the crop-window elements, and no
            // resolution reference id is set.
            Assert.Equal(new[] { "W", "H", null }, new[] { hardware.CropWindowWidthRefId, hardware.CropWindowHeightRefId, hardware.ResolutionRefId });
            foreach (var stream in hardware.Streams)
            {
                // Each stream gets the minimum size, the maximum size and a Custom entry, with
                // widths and heights paired as 64x48 and 1920x1080.
                Assert.Equal(new[] { "64x48", "1920x1080", "Custom" }, stream.ResolutionTypeList.Select(item => item.Tag));
                // Every entry's Id joins the two reference ids with "x", and its default pairs the
                // two defaults.
                Assert.All(stream.ResolutionTypeList, item => Assert.Equal(new[] { "WxH", "1280x720" }, new[] { item.Id, item.DefaultValue }));
                // The Custom entry carries the paired minimum and maximum as its limits.
                Assert.Equal(new[] { "64x48", "1920x1080" }, new[] { stream.ResolutionTypeList[2].MinSetting, stream.ResolutionTypeList[2].MaxSetting });
            }
        }
    }
}
