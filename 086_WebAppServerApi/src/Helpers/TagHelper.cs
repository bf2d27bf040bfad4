/*
 * Turns runtime tag objects (single tags, tag managers and vectors) into strings for the web API,
 * and subscribes tag properties for polling clients. The name and value helpers branch on the
 * runtime type and recurse through children. They join each child's text with the "</>" separator
 * and trim the trailing one at each level. SubscribeTags resolves each requested name and builds
 * one ChangedItemWithType per request. It registers change events and page ids in static
 * dictionaries on WebApiServer, under locks. The other public methods drain what a WebViewer has
 * gathered between polls: removed properties, pending changed items, and a per-document version
 * check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using WebAppServerApi.Classes;

namespace WebAppServerApi.Helpers
{
    public class TagHelper
    {
        /// <summary>
        /// A single static engine instance shared by every call; SubscribeTags uses it to create
        /// the change events it registers.
        /// </summary>
        public static WebApiServer engine = new WebApiServer();


        /// <summary>
        /// Input that is not an ITag, TagManager or AbstractVector gives an empty string.
        /// Containers recurse back into this method, so nested groups come out flat: a manager
        /// holding A and a vector of B and C builds "A&lt;/&gt;B&lt;/&gt;C&lt;/&gt;", which trims
        /// to "A&lt;/&gt;B&lt;/&gt;C".
        /// </summary>
        public static string GetTagNames(ITypeString tag)
        {
            var result = "";
            if (tag is ITag)
            {
                result = GetTagName((ITag)tag);
            }
            else if (tag is TagManager)
            {
                result = GetManagerNames((TagManager)tag);
            }
            else if (tag is AbstractVector)
            {
                result = GetVectorNames((AbstractVector)tag);
            }

            // Only one trailing separator is removed; inner calls have already trimmed their own
            // before the caller appends another.
            if (result.EndsWith("</>"))
            {
                result = result.Substring(0, result.Length - "</>".Length);
            }

            return result.Replace("\\", "/");
        }

        /// <summary>
        /// Keeps the last path segment and drops every space: "Area\Pump 1" becomes "Area/Pump 1",
        /// then "Pump 1", then "Pump1".
        /// </summary>
        private static string GetTagName(ITag tag)
        {
            string name = (string)tag.Name.Value;
            name = name.Replace("\\", "/");
            if (name.Contains('/'))
            {
                name = name.Split('/')[name.Split('/').Length - 1];
            }
            return name.Replace(" ", "");
        }

        private static string GetManagerNames(TagManager tag)
        {
            string result = "";

            // The cast throws InvalidCastException if Tags is not an IList<object>; entries that
            // are not ITypeString are skipped silently.
            foreach (object subtag in (IList<object>)tag.Tags)
            {
                ITypeString currentTag = subtag as ITypeString;
                if (currentTag != null)
                {
                    result += GetTagNames(currentTag) + "</>";
                }
            }
            return result;

        }

        private static string GetVectorNames(AbstractVector tag)
        {
            string result = "";

            // Reset rewinds the vector's own enumerator before the walk, so a cursor left by an
            // earlier pass over the same object does not shorten this one.
            tag.Reset();
            while (tag.MoveNext())
            {
                result += GetTagNames(tag.Current) + "</>";
            }
            return result;
        }

        /// <summary>
        /// Unlike GetTagNames, only Vector1Dim instances take the vector branch; other vector types
        /// fall through and yield an empty string.
        /// </summary>
        public static string GetValuesFromTag(ITypeString tag, string member)
        {
            string result = "";
            if (tag is ITag)
            {
                result = GetValuesFromTag((ITag)tag, member);
            }
            else if (tag is TagManager)
            {
                result = GetManagerValues((TagManager)tag, member);
            }
            else if (tag is Vector1Dim)
            {
                result = GetVectorValues((AbstractVector)tag, member);
            }

            if (result.EndsWith("</>"))
            {
                result = result.Substring(0, result.Length - "</>".Length);
            }
            return result;

        }

        /// <summary>
        /// A null or empty member reads property index 0. If the lookup returns a negative index,
        /// or GetProperty returns null, the tag's Value property is used instead. So an unknown
        /// member name still yields the main value string rather than an error.
        /// </summary>
        public static string GetValuesFromTag(ITag tag, string member)
        {
            int currentIndex = 0;
            if (!string.IsNullOrEmpty(member))
            {
                currentIndex = tag.GetPropertyIndex(member);
            }

            ITagProperty currentProperty = null;
            if (currentIndex >= 0)
            {
                currentProperty = tag.GetProperty(currentIndex);
            }

            if (currentProperty == null)
            {
                currentProperty = tag.Value;
            }
            return currentProperty.ValueString;
        }

        /// <summary>
        /// An empty member collects every child's default value. A non-empty member stops at the
        /// first child whose AtomicName equals it. A null member is not treated like an empty one:
        /// hasMember is false and member == "" is false, so only children whose AtomicName is null
        /// match. Children are queried with a null member, which applies the same rule inside
        /// nested managers.
        /// </summary>
        private static string GetManagerValues(TagManager tag, string member)
        {
            string result = "";
            bool hasMember = !string.IsNullOrEmpty(member);
            foreach (object subtag in (IList<object>)tag.Tags)
            {
                ITypeString currentTag = subtag as ITypeString;
                if (currentTag == null)
                {
                    continue;
                }
                if (currentTag.AtomicName == member || member == "")
                {
                    result += GetValuesFromTag(currentTag, null) + "</>";
                    if (hasMember)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The member is passed unchanged to every element, so each element resolves it on its own.
        /// </summary>
        private static string GetVectorValues(AbstractVector tag, string member)
        {
            string result = "";

            tag.Reset();
            while (tag.MoveNext())
            {
                result += GetValuesFromTag(tag.Current, member) + "</>";
            }
            return result;
        }
        /// <summary>
        /// Same dispatch as GetValuesFromTag, but the names are returned as stored, with no slash
        /// conversion or path stripping.
        /// </summary>
        public static string GetNameFromTag(ITypeString tag, string member)
        {
            string result = "";
            if (tag is ITag)
            {
                result = GetTagName((ITag)tag, member);
            }
            else if (tag is TagManager)
            {
                result = GetManagerName((TagManager)tag, member);
            }
            else if (tag is Vector1Dim)
            {
                result = GetVectorName((AbstractVector)tag, member);
            }

            if (result.EndsWith("</>"))
            {
                result = result.Substring(0, result.Length - "</>".Length);
            }
            return result;

        }

        /// <summary>
        /// The member argument is ignored; the raw Name value is returned, so backslashes and
        /// spaces remain.
        /// </summary>
        private static string GetTagName(ITag tag, string member)
        {
            string result = "";
            result = (string)tag.Name.Value;
            return result;
        }

        /// <summary>
        /// Matching follows GetManagerValues: an empty member takes all children, a non-empty one
        /// takes the first match, and a null member only matches null AtomicName values.
        /// </summary>
        private static string GetManagerName(TagManager tag, string member)
        {
            string result = "";
            bool hasMember = !string.IsNullOrEmpty(member);
            foreach (object subtag in (IList<object>)tag.Tags)
            {
                ITypeString currentTag = subtag as ITypeString;
                if (currentTag == null)
                {
                    continue;
                }
                if (currentTag.AtomicName == member || member == "")
                {
                    result += GetNameFromTag(currentTag, null) + "</>";
                    if (hasMember)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        private static string GetVectorName(AbstractVector tag, string member)
        {
            string result = "";
            tag.Reset();
            while (tag.MoveNext())
            {
                ITypeString currentTag = tag.Current;
                result += GetNameFromTag(currentTag, member) + "</>";
            }
            return result;
        }



        /// <summary>
        /// tags and properties are parallel arrays, and properties needs at least tags.Length
        /// entries. result keeps one slot per requested tag. i is advanced by hand before every
        /// continue; skipping an increment would misalign result and properties. An empty Key marks
        /// a slot that was not subscribed.
        /// </summary>
        public static ChangedItemWithType[] SubscribeTags(string[] tags, int[] properties, string pageGuid, ref WebViewer viewer)
        {
            ChangedItemWithType[] result = new ChangedItemWithType[tags.Length];
            int i = 0;
            string[] tagsArray = tags;
            foreach (string tag in tagsArray)
            {
                result[i] = new ChangedItemWithType();
                ITagProperty prop = null;
                // The first character of the formatted name is dropped to form the runtime name
                // used for the viewer cache and tag lookup.
                string runtimeName = TagManager.FormatName(tag).Substring(1);

                ViewerTagItem item = null;
                // The viewer cache is consulted only for property 0. A hit is returned at once
                // with key "UPPERNAME;0" and no event registration.
                if (viewer != null && properties[i] == 0)
                {
                    item = viewer.GetViewerTagValue(runtimeName);
                }
                if (item != null)
                {
                    result[i].Key = runtimeName.ToUpper() + ";" + properties[i].ToString();
                    result[i].Value = item.Value.ToString();
                    result[i].Type = item.Type;
                    i += 1;
                    continue;
                }

                ITypeString taggy = TagManager.GetRuntimeTagFromTagName(ScreenTagItem.NormalizeRuntimeCall(runtimeName));

                DynamicVector vector = taggy as DynamicVector;
                // For a dynamic vector, a request whose index equals the Size1 property's index is
                // served straight from that property.
                if (vector != null && properties[i] == vector.Size1.Index)
                {
                    prop = vector.Size1;
                }

                if (prop == null)
                {
                    ITag actTaggy = null;
                    // For containers, the full path is resolved again to find an ITag to read
                    // properties from.
                    if (taggy is TagManager || taggy is DynamicVector)
                    {
                        actTaggy = TagManager.GetFromFullPath(tag, false);
                    }
                    else
                    {
                        actTaggy = taggy as ITag;
                    }

                    // For an unresolved or dummy tag, property 1 returns the container's name
                    // under the uppercased tag key. Any other property gets an empty key. If taggy
                    // is neither a vector nor a manager, Value stays null.
                    if (actTaggy == null || TagManager.IsDummyTag(actTaggy))
                    {
                        if (properties[i] != 1)
                        {
                            result[i].Key = "";
                        }
                        else
                        {
                            result[i].Key = tag.ToUpper();
                            if (taggy is AbstractVector)
                            {
                                result[i].Value = TagManager.GetVectorFullName(taggy as DynamicVector);
                            }
                            else if (taggy is TagManager)
                            {
                                result[i].Value = ((TagManager)taggy).Name;
                            }

                            // Keeps the second segment, not the last: "Group/Sub/X" gives "Sub".
                            if (result[i].Value != null && result[i].Value.Contains('/'))
                            {
                                result[i].Value = result[i].Value.Split('/')[1];
                            }
                        }
                        i += 1;
                        continue;
                    }

                    // An index the tag does not have leaves the slot with an empty key.
                    prop = actTaggy.GetProperty(properties[i]);
                    if (prop == null)
                    {
                        result[i].Key = "";
                        i += 1;
                        continue;
                    }
                }

                // Builds the shared key "formatted name;index" in upper case, for example index 0
                // gives "...;0". The same string indexes IndexToEvent, IndexToId and the viewer's
                // PropertyIndexes.
                string currentTagName = string.Format("{0};{1}", TagKey.FormatTagName(tag), properties[i]).ToUpper();
                ITagProperty quality = null;
                // Quality is only considered for the main value (index 0) and only when the tag
                // does not keep its value on bad quality. It later masks the displayed value.
                if (prop.Index == 0)
                {
                    ITag propertyTag = prop.Tag as ITag;
                    if (propertyTag != null && !propertyTag.ValueOnBadQuality.ValueBool)
                    {
                        quality = propertyTag.Quality;
                    }
                }

                #region TAG-Subscription
                // The lock makes the check-then-add atomic across concurrent requests, so each key
                // gets one event, shared by every page that asks for it.
                lock (WebApiServer.IndexToEvent)
                {
                if (!WebApiServer.IndexToEvent.ContainsKey(currentTagName))
                {
                    IEvent eng = engine.CreateEvent(EngEventType.TagValueChanged, TagEventType.Any);
                    eng.Info = prop;
                    prop.Subscribe(eng, true, false);
                    WebApiServer.IndexToEvent.Add(currentTagName, eng);

                    if (quality != null && currentTagName.Contains(";0"))
                    {
                        // Derives the quality key by cutting at the first ";0" and appending ";4":
                        // "TANK.LEVEL;0" becomes "TANK.LEVEL;4".
                        string qualityTagName = currentTagName.Substring(0, currentTagName.IndexOf(";0")) + ";" + 4;
                        if (!WebApiServer.IndexToEvent.ContainsKey(qualityTagName))
                        {
                            IEvent qualityEvent = engine.CreateEvent(EngEventType.TagValueChanged, TagEventType.Any);
                            qualityEvent.Info = quality;
                            // The quality property subscribes with eng, the value's event.
                            // qualityEvent carries the quality property as Info and is stored
                            // under the quality key.
                            quality.Subscribe(eng, true, false);
                            WebApiServer.IndexToEvent.Add(qualityTagName, qualityEvent);
                        }
                    }
                }
                }
                #endregion

                result[i].Key = currentTagName;
                // DateTime values use the project format under the invariant culture and are
                // wrapped in double quotes. If the format asks for "tt" but the output has no AM
                // or PM, the designator is appended again.
                if (prop.Type == EnumTagType.DateTime)
                {
                    string dateFormat = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator;
                    DateTime dt = prop.ValueDateTime;
                    string internalValue = dt.ToString(dateFormat, CultureInfo.InvariantCulture);
                    if (dateFormat.Contains("tt")
                        && !internalValue.Contains("AM", StringComparison.OrdinalIgnoreCase)
                        && !internalValue.Contains("PM", StringComparison.OrdinalIgnoreCase))
                    {
                        dt = prop.ValueDateTime;
                        internalValue += dt.ToString("tt", CultureInfo.InvariantCulture);
                    }

                    result[i].Value = "\"" + internalValue + "\"";
                }
                else if (prop.Value == null)
                {
                    result[i].Value = "";
                }
                else if (prop.Type == EnumTagType.Float)
                {
                    // When quality is tracked, any quality value other than 192 shows "----" in
                    // place of the number.
                    if (quality != null && quality.ValueInt != 192)
                    {
                        result[i].Value = "----";
                    }
                    else if (prop.ValueString.Contains(','))
                    {
                        // Comma decimals are normalised to dots: "3,5" becomes "3.5".
                        result[i].Value = prop.ValueString.Replace(',', '.');
                    }
                    else
                    {
                        result[i].Value = prop.ValueString;
                    }
                }
                else if (prop.Type == EnumTagType.Integer)
                {
                    // Integers get a "#" suffix: 42 becomes "42#".
                    result[i].Value = Convert.ToString(prop.Value) + "#";
                }
                else if (taggy is TagManager)
                {
                    string managerName = ((TagManager)taggy).Name;
                    managerName = managerName.Replace("\\", "/");
                    if (managerName.Contains('/'))
                    {
                        // Unlike the dummy-tag branch above, this keeps the last path segment.
                        managerName = managerName.Split('/')[managerName.Split('/').Length - 1];
                    }
                    result[i].Value = managerName;
                }
                else if (taggy is DynamicVector)
                {
                    result[i].Value = TagKey.FormatTagName(tag);
                }
                else
                {
                    result[i].Value = (quality == null || quality.ValueInt == 192) ? Convert.ToString(prop.Value) : "----";
                }
                // The numeric value of the property's type enum is sent as the client-side type
                // code.
                result[i].Type = (int)prop.Type;

                // Records which pages watch each key, with no duplicate page ids for the same key.
                IDictionary<string, List<string>> dicTemp = WebApiServer.IndexToId;
                lock (dicTemp)
                {
                    if (!WebApiServer.IndexToId.ContainsKey(currentTagName))
                    {
                        WebApiServer.IndexToId.Add(currentTagName, new List<string>());
                    }
                    if (!WebApiServer.IndexToId[currentTagName].Contains(pageGuid))
                    {
                        WebApiServer.IndexToId[currentTagName].Add(pageGuid);
                    }
                }

                // The viewer may be null, as the earlier cache lookup allows; then no property
                // index is recorded.
                if (viewer != null)
                {
                    HashSet<string> indexes = viewer.PropertyIndexes;
                    lock (indexes)
                    {
                        viewer.PropertyIndexes.Add(currentTagName);
                    }
                }
                i += 1;
            }

            return result;
        }

        /// <summary>
        /// Drains the viewer's removed-property list, giving an empty array when the viewer is null
        /// or nothing is pending. The count, copy and clear are not done under a lock.
        /// </summary>
        public static string[] CheckRemovedTags(WebViewer viewer)
        {
            string[] removedPropertiesArray = new string[0];
            if (viewer != null)
            {
                IEnumerable<string> removedProperties = viewer.RemovedProperties;
                if (removedProperties.Count() > 0)
                {
                    removedPropertiesArray = viewer.RemovedProperties.ToArray();
                    viewer.RemovedProperties.Clear();
                }
            }

            return removedPropertiesArray;
        }

        /// <summary>
        /// The first call for a document only stores the current SavedVersion and returns false. A
        /// later call returns true once after the version changes, storing the new version so the
        /// next call returns false again.
        /// </summary>
        public static bool CheckNeedsReload(WebViewer viewer, string docName)
        {
            bool result = false;
            if (viewer == null)
            {
                return result;
            }
            int count;
            if (viewer.TagManagerVersion.TryGetValue(docName, out count))
            {
                result = count != TagManager.SavedVersion;
                if (result)
                {
                    viewer.TagManagerVersion[docName] = TagManager.SavedVersion;
                    return result;
                }
            }
            else
            {
                viewer.TagManagerVersion.Add(docName, TagManager.SavedVersion);
            }
            return false;
        }

        /// <summary>
        /// Bumps the viewer's counters, then hands over and clears the pending changes for key
        /// screenPath + docName (for example "S" and "D" give "SD"). Each change is returned once.
        /// The result is null when the viewer is null or there is no entry.
        /// </summary>
        public static ChangedItemWithType[] CheckDataWithType(WebViewer viewer, string docName, string screenPath)
        {
            ChangedItemWithType[] result = null;
            if (viewer == null)
            {
                return result;
            }
            viewer.IncrementCount();
            viewer.IncrementCount(docName);
            IDictionary<string, List<ChangedItemWithType>> dic = viewer.Items;
            // The copy and clear happen under the same lock, so nothing added in between is lost.
            lock (dic)
            {
                List<ChangedItemWithType> tempResult;
                if (viewer.Items.TryGetValue(screenPath + docName, out tempResult))
                {
                    result = new ChangedItemWithType[tempResult.Count];
                    for (int i = 0; i < tempResult.Count; i++)
                    {
                        result[i] = tempResult[i];
                    }
                    tempResult.Clear();
                }
            }
            return result;
        }
    }
}
