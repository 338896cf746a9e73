/*
 * Reads an XML hardware definition and fills a HardwareModel with its streams and, for each
 * stream, the frame-rate, codec, resolution and streaming-mode settings it supports.
 * AddHardwareSettings is the entry point and hands off to GetHardwareStreamDefinition. That method
 * first builds the stream list from the root Streams element, then runs one pass per setting kind
 * over the Stream/Streams element. Each pass builds SettingDefinition objects, uses GetStreamList
 * to turn a selector string into a subset of streams, and calls AddStreamSettingList to append the
 * setting to those streams. The stream list is shared state: every pass changes the same
 * StreamDefinition objects, and the list is assigned to the hardware only at the end.
 */
using TaltaVo.Models;
using TaltaVo.Models.Enum;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace TaltaVo.Services.Managers
{
    /// <summary>
    /// All members are static and keep no state besides the logger; each call works only on the
    /// model and XML string it is given.
    /// </summary>
    public class HardwareStreamManager
    {
        /// <summary>
        /// The parsing methods log failures here and mostly swallow them, so this log is where a
        /// malformed definition shows up.
        /// </summary>
        protected static readonly ILog Logger = LogManager.GetLogger("HardwareStreamManager");

        /// <summary>
        /// Errors inside the parsing are caught and logged there. Only exceptions that escape that
        /// handling reach this catch, where they are logged and rethrown to the caller.
        /// </summary>
        public static void AddHardwareSettings(HardwareModel hardware, string hardwareDefinition)
        {
            try
            {
                GetHardwareStreamDefinition(hardware, hardwareDefinition);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw ex;
            }

        }

        private static void GetHardwareStreamDefinition(HardwareModel hardware, string hardwareDefinition)
        {
            // A null or empty definition leaves the hardware untouched. It is treated as a normal
            // case and logged at info level.
            if (string.IsNullOrEmpty(hardwareDefinition))
            {
                Logger.InfoFormat("Streams not add by lab in hardware name {0} Hardware Id {1}", hardware.Name, hardware.Id);
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                // Malformed XML throws here and lands in the catch below, which logs and returns
                // without writing any stream data.
                doc.LoadXml(hardwareDefinition);

                if (doc.DocumentElement == null)
                {
                    Logger.InfoFormat("Streams not add by lab in hardware name {0} Hardware Id {1}", hardware.Name, hardware.Id);
                    return;
                }
                // Streams must exist before the setting passes, because every pass attaches its
                // settings to these StreamDefinition objects.
                var allStreams = GetAllStreamList(doc);

                // Test plan sum streaming should have streams even its empty at this case too stream wont add to hardware
                var streamSettingNode = doc.DocumentElement.SelectSingleNode("Stream/Streams");
                // Both the settings element and at least one named stream are required. Otherwise
                // nothing is written to the hardware, not even the RefIds.
                if (streamSettingNode == null || !allStreams.Any())
                {
                    Logger.InfoFormat("Streams not add by lab in hardware name {0} Hardware Id {1}", hardware.Name, hardware.Id);
                    return;
                }
                var settingNode = streamSettingNode.SelectSingleNode("FrameRate");

                // When FrameRate is absent, the RefId becomes null and the frame-rate pass only
                // logs and returns, so no stream gets a frame-rate setting.
                hardware.FpsRefId = settingNode?.Attributes?["id"].InnerText;
                GetStreamFrameRateSettings(settingNode, allStreams);

                settingNode = streamSettingNode.SelectSingleNode("EncodingType");
                hardware.CodecRefId = settingNode?.Attributes?["id"].InnerText;
                GetStreamSettingByType(settingNode, allStreams, SettingType.CodecType);

                // The plural ResolutionTypes element wins over ResolutionType. Only when neither
                // exists does the crop-window fallback run; in that case ResolutionRefId is not
                // set, and the crop-window RefIds are set instead.
                settingNode = streamSettingNode.SelectSingleNode("ResolutionTypes") ?? streamSettingNode.SelectSingleNode("ResolutionType");
                if (settingNode != null)
                {
                    hardware.ResolutionRefId = settingNode.Attributes?["id"].InnerText;
                    GetStreamSettingByType(settingNode, allStreams, SettingType.ResolutionType);
                }
                else
                {
                    // The whole Stream/Streams node is passed because the crop-window elements are
                    // its children. This call has no try of its own, so its exceptions reach the
                    // catch below.
                    GetStreamCropWindow(streamSettingNode, allStreams, hardware);
                }

                settingNode = streamSettingNode.SelectSingleNode("StreamingMode");
                hardware.StreamingModeRefId = settingNode?.Attributes?["id"].InnerText;
                GetStreamSettingByType(settingNode, allStreams, SettingType.StreamingMode);
                // Streams is assigned only after all passes. An exception in any pass leaves
                // Streams unassigned, while the RefIds set before it stay on the hardware.
                hardware.Streams = allStreams;

            }
            catch(Exception ex)
            {
                // The error is swallowed here, so AddHardwareSettings does not see it and the
                // hardware keeps whatever was set before the failure.
                Logger.InfoFormat("Streams not add by lab in hardware name {0} Hardware Id {1}", hardware.Name, hardware.Id);
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Get all supported stream in hardware
        /// </summary>
        private static List<StreamDefinition> GetAllStreamList(XmlDocument doc)
        {
            List<StreamDefinition> streamList = new List<StreamDefinition>();
            try
            {
                // This is the root's direct Streams child, which is separate from the
                // Stream/Streams settings element the caller reads.
                var streamsNode = doc.DocumentElement.SelectSingleNode("Streams");
                if (streamsNode == null)
                    return streamList;
                   
                // The lookup below runs relative to the parent, so only the first inner Streams
                // node is taken; each would read the same Stream/Stream list.
                var allStreamsNode = streamsNode.SelectNodes("Streams[1]");
                if (allStreamsNode == null)
                    return streamList;

                foreach (XmlNode streams in allStreamsNode)
                {
                    var parentNode = streams.ParentNode;
                    if (parentNode == null)
                        continue;

                    // The entries are read from the Stream/Stream children of the outer Streams
                    // element. The inner Streams element only has to exist.
                    var streamNodes = parentNode.SelectNodes("Stream/Stream");
                    if (streamNodes == null)
                        continue;

                    foreach (XmlNode streamNode in streamNodes)
                    {
                        var name = streamNode["Name"]?.InnerText;
                        var displayName = streamNode["DisplayName"]?.InnerText;
                        // Hwid comes from the value attribute of the Index child. It stays null
                        // when Index or the attribute is missing, and such a stream is still
                        // listed.
                        var hwid = streamNode["Index"]?.Attributes["value"]?.InnerText;

                        // Unnamed entries are dropped. This guarantees a non-null Name, which
                        // GetStreamList relies on when it calls Name.Contains and Name.Equals
                        // without a null guard.
                        if (string.IsNullOrEmpty(name))
                            continue;

                        // The numeric index is the text after the first '-' in Name, so "Stream-2"
                        // gives 2 and a name without '-' or with a non-numeric suffix gives 0.
                        int streamIndex = 0;
                        var streamIndexSplit = name.Split('-');
                        if (streamIndexSplit.Length > 1)
                        {
                            int.TryParse(streamIndexSplit[1], out streamIndex);
                        }

                        streamList.Add(new StreamDefinition
                        {
                            Hwid = hwid,
                            Index = streamIndex,
                            Name = name,
                            DisplayName = displayName
                        });
                    }
                }
            }
            catch(Exception ex)
            {
                // The streams read before the exception are kept, so the caller may get a partial
                // list.
                Logger.Error(ex);
            }
            return streamList;
        }

        /// <summary>
        /// Get stream frame rate settings
        /// </summary>
        private static void GetStreamFrameRateSettings(XmlNode settingNode, List<StreamDefinition> streamList)
        {
            if (settingNode == null)
            {
                Logger.InfoFormat("Streams not add by lab");
                return;
            }

            try
            {
                // The FrameRate element's id is copied into every setting this pass creates.
                string id = settingNode.Attributes?["id"].InnerText;

                var listNodes = settingNode.SelectNodes("Listitem");
                if (listNodes == null)
                    return;

                foreach (XmlNode listNode in listNodes)
                {
                    // The stream name is the text between the first two single quotes of the
                    // "value" attribute, so "x 'Stream-1'" gives "Stream-1"; a value without a quote
                    // gives no name.
                    var streamName = listNode.Attributes.Cast<XmlAttribute>()
                        .FirstOrDefault(a => a.Name.Equals("value", StringComparison.InvariantCultureIgnoreCase))?.InnerText?.Split('\'').ElementAtOrDefault(1);
                    // The full value attribute also serves as the fallback stream selector for the
                    // nested items below.
                    var hwid = listNode.Attributes?["value"]?.InnerText;
                    var unit = listNode.Attributes?["unit"]?.InnerText ?? "";

                    // The unit attribute is appended to the element name, so a unit of X selects
                    // descendants named ListitemX. With no unit, every descendant Listitem
                    // matches.
                    var settingNodes = listNode.SelectNodes(".//Listitem" + unit);
                    if (settingNodes == null)
                        continue;

                    foreach (XmlNode node in settingNodes)
                    {
                        var selectStreamHwId = node.Attributes?["value"]?.InnerText;

                        // The nested item's own value attribute wins over its parent's.
                        // GetStreamList decides which streams the resulting selector picks.
                        var supportedStreams = GetStreamList(streamList, selectStreamHwId ?? hwid);

                        var minValue = node["Min"]?.InnerText;
                        var maxValue = node["Max"]?.InnerText;
                        var defaultValue = node["Default"]?.InnerText;

                        if (supportedStreams != null)
                        {
                            var setting = new SettingDefinition();

                            var testItemNodes = node.SelectNodes(".//TestItem");

                            // An item with neither Min nor Max but with TestItem descendants is
                            // read as discrete choices, one setting per TestItem, instead of as a
                            // numeric range.
                            if (minValue == null && maxValue == null && testItemNodes != null && testItemNodes.Count > 0) // for multiple test item
                            {
                                foreach (XmlNode item in testItemNodes)
                                {
                                    setting = new SettingDefinition
                                    {
                                        Id = id,
                                        DefaultValue = defaultValue,
                                        SettingType = SettingType.FrameRate
                                    };

                                    var testItemName = item["Name"]?.InnerText;
                                    var testItemTag = item["Tag"]?.InnerText;
                                    var testItemDisplayName = item["DisplayName"]?.InnerText;

                                    setting.Name = testItemName;
                                    setting.Tag = testItemTag;
                                    setting.DisplayName = testItemDisplayName;
                                    // Here an empty selection falls back to every stream. The
                                    // range branch below keeps an empty selection, so there the
                                    // setting reaches no stream.
                                    supportedStreams = supportedStreams != null && supportedStreams.Count > 0 ? supportedStreams : streamList;
                                    setting.SupportedStreams = supportedStreams.Select(s => s.Hwid).ToList();
                                    // A TestItem that lacks Tag or DisplayName is skipped and is
                                    // never attached to a stream.
                                    if (string.IsNullOrEmpty(setting.Tag))
                                        continue;

                                    if (string.IsNullOrEmpty(setting.DisplayName))
                                        continue;

                                    AddStreamSettingList(streamList, supportedStreams, setting);

                                }
                                // This skips the range setting, so a list-style item never also
                                // yields a Min/Max entry.
                                continue;
                            }


                            // A missing Min or Max becomes 0. The XML's decimals use a dot,
                            // whatever the machine's culture.
                            setting = new SettingDefinition
                            {
                                Id = id,
                                StreamName = streamName,
                                MinValue = !string.IsNullOrEmpty(minValue) ? double.Parse(minValue, CultureInfo.InvariantCulture) : 0,
                                MaxValue = !string.IsNullOrEmpty(maxValue) ? double.Parse(maxValue, CultureInfo.InvariantCulture) : 0,
                                DefaultValue = defaultValue,
                                SettingType = SettingType.FrameRate,
                                SupportedStreams = supportedStreams.Select(s => s.Hwid).ToList()
                            };
                            // Reaching this call means both parses succeeded. A FormatException
                            // from either one ends the whole pass in the catch below, so later
                            // items get no frame-rate setting while earlier ones stay attached.
                            AddStreamSettingList(streamList, supportedStreams, setting);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// One pass serves codec, resolution and streaming-mode elements. Every TestItem under a
        /// matching Listitem of each child becomes one setting of the given type. Unlike the
        /// frame-rate pass, it has no Min/Max range and no Tag or DisplayName filter.
        /// </summary>
        private static void GetStreamSettingByType(XmlNode settingNode, List<StreamDefinition> streamList, SettingType type)
        {
            if (settingNode == null)
            {
                Logger.InfoFormat("Streams Setting Hardwarenode is null as type{0}", type);
                return;
            }

            try
            {
                string id = settingNode.Attributes?["id"].InnerText;

                // For each direct child, its value attribute is the outermost stream selector and
                // its unit attribute names the Listitem elements to read, as in the frame-rate
                // pass.
                foreach (XmlNode childNode in settingNode.ChildNodes)
                {
                    var hwid = childNode.Attributes?["value"]?.InnerText;
                    var unit = childNode.Attributes?["unit"]?.InnerText ?? "";

                    var settingNodes = childNode.SelectNodes(".//Listitem"+unit);
                    if(settingNodes != null)
                    {
                        foreach (XmlNode node in settingNodes)
                        {
                            var selectStreamHwId = node.Attributes?["value"]?.InnerText;
                            var defaultValue = node["Default"]?.InnerText;

                            var testItemNodes = node.SelectNodes(".//TestItem");
                            if (testItemNodes != null)
                            {
                                foreach (XmlNode settingitemNode in testItemNodes)
                                {
                                    var setting = new SettingDefinition
                                    {
                                        Id = id,

                                        DefaultValue = defaultValue,
                                        SettingType = type
                                    };

                                    var testItemHwId = settingitemNode.Attributes?["value"]?.InnerText;
                                    // The selector is the TestItem's own value if present, then
                                    // the Listitem's, then the child's. For example, a TestItem
                                    // without a value under a Listitem valued "#:Stream-1" applies
                                    // only to streams matching Stream-1.
                                    var supportedStreams = GetStreamList(streamList, testItemHwId ?? selectStreamHwId ?? hwid);

                                    setting.Name = settingitemNode["Name"]?.InnerText;
                                    setting.Tag = settingitemNode["Tag"]?.InnerText;
                                    setting.DisplayName = settingitemNode["DisplayName"]?.InnerText;
                                    // An empty selection falls back to all streams, so a selector
                                    // that matches nothing attaches the setting to every stream.
                                    supportedStreams = supportedStreams != null && supportedStreams.Count > 0 ? supportedStreams : streamList;
                                    setting.SupportedStreams = supportedStreams.Select(s => s.Hwid).ToList();

                                    AddStreamSettingList(streamList, supportedStreams, setting);
                                }
                            }
                        }
                    }
                    

                }
            }
            catch (Exception ex)
            {
                // One failure stops the rest of this setting kind, and settings already attached
                // stay on their streams.
                Logger.InfoFormat("Streams Setting not add by lab as type{0}", type);
                Logger.Error(ex);
            }
        }


        /// <summary>
        /// This builds resolution choices from crop-window limits when there is no resolution list.
        /// It makes a minimum entry, a maximum entry and a Custom entry that carries both bounds,
        /// and attaches each one to every stream.
        /// </summary>
        private static void GetStreamCropWindow(XmlNode settingNode, List<StreamDefinition> streamList, HardwareModel hardware)
        {
            if (settingNode == null)
            {
                Logger.InfoFormat("Streams Setting Hardwarenode is null as type ResolutionType");
                return;
            }

            var widthNode = settingNode.SelectSingleNode("CropWindowWidth");
            var heightNode = settingNode.SelectSingleNode("CropWindowHeight");

            // Both dimension elements and both Details children are required. If any is missing,
            // no resolution setting is added and the crop-window RefIds stay unset.
            if (widthNode == null || heightNode == null)
            {
                Logger.InfoFormat("Resolution node is null");
                return;
            }

            var detailsWidth = widthNode.SelectSingleNode("Details");
            var detailsheight = heightNode.SelectSingleNode("Details");
            if (detailsWidth == null || detailsheight == null)
            {
                Logger.InfoFormat("CropWindowDetail node is null");
                return;
            }

            string cropWindowWidthId = widthNode.Attributes?["id"].InnerText;
            hardware.CropWindowWidthRefId = cropWindowWidthId;
            string cropWindowHeightId = heightNode.Attributes?["id"].InnerText;
            hardware.CropWindowHeightRefId = cropWindowHeightId;


            // The setting id joins both element ids, so width id W and height id H give "WxH".
            string id = cropWindowWidthId + "x" + cropWindowHeightId;

            var minwidthValue = detailsWidth["Min"]?.InnerText;
            var maxwidthValue = detailsWidth["Max"]?.InnerText;
            var defaultwidthValue = detailsWidth["Default"]?.InnerText;

            var minheightValue = detailsheight["Min"]?.InnerText;
            var maxheightValue = detailsheight["Max"]?.InnerText;
            var defaultheightValue = detailsheight["Default"]?.InnerText;

            // Sizes are joined as text and never parsed. A Min of 320 and 240 gives "320x240", and
            // a missing element adds an empty string, giving "x240".
            var defaultSize = defaultwidthValue + "x" + defaultheightValue;

            var minsetting = minwidthValue + "x" + minheightValue;
            var maxsetting = maxwidthValue + "x" + maxheightValue;

            var setting = new SettingDefinition
            {
                Id = id,
                DefaultValue = defaultSize,
                Name = minsetting,
                Tag = minsetting,
                DisplayName = minsetting,
                SupportedStreams = streamList.Select(s => s.Hwid).ToList(),
                SettingType = SettingType.ResolutionType
            };

            // Passing streamList as the selection attaches the setting to every stream.
            AddStreamSettingList(streamList, streamList, setting);

            setting = new SettingDefinition
            {
                Id = id,
                DefaultValue = defaultSize,
                Name = maxsetting,
                Tag = maxsetting,
                DisplayName = maxsetting,
                SupportedStreams = streamList.Select(s => s.Hwid).ToList(),
                SettingType = SettingType.ResolutionType
            };

            AddStreamSettingList(streamList, streamList, setting);

            // Name, Tag and DisplayName are the literal "Custom", and the min and max size strings
            // are carried in MinSetting and MaxSetting.
            setting = new SettingDefinition
            {
                Id = id,
                DefaultValue = defaultSize,
                Name = "Custom",
                Tag = "Custom",
                DisplayName = "Custom",
                MinSetting = minsetting,
                MaxSetting = maxsetting,
                SupportedStreams = streamList.Select(s => s.Hwid).ToList(),
                SettingType = SettingType.ResolutionType
            };

            AddStreamSettingList(streamList, streamList, setting);
        }

        /// <summary>
        /// The same SettingDefinition instance is added to every matched stream, so a later change
        /// to it shows on all of them. Streams are matched by Hwid. Setting types outside the four
        /// listed are ignored.
        /// </summary>
        private static void AddStreamSettingList(List<StreamDefinition> streamList, List<StreamDefinition> supportedStreams, SettingDefinition settingDefinition)
        {
            // A null selection means all streams.
            var outputlist = supportedStreams ?? streamList;
            foreach (var item in outputlist)
            {
                // The lookup takes the first stream with an equal Hwid. string.Equals treats two
                // null Hwids as equal, so a selected stream without an Hwid resolves to the first
                // stream without one.
                var stream = streamList.FirstOrDefault(s => string.Equals(s.Hwid, item.Hwid));
                if (stream == null)
                {
                    Logger.InfoFormat("Unknow Stream Name {0}", item.Name);
                    continue;
                }
                switch (settingDefinition.SettingType)
                {
                    case SettingType.CodecType:
                        stream.CodecTypeList.Add(settingDefinition);
                        break;
                    case SettingType.FrameRate:
                        stream.FpsList.Add(settingDefinition);
                        break;
                    case SettingType.ResolutionType:
                        stream.ResolutionTypeList.Add(settingDefinition);
                        break;
                    case SettingType.StreamingMode:
                        stream.StreamingModeList.Add(settingDefinition);
                        break;
                    default:
                        continue;
                }
            }
        }
        
        /// <summary>
        /// This turns a selector string into a subset of streams. The first token is a marker, and
        /// the rest are stream names or Hwids.
        /// </summary>
        private static List<StreamDefinition> GetStreamList(List<StreamDefinition> streamList, string selectedStream)
        {
            // A null or empty selector means every stream.
            if (string.IsNullOrEmpty(selectedStream))
                return streamList;

            // The string is split on any of the listed separators, and repeated tokens are removed
            // before counting, so "#,#" leaves one token.
            var selectedStreamList = selectedStream.Split(new string[] { ":", ";", ",", " ", "\\", "/", "|" }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            // A selector with fewer than two distinct tokens, such as "Stream-1" alone, selects
            // every stream.
            if (selectedStreamList.Count < 2)
                return streamList;

            // The checks run in order and the earlier marker wins. A marker containing "!" adds
            // streams whose Hwid or Name contains the token. A marker ending in "*" keeps the streams
            // whose Name is none of the tokens. A marker ending in "#" adds streams matching the
            // token exactly by Hwid or Name.
            var isContains = selectedStreamList[0].Contains("!");
            bool isAllExcept = !isContains && selectedStreamList[0].EndsWith("*");
            bool isExact = !isAllExcept && selectedStreamList[0].EndsWith("#");

            // With any other marker, the result is empty. A stream that matches several tokens is
            // returned once.
            var outputStream = isAllExcept ? streamList.ToList() : new List<StreamDefinition>();

            // For example, "#:Stream-1,Stream-2" gives the tokens "#", "Stream-1" and "Stream-2",
            // and returns the streams whose Hwid or Name equals either name. "*:Stream-0" returns
            // all streams except the one named Stream-0.
            for (int i = 1; i < selectedStreamList.Count; i++)
            {
                var hwid = selectedStreamList[i];

                if (isContains)
                {
                    // The "!" is also removed from each name token, so "!:!Main" matches streams
                    // whose Hwid or Name contains "Main".
                    hwid = hwid.Replace("!", "");
                    // Hwid may be null and is replaced by an empty string for the test. Name needs
                    // no guard.
                    outputStream.AddRange(streamList.Where(s => (s.Hwid ?? "").Contains(hwid) || s.Name.Contains(hwid)));
                }
                else if (isExact)
                {
                    outputStream.AddRange(streamList.Where(s => (hwid.Equals(s.Hwid) || s.Name.Equals(hwid))));
                }
                else if (isAllExcept)
                {
                    // Exclusion compares Name only, so a token that equals a stream's Hwid but not
                    // its Name removes nothing.
                    outputStream.RemoveAll(s => s.Name.Equals(hwid));
                }                
            }
            return outputStream.Distinct().ToList();
        }
    }
}
