/*
 * Builds stream entries for a device from two XML strings it carries: DeviceSettings lists the
 * streams the device offers, and DeviceStreams holds per-stream parameter blocks keyed by hardware
 * id. Each StreamAvailable element is read for codec, frame rate, resolution and multicast
 * address, and its values are added to the device's StreamsAvailable list. When exactly one
 * parameter block matches the stream's Hwid, a second entry with a normalised codec label and live
 * or record flags is added to StreamsActive. Both lists are appended to, not cleared, so repeated
 * calls on the same model add entries again.
 */
using TaltaVo.Models;
using TaltaVo.Services.Mappers;
using log4net;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace TaltaVo.Services.Managers
{
    public class DeviceManager
    {
        protected static readonly ILog Logger = LogManager.GetLogger("OnvifDevices");

        /// <summary>
        /// Add stream models to a device model, based on device model Xmldata (available/supported streams) and device model StreamAvailable (one=available)
        /// </summary>
        public static void AddStreamModels(DeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                Logger.Error("DeviceManager => AddStreamModels : deviceModel is null");
                return;
            }

            Logger.Debug("DeviceManager => AddStreamModels : deviceModelId: " + deviceModel.DeviceId);

            // Despite the variable names, the parameter blocks come from DeviceStreams and the
            // offered streams come from DeviceSettings; both must be non-empty or nothing is
            // added.
            var deviceXmlData = deviceModel.DeviceStreams;
            var deviceStreamsAvailable = deviceModel.DeviceSettings;
            if (string.IsNullOrEmpty(deviceXmlData) || string.IsNullOrEmpty(deviceStreamsAvailable))
            {
                return;
            }

            try
            {
                var availableDoc = new XmlDocument();
                // Malformed XML throws here, before the loop, so the catch below logs it and
                // neither list changes.
                availableDoc.LoadXml(deviceStreamsAvailable);

                var xmlDataDoc = new XmlDocument();
                xmlDataDoc.LoadXml(deviceXmlData);

                if (xmlDataDoc.DocumentElement == null || availableDoc.DocumentElement == null)
                {
                    return;
                }
                
                // Prefixes v and t are bound to whatever namespaces the settings root declares for
                // them, so one set of paths can serve devices that use either prefix.
                var ns = new XmlNamespaceManager(availableDoc.NameTable);
                ns.AddNamespace("v", availableDoc.DocumentElement.GetNamespaceOfPrefix("v"));
                ns.AddNamespace("t", availableDoc.DocumentElement.GetNamespaceOfPrefix("t"));

                // The path has no prefix, so it matches only un-namespaced StreamsAvailable and
                // StreamAvailable elements under the root.
                var availableStreamsNodes = availableDoc.DocumentElement.SelectNodes("StreamsAvailable/StreamAvailable");
                if (availableStreamsNodes == null)
                {
                    return;
                }

                // Each value is read from a Codec child under the stream element; every field has
                // a v-prefixed and a t-prefixed path, tried in that order.
                string nodeCodec = "VideoSourceConfiguration/v:VideoSourceConfiguration/v:SourceToken";
                string nodeCodecT = "VideoSourceConfiguration/t:VideoSourceConfiguration/t:SourceToken";
                string nodeWidth = "VideoEncoderConfiguration/v:Resolution/v:Width";
                string nodeHeight = "VideoEncoderConfiguration/v:Resolution/v:Height";
                string nodeWidthT = "VideoEncoderConfiguration/t:Resolution/t:Width";
                string nodeHeightT = "VideoEncoderConfiguration/t:Resolution/t:Height";
                string nodeFps = "VideoEncoderConfiguration/v:RateControl/v:FrameRateLimit";
                string nodeFpsT = "VideoEncoderConfiguration/t:RateControl/t:FrameRateLimit";
                string nodeStreamingMode = "VideoEncoderConfiguration/v:Multicast/v:Address/v:IPv4Address";
                string nodeStreamingModeT = "VideoEncoderConfiguration/t:Multicast/t:Address/t:IPv4Address";
                // One-based position of the stream, used for the default name "Stream N" and the
                // hinst codec rule.
                int streamIndex = 1;
                foreach (XmlNode availableStream in availableStreamsNodes)
                {
                    if (availableStream == null)
                    {
                        continue;
                    }

                    var hwid = availableStream.Attributes?["Hwid"]?.InnerText;

                    var valueNode = availableStream.SelectSingleNode("Codec" + nodeCodec, ns);
                    if (valueNode == null)
                    {
                        valueNode = availableStream.SelectSingleNode("Codec" + nodeCodecT, ns);
                    }
                    // The indexer returns the first child element named Value, so a missing node
                    // or missing Value leaves the codec null.
                    var streamCodec = valueNode?["Value"]?.InnerText;

                    valueNode = availableStream.SelectSingleNode("Codec" + nodeFps, ns) ?? availableStream.SelectSingleNode("Codec" + nodeFpsT, ns);
                    var streamFps = valueNode?["Value"]?.InnerText;

                    // The v-prefixed Height is tried first, then Width; whichever is found
                    // supplies its single Value as the resolution.
                    valueNode = availableStream.SelectSingleNode("Codec" + nodeHeight, ns);
                    if (valueNode == null)
                    {
                        valueNode = availableStream.SelectSingleNode("Codec" + nodeWidth, ns);
                    }

                    //To get stream resolution
                    string streamResolution = string.Empty;
                    string resolutionValue;

                    if (valueNode != null)
                    {
                        streamResolution = valueNode["Value"]?.InnerText;

                        resolutionValue = streamResolution;
                        // For drivers whose name contains "bsc" in any case, ResolutionValue is
                        // mapped from the raw tag through BoschTagValueMapper while Resolution
                        // keeps the raw tag.
                        if (deviceModel.DriverName.ToLower().Contains("bsc"))
                        {
                            // Bosch types of stream is 0xe,0xa..,etc - lets convert them to values
                            resolutionValue = BoschTagValueMapper.GetStreamTypeValueByTag(valueNode["Value"]?.InnerText, deviceModel.DriverName);
                        }
                    }
                    else
                    {
                        // With no v-prefixed size, the t-prefixed width and height are joined, so
                        // 1920 and 1080 give "1920, 1080"; if either is missing the resolution
                        // stays empty.
                        valueNode = availableStream.SelectSingleNode("Codec" + nodeWidthT, ns);
                        var encWidth = valueNode?["Value"]?.InnerText;

                        valueNode = availableStream.SelectSingleNode("Codec" + nodeHeightT, ns);
                        var encHeight = valueNode?["Value"]?.InnerText;
                        if (!string.IsNullOrEmpty(encWidth) && !string.IsNullOrEmpty(encHeight))
                        {
                           streamResolution = encWidth + ", " + encHeight;
                        }
                        resolutionValue = streamResolution;
                    }

                    valueNode = availableStream.SelectSingleNode("Codec" + nodeStreamingMode, ns);
                    if (valueNode == null)
                    {
                        valueNode = availableStream.SelectSingleNode("Codec" + nodeStreamingModeT, ns);
                    }

                    var streamMode = valueNode?["Value"]?.InnerText;
                    // Selects root children whose element name starts with "parameters_" and whose
                    // Capabilities/Hwid text equals this stream's Hwid.
                    var parameterNodes = xmlDataDoc.DocumentElement.SelectNodes(@"*[starts-with(name(),'parameters_') and Capabilities/Hwid=""" + hwid + @"""]");

                    var streamName = string.Format(@"Stream {0}", streamIndex);
                    XmlNode parametersNode = null;
                    // Only a single match supplies the name; zero or several matches keep "Stream
                    // N".
                    if (parameterNodes != null && parameterNodes.Count == 1 && parameterNodes[0].ParentNode != null)
                    {
                        parametersNode = parameterNodes[0];
                        streamName = parametersNode["Name"]?.InnerText;
                    }

                    var curStream = new DeviceStreamModel()
                    {
                        Hwid = hwid,
                        Codec = streamCodec,
                        Resolution = streamResolution,
                        ResolutionValue = resolutionValue,
                        Fps = streamFps,
                        StreamingMode = streamMode,
                        Name = streamName,
                    };

                    deviceModel.StreamsAvailable.Add(curStream);

                    // An active entry is added only when the match was unique, so a stream can
                    // appear in StreamsAvailable without a StreamsActive counterpart.
                    if (parameterNodes != null && parameterNodes.Count == 1)
                    {
                        if (parametersNode == null)
                        {
                            // Skipping here also skips the index increment, so the next stream
                            // reuses this number.
                            continue;
                        }

                        curStream = new DeviceStreamModel()
                        {
                            Hwid = hwid,
                            Resolution = streamResolution,
                            ResolutionValue = resolutionValue,
                            Fps = streamFps,
                            StreamingMode = streamMode,
                            Name = streamName,
                        };

                        // Example: "H.264" or "h264" becomes "stream_2", "JPEG" becomes
                        // "stream_1", "H.265" becomes "stream_3", and other codecs pass through.
                        // With no codec and a driver name containing "hinst", stream 1 gets
                        // "stream_2" and later streams get their name.
                        curStream.Codec = !string.IsNullOrEmpty(streamCodec)
                            ? streamCodec.Equals("H.264") || streamCodec.Equals("h264") ? "stream_2" : streamCodec.Equals("JPEG") ? "stream_1" : streamCodec.Equals("H.265") ? "stream_3" :  streamCodec : deviceModel.DriverName.Contains("hinst") ? streamIndex < 2  ? "stream_2" : curStream.Name : streamCodec;
                        // Upper-casing turns the labels into "STREAM_2" and so on.
                        curStream.Codec = curStream.Codec?.ToUpper();
                        // A missing element gives null, which converts to false; text other than
                        // true or false throws and ends the loop through the catch.
                        curStream.DefaultLiveStream = Convert.ToBoolean(parametersNode["DefaultLiveStream"]?.InnerText);
                        curStream.RecordStream = Convert.ToBoolean(parametersNode["RecordStream"]?.InnerText);
                        curStream.LiveStream = parametersNode["LiveStream"]?.InnerText;
                        deviceModel.StreamsActive.Add(curStream);
                    }

                    streamIndex++;
                }
            }
            catch (Exception ex)
            {
                // Entries added before the failure stay in both lists.
                Logger.ErrorFormat("Error in gathering new or existing camera stream Name: {0}, pID: {1} xID: {2} - {3}", deviceModel.Name, deviceModel.DeviceId, deviceModel.HardwareName, deviceModel.ServerName);
                Logger.Error(ex.ToString());
            }
        }
    }
}
