/*
 * Exposes the runtime tag system to web viewers over HTTP. Pages subscribe to tag properties and
 * then poll for changed values, removed tags and queued events. Other endpoints resolve and format
 * tag names, read and write values, and query alarm, event and tag history. Per-page state lives
 * in WebViewer objects fetched from WebApiServer by page GUID, so the subscribe, check and write
 * calls for one page all act on the same viewer. History queries go through static events whose
 * handlers the host registers with the Register methods, and each query gives an empty or null
 * result while no handler is registered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using WebAppServerApi.Classes;
using GrpcService.Services;
using Kernel.Alarm;
using AlarmEventHistItem = WebAppServerApi.Classes.AlarmEventHistItem;
using WebAppServerApi.Models;
using ServiceCommonTypes.Tags;
using AlarmsEditor.Util;
using System.Text.Json;
using System.Text.Json.Nodes;
using Kernel.Engine;
using Kernel.Tag;
using TagsGroupEditor.Util;
using System.IO;
using Editors;
using Graphics;
using WPFHelpers.Converters;
using System.Threading;
using WebAppServerApi.Helpers;
using System.Net;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;

namespace WebAppServerApi.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class TagController : ControllerBase
    {
        /// <summary>
        /// Shared by every request, since controller instances are created per request. WriteTag
        /// creates it lazily from TagHelper.engine and overwrites its Info with the caller's
        /// document name, so a write without a docName carries whatever name the previous write
        /// left.
        /// </summary>
        private static EngineInfo engineInfo;
        /// <summary>
        /// Static handlers supplied by the host: one registration serves every controller instance,
        /// and each history endpoint checks its handler for null before invoking it.
        /// </summary>
        private static event GetAlarmHistoryHandlerItems OnGetAlarmHistoryEventItems;
        private static event GetOldestEventHandler OnGetOldestEvent;
        private static event GetEventsHandler OnGetEvents;

        [HttpPost("subscribeWithType")]
        public string SubscribeWithType([FromBody] SubscribeModel model)
        {
            // Both arrays come from JSON text in the model and are paired by position, so tags[i]
            // is subscribed with property index properties[i].
            string[] tags = JsonHelper.ConvertToStringArray(model.tags);
            int[] properties = JsonHelper.ConvertToIntArray(model.properties);
            ChangedItemWithType[] changedItems = null;
            // A string literal is interned, so locking on it makes all calls to this action, from
            // any page, run their subscription bookkeeping one at a time.
            lock ("SUBSCRIBING_LOCK")
            {
                
                // Passes true as the second argument here, while the check and event endpoints
                // pass false.
                WebViewer viewer = WebApiServer.GetWebViewer(model.pageGuid, true);
                if (viewer != null)
                {
                    // An empty request or mismatched arrays returns null before any subscription
                    // is made, leaving the viewer untouched.
                    if (tags.Length < 1 || tags.Length != properties.Length)
                    {
                        return null;
                    }

                    // The viewer is passed by reference, so TagHelper may replace the instance
                    // used for the per-document bookkeeping below.
                    changedItems = TagHelper.SubscribeTags(tags, properties, model.pageGuid, ref viewer);

                    // Per-document tracking is kept only when the caller names a document. The
                    // recorded key is the tag name and property index joined by ';', uppercased,
                    // with any path before the last '/' dropped, e.g. tag "Area/Motor1" with
                    // property 2 becomes "MOTOR1;2".
                    if (!string.IsNullOrEmpty(model.DocumentName))
                    {
                        for(int i = 0; i < tags.Length; i++)
                        {
                            string name;
                            int prop = properties[i];
                            string tagNameWithIndex = tags[i] + ';' + prop.ToString();
                            name = tagNameWithIndex.ToUpper();
                            if (name.Contains('/'))
                                name = name.Substring(name.LastIndexOf('/') + 1);
                            //Adiciona a tag que foi requisitada na pŠgina solicitada
                            if (viewer.ItemsSubscribeByDoc.ContainsKey(model.DocumentName))
                            {
                                // The name is added only when absent, so repeated subscriptions
                                // from the same document don't duplicate entries.
                                if (!viewer.ItemsSubscribeByDoc[model.DocumentName].Contains(name))
                                {
                                    viewer.ItemsSubscribeByDoc[model.DocumentName].Add(name);
                                }
                            }
                            else
                            {
                                // The first tag for a document creates its set.
                                HashSet<string> subscribedItems = new HashSet<string>() { name };
                                viewer.ItemsSubscribeByDoc.Add(model.DocumentName, subscribedItems);
                            }
                        }
                    }
                }
                
            }
            // When no viewer is found, changedItems stays null and that null is what gets
            // serialized.
            return JsonHelper.ConvertToJsonString(changedItems);
        }

        [HttpPost("unsubscribe")]
        public void Unsubscribe([FromBody] SubscribeModel model)
        {
            // Drops every subscription held for the page GUID; the tag and property lists in the
            // model are ignored.
            WebApiServer.Unsubscribe(model.pageGuid);
        }

        [HttpPost("UnsubscribeProperties")]
        public void UnsubscribeProperties([FromBody] SubscribeModel model)
        {
            // The names to drop are read from the tags field of the model, not from properties.
            string[] properties = JsonHelper.ConvertToStringArray(model.tags);
            WebApiServer.UnsubscribeProperties(model.pageGuid, properties);
        }

        [HttpGet("CheckData")]
        public string CheckDataController(string pageGuid, string graphicName)
        {
            // The GET form has no screen path, so it checks against the root path "/".
            return CheckDataController(pageGuid, graphicName, "/");
        }

        [HttpPost("CheckData")]
        public string CheckDataController([FromBody] SubscribeModel model)
        {
            // The POST form carries the document name and screen path in the body.
            return CheckDataController(model.pageGuid, model.DocumentName, model.screenPath);
        }

        private string CheckDataController(string pageGuid, string graphicName, string screenPath = "/")
        {
            // An unknown page GUID still returns a serialized empty CheckDataWebItem rather than
            // an error.
            var checkedData = new CheckDataWebItem();
            var viewer = WebApiServer.GetWebViewer(pageGuid, false);
            if (viewer != null)
            {
                // Removed tags, changed items and the reload flag are all gathered from the same
                // viewer, so the client gets all three in a single poll.
                checkedData.RemovedTags = TagHelper.CheckRemovedTags(viewer);
                checkedData.ChangedItems = TagHelper.CheckDataWithType(viewer, graphicName, screenPath);
                checkedData.NeedsReload = TagHelper.CheckNeedsReload(viewer, graphicName);
            }
            
            return JsonHelper.ConvertToJsonString(checkedData);
        }

        [HttpGet("checkEvents/{pageGuid}")]
        public string CheckEvents(string pageGuid)
        {
            // Starts empty, so an unknown page, no pending events or any exception all serialize
            // to an empty list.
            List<AlarmEventHistItem> events = new List<AlarmEventHistItem>();
            try
            {
                var viewer = WebApiServer.GetWebViewer(pageGuid, false);
                if (viewer != null && viewer.EventItems.Count > 0)
                {
                    var eventItems = viewer.EventItems;
                    // Copying and clearing happen under one lock on the list, so each event
                    // returned here is also removed from the viewer. The copy is ordered newest
                    // first by OrderTime.
                    lock (eventItems)
                    {
                        events = viewer.EventItems.OrderByDescending(alarm => alarm.OrderTime).ToList();
                        viewer.EventItems.Clear();
                    }
                }
            } catch
            {

            }
            
            return JsonHelper.ConvertToJsonString(events);
        }

        [HttpGet("getTagType/{tagName}")]
        public string GetTagType(string tagName)
        {
            return TagManager.GetTagType(tagName, true);
        }

        [HttpGet("getTagPropertyInfo/{tagName}")]
        public string GetTagPropertyInfo(string tagName)
        {
            string property;
            ITypeString tag;
            string nameInfo;
            int prop;
            string str = null;
            // Builds "name;property;index". If no tag resolves, the defaults give ";VALUE;0", and
            // any exception returns an empty string.
            try
            {
                string name = TagManager.FormatName(tagName);
                // A leading '@' in the formatted name is removed before lookup.
                if(name.StartsWith('@'))
                {
                    name = name.Substring(1);
                }
                nameInfo = "";
                property = "VALUE";
                prop = 0;
                tag = TagManager.GetRuntimeTagFromTagName(name);
                // If the full name is unknown or resolves to a dummy tag, the lookup is retried
                // with the last '.' segment removed and the rest uppercased. For a name with no
                // '.', Substring(0, -1) throws and the catch returns an empty string.
                if (tag == null || TagManager.IsDummyTag(tag))
                {
                    tag = TagManager.GetRuntimeTagFromTagName(tagName.Substring(0, tagName.LastIndexOf('.')).ToUpper());
                }
                if (tag != null && !TagManager.IsDummyTag(tag))
                {
                    // The member is the text after the last '.', uppercased. When it contains '_',
                    // only its first character is dropped, e.g. "_HI" becomes "HI".
                    string member = tagName.Substring(tagName.LastIndexOf('.') + 1).ToUpper();
                    if (member.Contains('_'))
                    {
                        member = member.Substring(1);
                    }
                    if (tag is ITag)
                    {
                        nameInfo = ((ITag)tag).Name.ValueString;
                        // A name ending in ".Value" reports the tag without that suffix and keeps
                        // property VALUE with index 0.
                        if (name.EndsWith(".Value"))
                        {
                            nameInfo = nameInfo.Substring(0, nameInfo.LastIndexOf(".Value"));
                        }
                        else if (tagName.Contains('.'))
                        {
                            // Otherwise the PropArrayNames values are scanned for a property whose
                            // name equals the member. The property and its index are taken only
                            // when the name without the member also resolves to a real tag, and
                            // the scan stops at the first name match either way.
                            foreach (var val in Enum.GetValues(typeof(PropArrayNames)))
                            {
                                byte index = (byte)val;
                                if (((ITag)tag).GetPropertyName(index) == member)
                                {
                                    ITag parentTag = TagManager.GetRuntimeTagFromTagName(tagName.Substring(0, tagName.LastIndexOf('.'))) as ITag;
                                    if (parentTag != null && !TagManager.IsDummyTag(parentTag))
                                    {
                                        property = member;
                                        prop = index;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Vectors and a TagManager report their uppercased name, the member as the
                        // property and a fixed index of 1. Any other type leaves the name empty
                        // but still takes the member and index 1.
                        if (tag is DynamicVector)
                        {
                            nameInfo = TagManager.GetVectorFullName(tag as DynamicVector).ToUpper();
                        }
                        else if (tag is TagManager)
                        {
                            nameInfo = ((TagManager)tag).Name.ToUpper();
                        }
                        property = member;
                        prop = 1;
                    }
                }
                // Only the second '/'-separated segment is kept, e.g. "Area/Pump" gives "Pump" and
                // "Area/Sub/Pump" gives "Sub".
                if (nameInfo.Contains('/'))
                {
                    nameInfo = nameInfo.Split('/')[1];
                }
                str = nameInfo + ';' + property + ';' + prop.ToString();
            }catch
            {
                str = "";
            }
            return str;
        }

        [HttpPost("getTagPropertyName")]
        public string GetTagPropertyName([FromBody] TagModel model)
        {
            // The first character of the formatted name is always removed here, unlike
            // GetTagPropertyInfo, which strips it only when it is '@'. A result that is not an
            // ITag gives an empty string.
            string tagName = TagManager.FormatName(model.tagName).Substring(1);
            ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagName);
            if (tag is ITag)
                return ((ITag)tag).GetPropertyName(model.PropertyIndex);
            return "";

        }

        [HttpPost("getTagNames")]
        public string GetTagNames([FromBody] TagModel model)
        {
            return getTagNames(model.tagName);
        }

        /// <summary>
        /// Turns a client tag name into the names TagHelper reports for the runtime tag. The
        /// history endpoints pass their tag names through here before invoking their handlers.
        /// </summary>
        private string getTagNames(string tagName)
        {
            tagName = TagManager.FormatName(tagName).Substring(1);
            ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagName);
            
            return TagHelper.GetTagNames(tag);
        }

        [HttpPost("getTagValues")]
        public string GetTagValues([FromBody] TagModel model)
        {
            string tagName = model.tagName;
            // An empty name and an unknown tag both return an empty string, never null.
            if (!string.IsNullOrEmpty(tagName))
            {
                tagName = TagManager.FormatName(tagName).Substring(1);
                ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagName);
                if (tag != null)
                {
                    return TagHelper.GetValuesFromTag(tag, model.member);
                }
                return "";
            }
            else
            {
                return "";
            }
        }

        [HttpPost("getTagFullName")]
        public string GetTagFullName([FromBody] TagModel model)
        {
            string tagName = model.tagName;
            ITypeString tag;
            tagName = TagManager.FormatName(tagName).Substring(1);
            tag = TagManager.GetRuntimeTagFromTagName(tagName);
            if (tag == null)
            {
                return "";
            }
            string name;
            // The enumerator is given the name with '@' restored. Only its first result is used,
            // and only when that result reports no error.
            TagEnumerator tenum = new VectorGeneralTagEnumerator(string.Concat("@", tagName), null);
            if (tenum.MoveNext() && tenum.Current.ErrorCode.Key == EnumTagStringErrors.NONE)
            {
                // Backslashes in Parent become '/', and then only the last segment is kept: Parent
                // "Plant\Area" with TagName "Pump" returns "Pump".
                name = tenum.Current.Parent.Replace("\\", "/") + '/' + tenum.Current.TagName;
                if(name.Contains('/'))
                {
                    name = name.Split('/').Last();
                }
                tenum.Dispose();
                return name;
            }
            tenum.Dispose();
            return "";
        }


        [HttpPost("getTagNamesFromMember1")]
        public string GetTagNamesFromMember1([FromBody] TagModel model)
        {
            string tagName = model.tagName;
            // Same guards as GetTagValues: an empty name or an unknown tag returns an empty
            // string.
            if (!string.IsNullOrEmpty(tagName))
            {
                tagName = TagManager.FormatName(tagName).Substring(1);
                ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagName);
                if (tag != null)
                {
                    return TagHelper.GetNameFromTag(tag, model.member);
                }
                return "";
            }
            else
            {
                return "";
            }

        }

        [HttpPost("getTagNamesFromMember")]
        public string[] GetTagPropertiesIndexes([FromBody] TagModel model)
        {
            // The framework serializes the array itself. It is null when the name does not resolve
            // to an ITag.
            return getTagPropertiesIndexes(model.tagName, model.properties);
        }

        private string[] getTagPropertiesIndexes(string tagName, string tagProperties)
        {
            // The properties argument is JSON text; the output array has one slot per requested
            // property, in request order.
            string[] properties = JsonHelper.ConvertToStringArray(tagProperties);
            tagName = TagManager.FormatName(tagName).Substring(1);
            ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagName);
            string[] propNames = new string[properties.Length];
            // Anything that is not an ITag, including a tag that was not found, gives null rather
            // than an empty array.
            if (tag is ITag)
            {
                for (int i = 0; i < properties.Length; i++) 
                {
                    string prop = properties[i];
                    // Each entry is "tagName;index", and the index is looked up on the uppercased
                    // property, so "value" and "VALUE" give the same result.
                    string tagNameWithIndex = ((ITag)tag).Name.ValueString + ';' + ((ITag)tag).GetPropertyIndex(prop.ToUpper()).ToString();
                    propNames[i] = tagNameWithIndex;
                }
                return propNames;
            } else
            {
                return null;
            }
        }

        [HttpPost("getTagsNamesFromMember")]
        public string GetTagsNamesFromMember([FromBody] TagModel model)
        {
            string[] tagsNames = model.tagsName;
            string[] properties = model.propertiesArray;
            string[] keys = model.keys;
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            // The three arrays are parallel. If their lengths differ, nothing is resolved and an
            // empty JSON object is returned.
            if (tagsNames.Length == properties.Length && tagsNames.Length == keys.Length)
            {
                for(int i = 0; i < tagsNames.Length; i++)
                {
                    string key = keys[i];
                    string tagName = tagsNames[i]; 
                    // properties[i] is itself JSON text listing that tag's properties.
                    string[] indexes = getTagPropertiesIndexes(tagName, properties[i]);
                    if (indexes != null)
                    {
                        // Several tags may share a key; their entries are appended under it in
                        // request order. Tags that don't resolve to an ITag add nothing.
                        if (result.ContainsKey(key))
                        {
                            result[key].AddRange(indexes.ToList());
                        }
                        else
                        {
                            result.Add(key, indexes.ToList());
                        }
                    }
                }
            } 
            return JsonHelper.ConvertToJsonString(result);
        }

        [HttpPost("getScrenTagDefault")]
        public string GetScrenTagDefault([FromBody] TagModel model)
        {
            string docName = model.docName;
            KeyValuePair<string, string> screenTag;
            string value = null;
            // A missing document name returns null before the file system is touched.
            if (string.IsNullOrEmpty(docName))
            {
                return null;
            }
            // docName is relative to the graphics folder and may itself contain subfolders.
            string screenPath = Path.Combine(Paths.GraphicsPath, docName);
            GEditor editor = new GEditor();
            //Para evitar conflito com a inst©ncia jß criada do editor e pegar os screens tags default de outros arquivos
            GDocument document = editor.CreateDocument(screenPath) as GDocument;
            if(document != null)
            {
                //Algumas telas nŃo estŃo na pasta clientassets, devem estar nas pasta de test ou tutorial ent§o tem todo o caminho no nome
                string name;
                if(docName.Contains('/'))
                    name = document.FullNameDocument.Replace("\\", "/");
                else
                    name = document.Name;
                // A document whose name doesn't match the request returns null. On a match, the
                // key of the first screen tag is returned; if there are no screen tags,
                // ElementAtOrDefault yields a default pair and the key is null.
                if (name == docName)
                {
                    screenTag = document.ScreenTags.Dic.ElementAtOrDefault(0);
                    value = screenTag.Key;
                }
                return value;
            }
            else
            {
                return null;
            }
        }

        [HttpPost("writeTag")]
        public void WriteTag([FromBody] TagModel model)
        {
            // The normalized key decides the path. Keys present in WebApiServer.IndexToEvent are
            // written to server tag properties, and any other key to the viewer's local tags.
            string tagName = ServiceCommonTypes.Tags.TagKey.FormatTagName(model.property);
            string value = model.value;
            double valueExp;
            if (WebApiServer.IndexToEvent.ContainsKey(tagName))
            {
                IEvent tag = WebApiServer.IndexToEvent[tagName];

                ITagProperty prop;
                prop = tag.Info as ITagProperty;

                // An event whose Info is not a tag property is ignored.
                if (prop == null)
                {
                    return;
                }

                // The shared locker is created on first use, and every server-side write in this
                // method runs under it.
                if (Kernel.Security.PermissionHandler.ServerUpdateLocker == null)
                {
                    Kernel.Security.PermissionHandler.ServerUpdateLocker = new object();
                }
                lock (Kernel.Security.PermissionHandler.ServerUpdateLocker)
                try
                {
                    // IsServerUpdate is true only while the write runs; the finally block clears
                    // it even if a conversion or a set throws.
                    Kernel.Security.PermissionHandler.IsServerUpdate = true;
                    // Integer properties accept plain integers, TRUE or FALSE in any case as 1 or
                    // 0, and other numeric text that goes through the converter and is truncated
                    // toward zero, so a converted -2.7 is written as "-2".
                    if (prop.Type == EnumTagType.Integer)
                    {
                        if (int.TryParse(value, out int intValue))
                        {
                            // The parsed number is written back as text, so "+7" or " 7 " reaches
                            // the tag as "7".
                            value = intValue.ToString();
                        }
                        else
                        {
                            // If the conversion throws, the original text is kept and written as
                            // it is.
                            try
                            {
                                if (value.ToUpper().Equals("TRUE"))
                                {
                                    value = "1";
                                }
                                else if (value.ToUpper().Equals("FALSE"))
                                {
                                    value = "0";
                                }
                                else
                                {
                                    ExponentialToDoubleConverter conv = new ExponentialToDoubleConverter();
                                    valueExp = (double)conv.ConvertBack(value, typeof(double), null, Thread.CurrentThread.CurrentCulture);
                                    value = Math.Truncate(valueExp).ToString();
                                }
                            }
                            catch (Exception)
                            {
                                //NŃo falha em caso da convers§o do numeric
                            }
                        }
                    }
                    else if (prop.Type == EnumTagType.Float)
                    {
                        // Float properties map TRUE and FALSE to 1 and 0. "NAN" in any case writes
                        // nothing and returns. Other text goes through the converter; its
                        // exceptions are not caught here and leave the method after the finally
                        // block runs.
                        if (value.ToUpper().Equals("TRUE"))
                        {
                            value = "1";
                        }
                        else if (value.ToUpper().Equals("FALSE"))
                        {
                            value = "0";
                        }
                        else
                        {
                            if (value.ToUpper().Equals("NAN"))
                            {
                                Kernel.Security.PermissionHandler.IsServerUpdate = false;
                                return;
                            }
                            ExponentialToDoubleConverter conv = new ExponentialToDoubleConverter();
                            value = conv.ConvertBack(value, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
                        }
                    }

                    // Index 0 on an ITag goes through SetValueWithEngineInfo, so the write carries
                    // the engine info and the caller's document name. Any other property index is
                    // assigned through prop.Value.
                    if (prop.Index == 0 && prop.Tag is ITag tagItem)
                    {
                        if (engineInfo == null)
                        {
                            engineInfo = new EngineInfo(TagHelper.engine);
                        }
                        if (!string.IsNullOrEmpty(model.docName))
                        {
                            engineInfo.Info = model.docName;
                        }
                        // DateTime values are parsed with ProtobufConverter; text that fails to
                        // parse is dropped silently and the tag keeps its value.
                        if (prop.Type == EnumTagType.DateTime)
                        {
                            try
                            {
                                DateTime data = ProtobufConverter.ConvertToDatetime(value);
                                tagItem.SetValueWithEngineInfo(data, engineInfo);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            tagItem.SetValueWithEngineInfo(value, engineInfo);
                        }
                    }
                    else
                    {
                        prop.Value = value;
                    }
                }
                finally
                {
                    Kernel.Security.PermissionHandler.IsServerUpdate = false;
                }

                // Runs after the lock is released: when CompareTo reports that the property
                // differs from the written text, the event is signalled with Set.
                if (prop.CompareTo(value) != 0)
                {
                    tag.Set();
                }
            }
            else
            {
                // For viewer-local tags, the key up to the first ';' names the tag, e.g. "X;2"
                // looks up "X", while the queued update keeps the full key.
                WebViewer viewer = WebApiServer.getCurrentWebViewer(model.pageGuid);
                if (viewer != null)
                {
                    string viewerTagName = tagName;
                    if (viewerTagName.Contains(";"))
                    {
                        viewerTagName = viewerTagName.Substring(0, viewerTagName.IndexOf(";"));
                    }
                    ViewerTagItem viewerTag = viewer.GetViewerTagValue(viewerTagName);
                    // An unknown tag, or a write equal to the current value (compared as strings),
                    // returns without queuing anything.
                    if (viewerTag == null)
                    {
                        return;
                    }
                    if (viewerTag.Value != null && viewerTag.Value.ToString() == value)
                    {
                        return;
                    }
                    viewerTag.Value = value;

                    ChangedItemWithType item = new ChangedItemWithType();
                    item.Key = tagName;
                    item.Value = value;
                    item.Type = viewerTag.Type;
                    // The changed item is handed to AddItemForUpdate while holding a lock on
                    // viewer.Items.
                    lock (viewer.Items)
                    {
                        viewer.AddItemForUpdate(item);
                    }
                }
            }
        }

        [HttpPost("ReadTag")]
        public string ReadTag([FromBody] TagModel model)
        {
            // Only keys found in IndexToEvent whose Info is a tag property can be read; anything
            // else returns null.
            string tagName = ServiceCommonTypes.Tags.TagKey.FormatTagName(model.property);
            if (WebApiServer.IndexToEvent.ContainsKey(tagName))
            {
                IEvent tag = WebApiServer.IndexToEvent[tagName];

                ITagProperty prop = tag.Info as ITagProperty;
                if (prop != null)
                {
                    return prop.ValueString;
                }
            }

            return null;
        }

        [HttpGet("getSystemTagsViewer/{pageGuid}")]
        public string[] GetSystemTagsViewer(string pageGuid)
        {
            // The four slots hold the user name, the profile name, the activation time in the
            // project's date format, and whole seconds since activation. All stay empty strings
            // when there is no viewer or no logged-in user.
            string[] result = new string[] { "", "", "", "" };
            WebViewer viewer = WebApiServer.getCurrentWebViewer(pageGuid);
            if (viewer != null)
            {
                //Current User
                if(viewer.CurrentUser != null)
                {
                    result[0] = viewer.CurrentUser.Name;
                    result[1] = viewer.CurrentUser.UserProfile.Name;
                    result[2] = viewer.ActivatedTime.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, System.Globalization.CultureInfo.InvariantCulture);
                    // The cast truncates, so 90.7 elapsed seconds gives "90".
                    result[3] = ((int)(DateTime.Now - viewer.ActivatedTime).TotalSeconds).ToString();
                }
            }            
            return result;
        }

        [HttpPost("GetViewerIP")]
        public string GetViewerIP()
        {
            string ip = WebApiServer.GetClientIp(Request);
            // A client seen as localhost is reported with the value of the MachineIP runtime tag
            // instead, when that tag exists.
            if (ip.ToLower().Contains("localhost"))
            {
                var tag = TagManager.GetRuntimeTagFromTagName("MachineIP") as ITag;
                if (tag != null)
                {
                    ip = tag.Value.ValueString;
                }
            }

            return ip;
        }

        [HttpPost("GetHostName")]
        public string GetHostName()
        {
            string viewerIp = WebApiServer.GetClientIp(Request);
            // Same localhost substitution as GetViewerIP, done before the reverse DNS lookup.
            if (viewerIp.ToLower().Contains("localhost"))
            {
                var tag = TagManager.GetRuntimeTagFromTagName("MachineIP") as ITag;
                if (tag != null)
                {
                    viewerIp = tag.Value.ValueString;
                }
            }
            
            string hostName;

            IPHostEntry ipHost = Dns.GetHostEntry(viewerIp.ToString());
            if (ipHost == null)
            {
                return "";
            }
            hostName = ipHost.HostName;
            // Only the first label of the host name is returned, e.g. "host1.plant.local" becomes
            // "host1".
            if(hostName.Contains("."))
            {
                hostName = hostName.Substring(0, hostName.IndexOf("."));
            }
            return hostName;
        }

        [HttpPost("GetITagsNames")]
        public List<string> GetITagsNames(TagModel model)
        {
            return TagManager.GetITagsNames(model.tagName);
        }

        [HttpPost("GetTagsMinMax")]
        public List<string> GetTagsMinMax(TagModel model)
        {
            // Builds one JSON object per numeric tag. Names that don't resolve to ITagNumeric are
            // skipped, so the list can be shorter than model.tagsName.
            List<string> minMaxList = new();
            foreach(string tagName in model.tagsName)
            {
                var tag = TagManager.GetRuntimeTagFromTagName(tagName) as ITagNumeric;
                if (tag != null)
                {
                    // Commas are replaced by dots, so a limit shown as "12,5" under a
                    // decimal-comma culture is sent as "12.5".
                    JsonObject obj = new()
                {
                        { "name", tagName },
                        { "min", tag.MinValue.ValueString.Replace(",",".") },
                        { "max", tag.MaxValue.ValueString.Replace(",",".") },
                    };
                    minMaxList.Add(obj.ToJsonString());
                }
            }
            return minMaxList;
        }


        #region HISTORY

        #region HISTORY EVENTS

        /// <summary>
        /// Register in order to subscribe to item's event
        /// </summary>
        public static void RegisterOnGetAlarmHistoryEventItems(GetAlarmHistoryHandlerItems handler)
        {
            // Any handler with the same method and target is removed first, so registering it
            // again replaces it instead of stacking it.
            if (OnGetAlarmHistoryEventItems != null)
            {
                UnregisterOnGetAlarmHistoryEventItems(handler);
            }
            OnGetAlarmHistoryEventItems += handler;
        }

        /// <summary>
        /// Unregister in order to unsubscribe of item's event
        /// </summary>
        public static void UnregisterOnGetAlarmHistoryEventItems(GetAlarmHistoryHandlerItems handler)
        {
            if (OnGetAlarmHistoryEventItems != null)
            {
                // Walks the invocation list and unsubscribes when an entry has the same method and
                // target as the handler.
                Delegate[] subscribers = OnGetAlarmHistoryEventItems.GetInvocationList();
                for (int i = 0; i < subscribers.Length; i++)
                {
                    Delegate subscriber = subscribers[i];
                    if (subscriber.Method == handler.Method && subscriber.Target == handler.Target)
                    {
                        OnGetAlarmHistoryEventItems -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Register in order to subscribe to item's event
        /// </summary>
        public static void RegisterOnGetOldestEvent(GetOldestEventHandler handler)
        {
            // Same replace-on-register rule as for the alarm-history handler.
            if (OnGetOldestEvent != null)
            {
                UnregisterOnGetOldestEvent(handler);
            }
            OnGetOldestEvent += handler;
        }

        /// <summary>
        /// Unregister in order to unsubscribe of item's event
        /// </summary>
        public static void UnregisterOnGetOldestEvent(GetOldestEventHandler handler)
        {
            if (OnGetOldestEvent != null)
            {
                // Matches on method plus target, as for the alarm-history handler.
                Delegate[] subscribers = OnGetOldestEvent.GetInvocationList();
                for (int i = 0; i < subscribers.Length; i++)
                {
                    Delegate subscriber = subscribers[i];
                    if (subscriber.Method == handler.Method && subscriber.Target == handler.Target)
                    {
                        OnGetOldestEvent -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Register in order to subscribe to item's event
        /// </summary>
        public static void RegisterOnGetEvents(GetEventsHandler handler)
        {
            // Same replace-on-register rule as the other history handlers.
            if (OnGetEvents != null)
            {
                UnregisterOnGetEvents(handler);
            }
            OnGetEvents += handler;
        }

        /// <summary>
        /// Unregister in order to unsubscribe of item's event
        /// </summary>
        public static void UnregisterOnGetEvents(GetEventsHandler handler)
        {
            if (OnGetEvents != null)
            {
                // Matches on method plus target before unsubscribing.
                Delegate[] subscribers = OnGetEvents.GetInvocationList();
                for (int i = 0; i < subscribers.Length; i++)
                {
                    Delegate subscriber = subscribers[i];
                    if (subscriber.Method == handler.Method && subscriber.Target == handler.Target)
                    {
                        OnGetEvents -= handler;
                    }
                }
            }
        }

        #endregion

        #region ALARM HISTORY
        [HttpPost("GetAlarmHistoryBatch")]
        public string GetAlarmHistoryBatch([FromBody] AlarmHistoryModel model)
        {
            AlarmEventHistItem[] result;
            // Each entry of tagNames pairs with the field list at the same position. This overload
            // returns an array in every case, possibly empty.
            result = getAlarmsAndEvents(model.tagNames, model.fieldsList, model.descriptions, model.start, model.end, model.isAbsolut, model.isForward, model.isBackward, model.relative, model.dateFormat);
            if (model.GroupHistItems)
            {
                // When grouping, the newest-first list is reversed before MergeHistItems, so the
                // merge sees items oldest first.
                result = AlarmHelper.MergeHistItems(result.Reverse().ToList()).ToArray();
            }
            return JsonHelper.ConvertToJsonString(result);
        }

        [HttpPost("getAlarmHistory")]
        public string GetAlarmHistory([FromBody] AlarmHistoryModel model)
        {
            // fields is JSON text, and the tag name is mapped through getTagNames before the
            // query. A null from the query serializes as null.
            string[] fields = JsonHelper.ConvertToStringArray(model.fields);
            AlarmEventHistItem[] result;
            result = getAlarms(getTagNames(model.tagName), fields, model.description, model.start, model.end, model.isAbsolut, model.isForward, model.isBackward, model.relative, model.dateFormat);
            return JsonHelper.ConvertToJsonString(result);
        }
        #endregion

        #region EVENT HISTORY
        [HttpPost("getEventHistoryItems")]
        public string GetEventHistoryItems()
        {
            AlarmEventHistItem[] events;
            DateTime previousTime = DateTime.Now;
            // Without an oldest-event handler, the window starts at the current time and spans
            // only the gap between the two DateTime.Now reads.
            if (OnGetOldestEvent != null)
            {
                previousTime = OnGetOldestEvent.Invoke();
            }
            DateTime currentTime = DateTime.Now;
            events = getEvents(previousTime, currentTime);
            return JsonHelper.ConvertToJsonString(events);
        }
        #endregion 

        #region ALARM AND EVENT HISTORY
        [HttpPost("getAlarmAndEventHistory")]
        public string GetAlarmAndEventHistory([FromBody] AlarmHistoryModel model)
        {
            AlarmEventHistItem[] result;
            // Alarms and events are fetched for the same window and returned together, newest
            // first.
            result = getAlarmsAndEventsTest(model.tagNames, model.fieldsList, model.descriptions, model.start, model.end, model.isAbsolut, model.isForward, model.isBackward, model.relative, model.dateFormat);
            if (model.GroupHistItems)
            {
                result = AlarmHelper.MergeHistItems(result.Reverse().ToList()).ToArray();
            }
            return JsonHelper.ConvertToJsonString(result);
        }

        /// <summary>
        /// Builds one (tag, field) pair per field for a single tag. A field that does not parse as
        /// an AlarmFields name throws out of this method.
        /// </summary>
        private AlarmEventHistItem[] getAlarms(string tagName, string[] fields, string description, string start, string end, bool isAbsolut, bool isForward, bool isBackward, string relative, string dateFormat)
        {
            List<Tuple<string, AlarmFields>> alarmsFields = new List<Tuple<string, AlarmFields>>();
            for (int i = 0; i < fields.Length; i++)
            {
                string value = fields[i];
                if (value.ToUpper().Contains("TRUE"))
                {
                    value = "True";
                }
                else if (value.ToUpper().Contains("FALSE"))
                {
                    value = "False";
                }
                AlarmFields alarmEnum = (AlarmFields)Enum.Parse(typeof(AlarmFields), value);
                Tuple<string, AlarmFields> data = new Tuple<string, AlarmFields>(tagName, alarmEnum);
                alarmsFields.Add(data);
            }
            return getAlarmsAndEvents(alarmsFields, start, end, isAbsolut, isForward, isBackward, relative, dateFormat);
        }

        private AlarmEventHistItem[] getAlarmsAndEvents(List<string> tagName, List<List<string>> fields, List<string> description, string start, string end, bool isAbsolut, bool isForward, bool isBackward, string relative, string dateFormat)
        {
            List<AlarmEventHistItem> list = new List<AlarmEventHistItem>();
            // tagName and fields are parallel lists; a length mismatch returns an empty array
            // without calling the handler.
            if (tagName.Count == fields.Count)
            {
                List<Tuple<string, AlarmFields>> alarmsFields = new List<Tuple<string, AlarmFields>>();
                for (int j = 0; j < tagName.Count; j++)
                {
                    string tag = tagName[j];
                    List<string> tagsFields = fields[j];

                    foreach (string value in tagsFields)
                    {
                        AlarmFields alarmEnum = getAlarmFieldFromString(value);
                        Tuple<string, AlarmFields> data = new Tuple<string, AlarmFields>(tag, alarmEnum);
                        alarmsFields.Add(data);
                    }

                }
                AlarmEventHistItem[] alarms = getAlarmsAndEvents(alarmsFields, start, end, isAbsolut, isForward, isBackward, relative, dateFormat);
                // The inner overload returns null when there are no pairs or no handler, which
                // here becomes an empty array.
                if (alarms != null)
                    list.AddRange(alarms.ToList());
            }
            return list.ToArray();
        }

        private AlarmFields getAlarmFieldFromString(string value)
        {
            // Any text containing TRUE or FALSE in any case becomes exactly "True" or "False", so
            // "true" and "isFalse" both parse. Other text must match an AlarmFields name with the
            // same case, or Enum.Parse throws.
            if (value.ToUpper().Contains("TRUE"))
            {
                value = "True";
            }
            else if (value.ToUpper().Contains("FALSE"))
            {
                value = "False";
            }
            return (AlarmFields)Enum.Parse(typeof(AlarmFields), value);
        }

        private AlarmEventHistItem[] getAlarmsAndEvents(List<Tuple<string, AlarmFields>> alarmsFields, string start, string end, bool isAbsolut, bool isForward, bool isBackward, string relative, string dateFormat)
        {
            // Returns null, not an empty array, when there is nothing to ask for or no handler is
            // registered.
            if (alarmsFields == null || alarmsFields.Count == 0 || OnGetAlarmHistoryEventItems == null)
            {
                return null;
            }
            try
            {
                // getTimes always returns two values, start then end.
                DateTime[] times = getTimes(start, end, isAbsolut, isForward, isBackward, relative, dateFormat);
                DateTime startDate = times.Length != 0 ? times[0] : DateTime.Now;
                DateTime endDate = times.Length > 1 ? times[1] : DateTime.Now;
                List<AlarmHistItem> alarms = new List<AlarmHistItem>();
                AlarmHistItem[] items = OnGetAlarmHistoryEventItems.Invoke(alarmsFields, startDate, endDate, null);
                if (items != null)
                {
                    alarms.AddRange(items);
                }
                List<AlarmEventHistItem> list = new List<AlarmEventHistItem>();
                for (int i = 0; i < alarms.Count; i++)
                {
                    list.Add(new AlarmEventHistItem());
                    list[i].Message = alarms[i].MessageString;
                    list[i].Priority = alarms[i].PriorityInt;
                    // Times use the project's date format and are wrapped in literal double
                    // quotes. Missing return or ack times become empty strings without quotes.
                    list[i].StartTime = "\"" + alarms[i].StartTimeDate.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture) + "\"";
                    list[i].ReturnTime = alarms[i].ReturnTimeDate.HasValue ? "\"" + alarms[i].ReturnTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture) + "\"" : "";
                    list[i].AckTime = alarms[i].AckTimeDate.HasValue ? "\"" + alarms[i].AckTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture) + "\"" : "";
                    list[i].AlarmState = (int)alarms[i].AlarmStateEnum;
                    list[i].LastAlarmState = (int)alarms[i].LastAlarmStateEnum;
                    list[i].TagName = alarms[i].TagName;
                    list[i].Group = alarms[i].GroupString;
                    list[i].Type = alarms[i].Type;
                    list[i].ObjectType = "AlarmItem";
                    list[i].TagValue = alarms[i].TagValue;
                    list[i].Commentary = alarms[i].Commentary;
                    list[i].Description = alarms[i].TagDescription;
                }
                // Sorted newest first by OrderTime. Any exception during the query or the mapping
                // returns an empty array.
                list = list.OrderByDescending(alarm => alarm.OrderTime).ToList();
                return list.ToArray();
            }
            catch (Exception)
            {
                return new AlarmEventHistItem[0];
            }
        }

        private DateTime[] getTimes(string start, string end, bool isAbsolut, bool isForward, bool isBackward, string relative, string dateFormat)
        {
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now;
            // Falls back to the project's date format when the caller sends none.
            if (string.IsNullOrEmpty(dateFormat))
            {
                dateFormat = ProjectSettingsHandler.DateTimeFormatWithSeparator;
            }
            // The literal "Now" keeps the current time. Otherwise, text that fails to parse leaves
            // the date at DateTime.MinValue, which TryParseExact assigns on failure.
            if (!start.Equals("Now"))
            {
                DateTime.TryParseExact(start, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate);
            }
            // Absolute mode parses end the same way and swaps the two dates if start is later, so
            // the returned range is always ordered.
            if (isAbsolut)
            {
                if (!end.Equals("Now"))
                {
                    DateTime.TryParseExact(end, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate);
                }
                if (startDate > endDate)
                {
                    DateTime temp = startDate;
                    startDate = endDate;
                    endDate = temp;
                }
            }
            else
            {
                // Relative mode ignores end and anchors the window at start. With relative
                // "01:30:00", isBackward alone gives start minus 1.5 hours up to start, both flags
                // give three hours centred on start, and neither gives a zero-length window.
                // Unparseable text gives a zero span.
                TimeSpan span = new TimeSpan(0L);
                TimeSpan.TryParse(relative, out span);
                endDate = startDate;
                if (isBackward)
                {
                    startDate = startDate.Subtract(span);
                }
                if (isForward)
                {
                    endDate = endDate.Add(span);
                }
            }
            return new DateTime[] { startDate, endDate };
        }

        private AlarmEventHistItem[] getEvents(DateTime start, DateTime end)
        {
            AlarmEventHistItem[] result = null;
            try
            {
                List<EventItem> events = new List<EventItem>();
                if (OnGetEvents != null)
                {
                    // A null result from the handler makes AddRange throw, and the catch turns
                    // that into an empty array.
                    events.AddRange(OnGetEvents.Invoke(start, end, null));
                }
                List<AlarmEventHistItem> list = new List<AlarmEventHistItem>();
                for (int i = 0; i < events.Count; i++)
                {
                    list.Add(new AlarmEventHistItem());
                    list[i].Message = events[i].MessageString;
                    list[i].Priority = events[i].PriorityInt;
                    // Events fill only the message, priority, quoted event time and group; the
                    // alarm-specific fields stay unset.
                    list[i].EventTime = "\"" + events[i].EventTime.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, System.Globalization.CultureInfo.InvariantCulture) + "\"";
                    list[i].Group = events[i].GroupString;
                    list[i].ObjectType = "EventItem";
                }
                list = list.OrderByDescending(alarm => alarm.OrderTime).ToList();
                result = list.ToArray();
            }
            catch
            {
                result = new AlarmEventHistItem[0];
            }
            return result;
        }

        private AlarmEventHistItem[] getAlarmsAndEventsTest(List<string> tagName, List<List<string>> fields, List<string> description, string start, string end, bool isAbsolut, bool isForward, bool isBackward, string relative, string dateFormat)
        {
            AlarmEventHistItem[] result;
            // The window is computed here for the events query; getAlarmsAndEvents recomputes it
            // from the same arguments for the alarms.
            DateTime[] times = getTimes(start, end, isAbsolut, isForward, isBackward, relative, dateFormat);
            DateTime startDate = times.Length != 0 ? times[0] : DateTime.Now;
            DateTime endDate = times.Length > 1 ? times[1] : DateTime.Now;

            List<AlarmEventHistItem> list = new List<AlarmEventHistItem>();
            list.AddRange(getAlarmsAndEvents(tagName, fields, description, start, end, isAbsolut, isForward, isBackward, relative, dateFormat));
            list.AddRange(getEvents(startDate, endDate));
            // The merged alarms and events are sorted together, newest first by OrderTime.
            list = list.OrderByDescending(alarm => alarm.OrderTime).ToList();
            result = list.ToArray();
            return result;
        }

        [HttpPost("ConvertAlarmMessage")]
        public string ConvertAlarmMessage([FromBody] AlarmHistoryModel model)
        {
            string message = model.Message;
            // Each '#' becomes "@" plus the alarm's tag name and a dot, so "#Value" for tag
            // "Tank1" becomes "@Tank1.Value". Any '@' references are then replaced by tag values.
            if (message.Contains('#'))
            {
                message = message.Replace("#", "@" + model.tagName + ".");
            }
            if (message.Contains('@'))
            {
                message = TagManager.ChangeTagsNameToValue(message);
            }
            return message;
        }

        #endregion

        #region TAG HISTORY

        /// <summary>
        /// Handler contract for single-tag history: tag name, local start and end times, and the
        /// interval from the request.
        /// </summary>
        public delegate string[] GetTagHistoryHandler(string tagName, DateTime startDate, DateTime endDate, long interval);
        /// <summary>
        /// Static, so one registration serves every request.
        /// </summary>
        private static event GetTagHistoryHandler OnGetTagHistoryEvent;


        /// <summary>
        /// Register in order to subscribe to item's event
        /// </summary>
        public static void RegisterOnGetTagHistoryEvent(GetTagHistoryHandler handler)
        {
            if (OnGetTagHistoryEvent != null)
            {
                UnregisterOnGetTagHistoryEvent(handler);
            }
            OnGetTagHistoryEvent += handler;
        }

        /// <summary>
        /// Unregister in order to unsubscribe of item's event
        /// </summary>
        public static void UnregisterOnGetTagHistoryEvent(GetTagHistoryHandler handler)
        {
            if (OnGetTagHistoryEvent != null)
            {
                Delegate[] subscribers = OnGetTagHistoryEvent.GetInvocationList();
                for (int i = 0; i < subscribers.Length; i++)
                {
                    Delegate subscriber = subscribers[i];
                    // Here a match needs only the same method; the target is not compared.
                    if (subscriber.Method == handler.Method)
                    {
                        OnGetTagHistoryEvent -= handler;
                    }
                }
            }
        }

        [HttpPost("getTagHistory")]
        public string GetTagHistory([FromBody] TagHistoryModel model)
        {
            // startDate and endDate are milliseconds since the Unix epoch in UTC. The epoch value
            // has unspecified kind, which ConvertTimeFromUtc treats as UTC, so 60000 becomes one
            // minute past the epoch, converted to server local time.
            DateTime epocDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Stays an empty array when no handler is registered, so the response is an empty JSON
            // array.
            string[] history = new string[0];

            DateTime start = TimeZoneInfo.ConvertTimeFromUtc(epocDate.AddMilliseconds(model.startDate), TimeZoneInfo.Local);
            DateTime end = TimeZoneInfo.ConvertTimeFromUtc(epocDate.AddMilliseconds(model.endDate), TimeZoneInfo.Local);
            if (OnGetTagHistoryEvent != null)
            {
                // The requested name is mapped through getTagNames before the handler sees it.
                history = OnGetTagHistoryEvent.Invoke(getTagNames(model.tagName), start, end, model.interval);
            }
            return JsonHelper.ConvertToJsonString(history);
        }

        #endregion

        #region TAGS HISTORY

        /// <summary>
        /// Handler contract for multi-tag history; the dictionary it returns is serialized as is.
        /// </summary>
        public delegate Dictionary<string, List<string>> GetTagsHistoryHandler(List<string> tagsName, DateTime startDate, DateTime endDate, long interval);
        private static event GetTagsHistoryHandler OnGetTagsHistoryEvent;

        /// <summary>
        /// Register in order to subscribe to item's event
        /// </summary>
        public static void RegisterOnGetTagsHistoryEvent(GetTagsHistoryHandler handler)
        {
            if (OnGetTagsHistoryEvent != null)
            {
                UnregisterOnGetTagsHistoryEvent(handler);
            }
            OnGetTagsHistoryEvent += handler;
        }

        /// <summary>
        /// Unregister in order to unsubscribe of item's event
        /// </summary>
        public static void UnregisterOnGetTagsHistoryEvent(GetTagsHistoryHandler handler)
        {
            if (OnGetTagsHistoryEvent != null)
            {
                Delegate[] subscribers = OnGetTagsHistoryEvent.GetInvocationList();
                for (int i = 0; i < subscribers.Length; i++)
                {
                    Delegate subscriber = subscribers[i];
                    // As for single-tag history, a match compares only the method.
                    if (subscriber.Method == handler.Method)
                    {
                        OnGetTagsHistoryEvent -= handler;
                    }
                }
            }
        }

        [HttpPost("getTagsHistory")]
        public string GetTagsHistory([FromBody] TagHistoryModel model)
        {
            DateTime epocDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Unlike the single-tag endpoint, this stays null and serializes as null when no
            // handler is registered.
            Dictionary<string, List<string>> history = null;
            DateTime start = TimeZoneInfo.ConvertTimeFromUtc(epocDate.AddMilliseconds(model.startDate), TimeZoneInfo.Local);
            DateTime end = TimeZoneInfo.ConvertTimeFromUtc(epocDate.AddMilliseconds(model.endDate), TimeZoneInfo.Local);
            if (OnGetTagsHistoryEvent != null)
            {
                List<string> tagsName = new();
                // Each requested name is mapped through getTagNames first, keeping request order.
                foreach (string tagName in model.tagsName)
                {
                    tagsName.Add(getTagNames(tagName));
                }
                history = OnGetTagsHistoryEvent.Invoke(tagsName, start, end, model.interval);
            }
            return JsonHelper.ConvertToJsonString(history);
        }

        #endregion

        #endregion

        #region ALARM FIELDS

        /// <summary>
        /// Gets all the alarm fields
        /// </summary>
        [HttpPost("GetAlarmFields")]
        public List<string> GetAlarmFields([FromBody] SVTagModel model)
        {
            // Numeric tags get eight fields and boolean tags get True and False. Unknown tags and
            // other tag types give an empty list.
            List<string> fields = new List<string>();
            var tag = TagManager.GetRuntimeTagFromTagName(model.TagName) as ITag;
            if (tag != null)
            {
                if (tag is ITagNumeric)
                {
                    fields.Add("LoLo");
                    fields.Add("Lo");
                    fields.Add("Hi");
                    fields.Add("HiHi");
                    fields.Add("Deviation");
                    fields.Add("Freeze");
                    fields.Add("WatchDog");
                    fields.Add("Enumeration");
                }
                else if (tag is ITagBool)
                {
                    fields.Add("True");
                    fields.Add("False");
                }
            }
            return fields;
        }

        #endregion

        #region TAGS GROUP

        [HttpPost("GetTagsFromGroup")]
        public List<string> GetTagsFromGroup([FromBody] TagsGroupModel model)
        {
            return TagsGroupUtil.GetTagsFromGroup(model.GroupName, false);
        }

        [HttpPost("GetAllTagsGroup")]
        public Dictionary<string, List<string>> GetAllTagsGroup()
        {
            return TagsGroupUtil.GetAllTagsGroup(true);
        }

        #endregion

        #region ALARMS

        [HttpPost("GetAlarmEnumerationType")]
        public string GetAlarmEnumerationType(AlarmEnumeratorModel model)
        {
            // When AlarmsUtil finds no type, the response is built from the enumeration name, e.g.
            // "States" gives "Enumeration(States)".
            string enumType = AlarmsUtil.GetEnumerationType(model.EnumName, model.TagValue);
            if (enumType == null)
                return string.Format("Enumeration({0})", model.EnumName);
            return enumType;
        }

        #endregion

        #region ACK COMMENTARY

        [HttpPost("SetAckCommentary")]
        public void SetAckCommentary([FromBody] CommentaryModel model)
        {
            // Passes the tag name, type and text straight to TagManager; GetAckCommentary queries
            // TagManager with the same name and type fields.
            TagManager.SetCommentary(model.TagName, model.Type, model.Commentary);
        }

        [HttpPost("GetAckCommentary")]
        public string GetAckCommentary([FromBody] CommentaryModel model)
        {
            return TagManager.GetCommentary(model.TagName, model.Type);
        }

        #endregion


    }
}
