using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag.Retentive;

namespace Kernel.Tag
{
    /// <summary>
    /// The members the runtime's gRPC services (033) call, written from those callers.
    /// </summary>
    public partial class TagManager
    {
        public delegate void CommunicationChanged(string managerName);

        private static CommunicationChanged onCommunicationChanged;

        /// <summary>The handler is told the name of each tag document whose tags changed.</summary>
        public static void RegisterCommunicationChangedEvent(CommunicationChanged handler)
        {
            onCommunicationChanged += handler;
        }

        /// <summary>
        /// Tells the registered handlers (the tags service, which streams the name to its clients
        /// so that they reload it) that the tags of the tag's document changed.
        /// </summary>
        public static void AddPendingReloadChangedTags(string tagName)
        {
            ITypeString tag = GetTypeString(tagName);
            string name = tag != null && tag.GetParent() != null ? GetManagerPath(tag.GetParent()) : tagName;
            onCommunicationChanged?.Invoke(name);
        }

        /// <summary>Adds a tag of that type to the tag document the file holds.</summary>
        public static bool AddTag(string tagName, string type, string file)
        {
            return CreateTag(Path.GetFileNameWithoutExtension(file), tagName, type);
        }

        /// <summary>Removes a tag from its document (the file names the document it is in).</summary>
        public static bool RemoveTag(string tagName, string file)
        {
            return DeleteTag(tagName);
        }

        /// <summary>How many tags one element of the dynamic vector holds (what an added element costs).</summary>
        public static int GetDynamicTagSampleLength(string vectorName)
        {
            DynamicVector vector = GetRuntimeTagFromTagName(vectorName) as DynamicVector;
            if (vector == null)
                return 0;
            object element = TagFactory.CreateTag(vector.StringType);
            return element == null ? 0 : Math.Max(1, GetAllITags(element).Count);
        }

        /// <summary>Sets properties (member or property name to value) of one element of a dynamic vector.</summary>
        public static void SetValueToTagProperties(string vectorName, int index, Dictionary<string, object> properties)
        {
            if (properties == null)
                return;
            foreach (KeyValuePair<string, object> property in properties)
                ChangeTagProperty(string.Format("{0}[{1}].{2}", StripAt(vectorName), index, property.Key), property.Value == null ? "" : property.Value.ToString());
        }

        /// <summary>
        /// The values of a tag: of each element of a vector (of the named member of each element
        /// when members is given), else of the tag itself.
        /// </summary>
        public static string[] GetTagValues(string tagName, string members)
        {
            ITypeString tag = GetRuntimeTagFromTagName(tagName);
            if (tag == null)
                return new string[0];
            List<ITypeString> elements = new List<ITypeString>();
            if (tag is AbstractVector)
                elements.AddRange(((AbstractVector)tag).GetTags());
            else
                elements.Add(tag);
            List<string> values = new List<string>();
            foreach (ITypeString element in elements)
            {
                ITypeString item = string.IsNullOrEmpty(members) ? element : FindMember(element, members, 0);
                ITag itag = item as ITag;
                values.Add(itag != null && itag.Value != null ? itag.Value.ValueString : "");
            }
            return values.ToArray();
        }

        /// <summary>The property indexes of the tag's alarm of that kind ("Hi", "LoLo", "True", ...).</summary>
        public static int[] GetAlarmPropsIndex(string tagName, string prop)
        {
            ITag tag = GetITag(tagName);
            AlarmFields field;
            if (tag == null || !Enum.TryParse(prop, true, out field))
                return new int[0];
            IAlarm alarm = GetAlarm(tag, field);
            if (alarm == null)
                return new int[0];
            ITagProperty[] properties = { alarm.Priority, alarm.Message, alarm.Group, alarm.Ack, alarm.AlarmState, alarm.LastAlarmState, alarm.StartTime, alarm.ReturnTime, alarm.AckTime };
            return properties.Where(p => p != null).Select(p => (int)p.Index).ToArray();
        }

        /// <summary>The alarms the tag has switched on, each with its property indexes; null for no tag.</summary>
        public static AlarmConfigItem CreateAlarmConfigurationItem(string tagName)
        {
            ITag tag = GetITag(tagName);
            if (tag == null)
                return null;
            AlarmConfigItem item = new AlarmConfigItem { TagName = tagName };
            foreach (IAlarm alarm in GetAlarms(tag))
                item.Fields.Add(new AlarmFieldsConfigItem { Fields = (int)alarm.AlarmType, Indexes = GetAlarmPropsIndex(tagName, alarm.AlarmType.ToString()) });
            return item;
        }

        /// <summary>The commentary of the tag's alarm of that kind; empty when there is none.</summary>
        public static string GetCommentary(string tagName, string type)
        {
            AbstractAlarm alarm = FindAlarm(tagName, type);
            return alarm == null ? "" : alarm.Commentary;
        }

        public static void SetCommentary(string tagName, string type, string commentary)
        {
            AbstractAlarm alarm = FindAlarm(tagName, type);
            if (alarm != null)
                alarm.Commentary = commentary;
        }

        private static AbstractAlarm FindAlarm(string tagName, string type)
        {
            ITag tag = GetITag(tagName);
            AlarmFields field;
            if (tag == null || !Enum.TryParse(type, true, out field))
                return null;
            return GetAlarm(tag, field) as AbstractAlarm;
        }

        /// <summary>
        /// Keeps the retentive values of the project's tags (checkRetentive) and of their alarm
        /// parameters (checkTimedAlarm) in the project's Retentive.json, a tag property key to its value.
        /// </summary>
        public static void SaveRetentive(bool checkRetentive, bool checkTimedAlarm)
        {
            List<ITagProperty> listValue = new List<ITagProperty>();
            List<ITagProperty> listParam = new List<ITagProperty>();
            foreach (ITag tag in RetrieveAllTags(false))
                tag.feedRetentiveLists(listValue, listParam);
            RetentiveValue retentive = new RetentiveValue(Paths.AppendProjectPath("Retentive.json"));
            IEnumerable<ITagProperty> properties = (checkRetentive ? listValue : new List<ITagProperty>()).Concat(checkTimedAlarm ? listParam : new List<ITagProperty>());
            foreach (ITagProperty property in properties)
            {
                ITag owner = property.Tag as ITag;
                if (owner != null)
                    retentive.Set(GetVectorFullName(owner) + "." + property.Index, property.Value);
            }
        }

        /// <summary>
        /// The names of the tag's direct members (the elements of a vector, the members of a
        /// structure); empty for a plain tag, so a viewer walking them stops there.
        /// </summary>
        public static List<string> GetTagMembers(string tagName)
        {
            List<string> members = new List<string>();
            ITypeString found = GetRuntimeTagFromTagName(tagName);
            if (found is AbstractVector vector)
            {
                int count = (vector.GetTags() ?? new List<AbstractTypeString>()).Count;
                for (int i = 0; i < count; i++)
                    members.Add(tagName + "[" + i + "]");
            }
            else if (found is TagManager manager && manager.GetParent() != null)
            {
                foreach (ITypeString child in manager.Tags.OfType<ITypeString>())
                    members.Add(tagName + "." + child.AtomicName);
            }
            return members;
        }

        /// <summary>Whether the name is one of the viewer's own system tags.</summary>
        public static bool IsViewerSystemTag(string name)
        {
            return ViewerSystemTags.Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The tags marked as viewer tags.</summary>
        public static List<ITag> GetViewerTags()
        {
            return RetrieveAllTags(false).Where(t => t.IsViewerTag).ToList();
        }

        /// <summary>Every tag of the tag document of that name and of its folders.</summary>
        public static List<ITag> RetrieveTagsByManager(string managerName)
        {
            TagManager manager;
            return managerName != null && Managers.TryGetValue(managerName, out manager) ? manager.FlatTags : new List<ITag>();
        }

        /// <summary>The dynamic vectors of this manager and of the managers nested in it.</summary>
        public List<DynamicVector> FlatDynamicVectors
        {
            get
            {
                List<DynamicVector> list = new List<DynamicVector>();
                CollectDynamicVectors(this, list);
                return list;
            }
        }

        /// <summary>
        /// The rows the DataWatcher loads: every tag (system tags too when asked), or only the
        /// named ones unless loadAll.
        /// </summary>
        public static List<DataWatcherItem> LoadAllTagsDataWatcher(bool loadSystemTags, bool loadAll, List<string> tagsToImport)
        {
            List<DataWatcherItem> items = new List<DataWatcherItem>();
            foreach (ITag tag in RetrieveAllTags(loadSystemTags))
            {
                string name = GetVectorFullName(tag);
                if (!loadAll && tagsToImport != null && !tagsToImport.Contains(name, StringComparer.OrdinalIgnoreCase))
                    continue;
                items.Add(new DataWatcherItem(name, RowStructType.Tag, tag.StringType, ""));
            }
            return items;
        }

        /// <summary>
        /// "" when the name reaches a tag the caller accepts, else the name of the error
        /// (EnumTagStringErrors).
        /// </summary>
        public static string IsValidTag(string tagName, string type, bool adressesITag, bool acceptTagIndex, bool acceptsScreenTag, bool acceptsDynamicVector)
        {
            GeneralTagEnumerator finder = new GeneralTagEnumerator(tagName, null);
            if (!finder.MoveNext())
                return EnumTagStringErrors.InvalidTag.ToString();
            EnumTagStringErrors error = finder.Current.ErrorCode.Key;
            if (error != EnumTagStringErrors.NoError)
                return error.ToString();
            ITypeString tag = GetRuntimeTagFromTagName(tagName);
            if (tag is DynamicVector && !acceptsDynamicVector)
                return EnumTagStringErrors.InvalidDynamicVector.ToString();
            if (adressesITag && tag != null && !(tag is ITag))
                return EnumTagStringErrors.MissingMember.ToString();
            if (!acceptTagIndex && tagName.Contains('['))
                return EnumTagStringErrors.InvalidIndex.ToString();
            return "";
        }
    }
}
