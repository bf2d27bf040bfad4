using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// What the tags editor (013) asks of the documents: the data types (structures) their tags
    /// use, the SystemTags document, and the renaming or deletion of data types.
    /// </summary>
    public partial class TagManager
    {
        public delegate void UpdateAlarmEnumerationHandler(string oldName, string newName);

        private static UpdateAlarmEnumerationHandler updateAlarmEnumeration;

        /// <summary>
        /// Set on a data type while an import builds it.
        /// </summary>
        public bool IsCreatingUdt { get; set; }

        /// <summary>
        /// False when this structure, or one inside it, is an instance of the data type: the
        /// data type may not be saved while a tags view holds such an instance.
        /// </summary>
        public bool CanSaveDataType(string dataTypeName)
        {
            return CountInstances(this, dataTypeName) == 0;
        }

        /// <summary>
        /// True when giving a member of the data type udtName the type typeName would make the data
        /// type contain itself: typeName is udtName, or a data type that holds it at any depth.
        /// </summary>
        public static bool VerifyUDTCrossReference(string udtName, string typeName)
        {
            return ContainsDataType(typeName, udtName, new HashSet<string>());
        }

        private static bool ContainsDataType(string typeName, string udtName, HashSet<string> seen)
        {
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(udtName))
                return false;
            if (Key(typeName) == Key(udtName))
                return true;
            TagManager udt = GetManager(typeName, true);
            if (udt == null || !seen.Add(Key(typeName)))
                return false;
            foreach (object member in udt.Tags)
            {
                foreach (string memberType in DataTypesOf(member))
                    if (ContainsDataType(memberType, udtName, seen))
                        return true;
            }
            return false;
        }

        private static IEnumerable<string> DataTypesOf(object o)
        {
            TagManager m = o as TagManager;
            if (m != null)
            {
                if (m.dataType != "")
                    yield return m.dataType;
                foreach (object child in m.Tags)
                    foreach (string t in DataTypesOf(child))
                        yield return t;
            }
            AbstractVector v = o as AbstractVector;
            if (v != null && v.GetTags() != null)
                foreach (object element in v.GetTags())
                    foreach (string t in DataTypesOf(element))
                        yield return t;
        }

        private static int CountInstances(object o, string dataTypeName)
        {
            return DataTypesOf(o).Count(t => Key(t) == Key(dataTypeName));
        }

        /// <summary>
        /// The number of structure tags of the tag documents that are instances of the data type.
        /// </summary>
        public static int getTagsWithDataType(string dataTypeName)
        {
            return managers.Values.Sum(m => m.Tags.Sum(t => CountInstances(t, dataTypeName)));
        }

        /// <summary>
        /// A data type may be deleted (or saved empty) only while no tag is an instance of it; else the studio is
        /// asked to say so (RegisterOnUDTDeleteDlg).
        /// </summary>
        public static bool OnDeleteUDT(string path)
        {
            string name = NameInFolder(Paths.UDTPath, path);
            if (getTagsWithDataType(name) == 0)
                return true;
            RaiseUDTDeleteDlg(name);
            return false;
        }

        /// <summary>
        /// The data type oldName changed (renamed to newName, members renamed as in memberRenames):
        /// its instances take the new name. Gives the map from the old to the new type name, the
        /// names the callers look tags up by.
        /// </summary>
        public static Dictionary<string, string> OnUDTChanged(string oldName, string newName, Dictionary<string, string> memberRenames = null)
        {
            Dictionary<string, string> replaces = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(oldName))
                return replaces;
            oldName = oldName.Replace("\\", "/");
            newName = string.IsNullOrEmpty(newName) ? oldName : newName.Replace("\\", "/");
            replaces[oldName] = newName;
            if (Key(oldName) != Key(newName))
            {
                foreach (TagManager m in managers.Values.Concat(udts.Values))
                    foreach (object t in m.Tags)
                        RenameDataType(t, oldName, newName);
                savedVersion++;
            }
            RaiseUDTChanged(oldName, newName);
            return replaces;
        }

        private static void RenameDataType(object o, string oldName, string newName)
        {
            TagManager m = o as TagManager;
            if (m != null)
            {
                if (Key(m.dataType) == Key(oldName))
                    m.dataType = newName;
                foreach (object child in m.Tags)
                    RenameDataType(child, oldName, newName);
            }
            AbstractVector v = o as AbstractVector;
            if (v != null && v.GetTags() != null)
                foreach (object element in v.GetTags())
                    RenameDataType(element, oldName, newName);
        }

        /// <summary>
        /// The data types of a renamed folder: each old name takes the new name at its index.
        /// </summary>
        public static void OnRenameUDTFolder(List<string> oldNames, List<string> newNames)
        {
            for (int i = 0; i < oldNames.Count && i < newNames.Count; i++)
                OnUDTChanged(Path.ChangeExtension(oldNames[i], null), newNames[i]);
            RaiseUDTFolderRenamed(oldNames, newNames);
        }

        /// <summary>
        /// Adds to found, by upper-case name, every tag of the documents whose type is one of the
        /// keys of replaces (the types OnUDTChanged reports).
        /// </summary>
        public static void FindTags(Dictionary<string, object> found, Dictionary<string, string> replaces)
        {
            if (found == null || replaces == null)
                return;
            foreach (TagManager m in managers.Values)
                foreach (object o in m.Tags)
                {
                    ITypeString t = o as ITypeString;
                    if (t != null && replaces.Keys.Any(k => Key(k) == Key(t.StringType)))
                        found[t.AtomicName.ToUpper()] = o;
                }
        }

        /// <summary>
        /// A tag document about to be deleted: its manager leaves the documents, so it is not
        /// written again.
        /// </summary>
        public static void RemoveManagersToSave(string path)
        {
            RemoveManager(NameInFolder(Paths.TagsPath, path), false, true);
        }

        /// <summary>
        /// The SystemTags document, new, with the tags the runtime and the viewers write (the
        /// names and types they read them by).
        /// </summary>
        public static void CreateSystemTags()
        {
            RemoveManager(SystemTagsName, false, true);
            Create(SystemTagsName);
            string[] integers = { "Year", "Month", "Day", "Hour", "Hour24", "Minute", "Second", "RuntimeActiveTime", "UserActiveTime", "InactiveTime" };
            string[] booleans = { "RedundancyActivated", "RunTimeActivated" };
            string[] strings = { "DateTime", "Date", "Time", "DayOfWeek", "QUAMELINSmartViewVersion", "ExecutingProject", "MachineName", "MachineIP", "ActiveMachine",
                "ActivatedTime", "RedundancyActivatedTime", "RuntimeActivatedTime", "CurrentUser", "CurrentUserProfile", "UserActivatedTime", "ViewerIP", "ViewerMachineName" };
            foreach (string name in integers)
                CreateTag(SystemTagsName, name, EnumTagType.Integer.ToString());
            foreach (string name in booleans)
                CreateTag(SystemTagsName, name, EnumTagType.Boolean.ToString());
            foreach (string name in strings)
                CreateTag(SystemTagsName, name, EnumTagType.String.ToString());
        }

        public static void RegisterUpdateAlarmEnumerationEvent(UpdateAlarmEnumerationHandler handler)
        {
            UnregisterUpdateAlarmEnumerationEvent(handler);
            updateAlarmEnumeration += handler;
        }

        public static void UnregisterUpdateAlarmEnumerationEvent(UpdateAlarmEnumerationHandler handler)
        {
            updateAlarmEnumeration -= handler;
        }

        /// <summary>
        /// An alarm enumeration renamed (newName empty when it was removed, 087 AlarmsConfigDialog): the subscribers
        /// (013's alarms grids) give their alarms the new name.
        /// </summary>
        public static void UpdateAlarmEnumeration(string oldName, string newName)
        {
            updateAlarmEnumeration?.Invoke(oldName, newName);
        }
    }
}
