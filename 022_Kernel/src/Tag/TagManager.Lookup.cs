using System.Collections.Generic;
using System.Linq;

namespace Kernel.Tag
{
    /// <summary>
    /// Lookups over all documents: system tags, properties by reference text, tag counts and the
    /// lists of all tags.
    /// </summary>
    public partial class TagManager
    {
        public const string SystemTagsName = "SystemTags";

        /// <summary>
        /// The system tags each viewer keeps for itself (its user, its activity, its address).
        /// </summary>
        public static readonly List<string> ViewerSystemTags = new List<string>
        {
            "CurrentUser", "CurrentUserProfile", "UserActiveTime", "UserActivatedTime", "InactiveTime", "ViewerIP", "ViewerMachineName"
        };

        public static List<string> LowerViewerSystemTags
        {
            get { return ViewerSystemTags.Select(t => t.ToLower()).ToList(); }
        }

        /// <summary>
        /// A tag of the SystemTags document; null if there is none.
        /// </summary>
        public static ITag GetSystemTag(string name)
        {
            TagManager system = GetManager(SystemTagsName);
            return system == null ? null : system.GetTag(name);
        }

        /// <summary>
        /// The reference text of a tag name: the name with one leading '@'.
        /// </summary>
        public static string FormatName(string name)
        {
            return "@" + (StripAt(name) ?? "");
        }

        public static bool IsValidTagChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        /// <summary>
        /// The property a reference names ("@Tag" is the value, "@Tag.Description" a property);
        /// null if the reference is not valid.
        /// </summary>
        public static ITagProperty GetPropertyFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            using (TagEnumerator en = new TagEnumerator(FormatName(name)))
            {
                if (!en.MoveNext() || !en.Current.IsValid)
                    return null;
                return en.Current.Prop;
            }
        }

        public static ITagProperty GetRuntimeTagPropertyFromTagName(string name, bool syncSubscription)
        {
            return GetPropertyFromName(name);
        }

        /// <summary>
        /// The file of the tag document the manager (a document or a structure in it) belongs to:
        /// what the studio reloads (ReloadPersistent).
        /// </summary>
        public static string GetManagerPath(TagManager manager)
        {
            if (manager == null)
                return "";
            while (manager.GetParent() != null)
                manager = manager.GetParent();
            return manager.FilePath ?? "";
        }

        /// <summary>
        /// Number of tags of all documents but SystemTags.
        /// </summary>
        public static int findNumberOfTags()
        {
            return managers.Values.Where(m => string.Compare(m.Name, SystemTagsName, true) != 0).Sum(m => m.FlatTags.Count);
        }

        /// <summary>
        /// Number of tags in a tag, vector or manager.
        /// </summary>
        public static int findNumberOfTags(object element)
        {
            if (element is TagManager)
                return ((TagManager)element).FlatTags.Count;
            if (element is AbstractVector)
                return ((AbstractVector)element).Count;
            return element is ITag ? 1 : 0;
        }

        /// <summary>
        /// The tags of all documents, with or without SystemTags.
        /// </summary>
        public static IList<ITag> RetrieveAllTags(bool includeSystemTags = true)
        {
            List<ITag> list = new List<ITag>();
            foreach (TagManager m in managers.Values)
            {
                if (!includeSystemTags && string.Compare(m.Name, SystemTagsName, true) == 0)
                    continue;
                list.AddRange(m.FlatTags);
            }
            return list;
        }

        /// <summary>
        /// Adds to list (a new one if null) every tag in a tag, vector, manager or tag name.
        /// </summary>
        public static List<ITag> GetAllITags(object tag, List<ITag> list)
        {
            if (list == null)
                list = new List<ITag>();
            if (tag is string)
                tag = GetTypeString((string)tag);
            if (tag is ITag)
                list.Add((ITag)tag);
            else if (tag is TagManager)
            {
                foreach (object child in ((TagManager)tag).Tags)
                    GetAllITags(child, list);
            }
            else if (tag is AbstractVector)
            {
                // Not a foreach over the vector: it is its own enumerator, which foreach disposes.
                List<AbstractTypeString> elements = new List<AbstractTypeString>(((AbstractVector)tag).GetTags());
                foreach (AbstractTypeString element in elements)
                    GetAllITags(element, list);
            }
            return list;
        }

        public static IList<DynamicVector> RetrieveAllDynamicsTags()
        {
            List<DynamicVector> list = new List<DynamicVector>();
            foreach (TagManager m in managers.Values)
                CollectDynamicVectors(m, list);
            return list;
        }

        private static void CollectDynamicVectors(TagManager m, List<DynamicVector> list)
        {
            foreach (object o in m.Tags)
            {
                if (o is DynamicVector)
                    list.Add((DynamicVector)o);
                else if (o is TagManager)
                    CollectDynamicVectors((TagManager)o, list);
            }
        }
    }
}
