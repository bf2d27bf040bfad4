using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Kernel.Tag
{
    /// <summary>
    /// A folder of the tag tree. A root manager is one tag document (a ".tg" file); its children
    /// are tags, vectors and nested managers (structure instances). A data type (UDT) is a root
    /// manager kept in UDTs; an instance of it is a copy nested in a document.
    ///
    /// The static side holds the project: Managers (documents by upper-case name), UDTs and
    /// TagsMap (every tag of the documents by upper-case name), and the lookups by name and path.
    ///
    /// File format: the root manager in protobuf (protobuf-net) as the tag classes' contracts
    /// give it: the DataMember orders are the field numbers and the ProtoInclude numbers pick
    /// the subtypes; see README.
    /// </summary>
    [DataContract(Name = "TagManager", Namespace = "Kernel.Tag")]
    public partial class TagManager : AbstractTypeString
    {
        public delegate void OnTagManagerReloadedHandler(string name);

        #region Members

        private List<object> tags = new List<object>();

        /// <summary>
        /// The children as they are written to and read from the file (filled while saving).
        /// </summary>
        [DataMember(Name = "Tags", Order = 2)]
        private List<AbstractTypeString> serializedTags;

        /// <summary>
        /// Name of the data type a structure instance was made from; empty for documents.
        /// </summary>
        [DataMember(Name = "DataType", Order = 3)]
        private string dataType = "";

        private int version;

        private string filePath;

        private bool isUDT;

        private bool disposed;

        private static Dictionary<string, TagManager> managers = new Dictionary<string, TagManager>(StringComparer.OrdinalIgnoreCase);

        private static Dictionary<string, TagManager> udts = new Dictionary<string, TagManager>(StringComparer.OrdinalIgnoreCase);

        private static Dictionary<string, object> tagsMap = new Dictionary<string, object>();

        private static int savedVersion;

        private static OnTagManagerReloadedHandler onTagManagerReloaded;

        #endregion

        public TagManager()
        {
        }

        public TagManager(string name)
        {
            _name = name;
        }

        #region Instance

        public string Name
        {
            get { return _name; }
        }

        public TagManager Parent
        {
            get { return _parent; }
        }

        public override string StringType
        {
            get { return string.IsNullOrEmpty(dataType) ? "TagManager" : dataType; }
        }

        /// <summary>
        /// The children in insertion order: tags, vectors and nested managers.
        /// </summary>
        public List<object> Tags
        {
            get { return tags; }
        }

        /// <summary>
        /// Every tag of this manager and of the managers nested in it.
        /// </summary>
        public List<ITag> FlatTags
        {
            get
            {
                List<ITag> list = new List<ITag>();
                foreach (object o in tags)
                {
                    if (o is ITag)
                        list.Add((ITag)o);
                    else if (o is TagManager)
                        list.AddRange(((TagManager)o).FlatTags);
                }
                return list;
            }
        }

        public int Count
        {
            get { return tags.Count; }
        }

        /// <summary>
        /// Grows with every add, remove or rename, so cached lookups can tell they are stale.
        /// </summary>
        public int Version
        {
            get { return version; }
        }

        public bool RetentiveValueChanged { get; set; }

        /// <summary>
        /// The file the manager was loaded from or is saved to.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public int GetTagIndex(string name)
        {
            if (name == null)
                return -1;
            for (int i = 0; i < tags.Count; i++)
            {
                ITypeString t = tags[i] as ITypeString;
                if (t != null && string.Compare(t.AtomicName, name, StringComparison.OrdinalIgnoreCase) == 0)
                    return i;
            }
            return -1;
        }

        public bool Contains(string name)
        {
            return GetTagIndex(name) >= 0;
        }

        /// <summary>
        /// The child of that name, compared without regard to case; null if there is none.
        /// </summary>
        public object Get(string name)
        {
            int i = GetTagIndex(name);
            return i < 0 ? null : tags[i];
        }

        /// <summary>
        /// The lookup of the custom logic's generated code, Get("Tag", index, version): index and
        /// version are the child's place and this manager's Version when the code was generated
        /// (TagItem.TagIndex, DictionaryVersion). While the version is the same the child is taken
        /// from its place; otherwise it is looked up by name.
        /// </summary>
        public object Get(string name, int index, int dictionaryVersion)
        {
            if (dictionaryVersion == version && index >= 0 && index < tags.Count)
                return tags[index];
            return Get(name);
        }

        public ITag GetTag(string name)
        {
            return Get(name) as ITag;
        }

        /// <summary>
        /// Adds a tag, vector or manager under the given name; an existing child of that name is
        /// replaced.
        /// </summary>
        public void Add(string name, object tag)
        {
            if (tag == null)
                throw new ArgumentNullException(nameof(tag));
            ITypeString t = tag as ITypeString;
            if (t == null)
                throw new ArgumentException("Not a tag: " + tag.GetType().Name, nameof(tag));

            t.SetName(this, name);
            int i = GetTagIndex(name);
            if (i >= 0)
                tags[i] = tag;
            else
                tags.Add(tag);
            version++;
        }

        public bool Remove(string name)
        {
            int i = GetTagIndex(name);
            if (i < 0)
                return false;
            tags.RemoveAt(i);
            version++;
            return true;
        }

        /// <summary>
        /// Gives a child a new name; false if the old name is missing or the new one is taken.
        /// </summary>
        public bool Rename(string oldName, string newName)
        {
            ITypeString t = Get(oldName) as ITypeString;
            if (t == null || string.IsNullOrEmpty(newName))
                return false;
            if (Contains(newName) && !ReferenceEquals(Get(newName), t))
                return false;
            t.SetName(this, newName);
            version++;
            return true;
        }

        public void Clear()
        {
            tags.Clear();
            version++;
        }

        /// <summary>
        /// A new structure instance of this data type: a copy of its members, unattached.
        /// </summary>
        public TagManager CreateInstance()
        {
            TagManager instance = new TagManager(_name);
            instance.dataType = _name;
            foreach (object o in tags)
            {
                ITypeString t = o as ITypeString;
                object copy = o is TagManager ? ((TagManager)o).CreateInstance() : ((ICloneable)o).Clone();
                instance.Add(t.AtomicName, copy);
            }
            return instance;
        }

        public void Save()
        {
            Save(isUDT);
        }

        /// <summary>
        /// Writes the root manager of this one to its file. A manager with no file is not written.
        /// </summary>
        public void Save(bool isDTE)
        {
            TagManager root = this;
            while (root.GetParent() != null)
                root = root.GetParent();
            if (string.IsNullOrEmpty(root.filePath))
                return;
            IsSaveManagerRunning = true;
            try
            {
                root.WriteFile(root.filePath);
            }
            finally
            {
                IsSaveManagerRunning = false;
            }
            savedVersion++;
        }

        private void WriteFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            using (FileStream stream = File.Create(path))
            {
                Model.Serialize(stream, this);
            }
        }

        protected override void Deserialized(StreamingContext context)
        {
            base.Deserialized(context);
            tags = serializedTags == null ? new List<object>() : new List<object>(serializedTags);
            serializedTags = null;
            if (dataType == null)
                dataType = "";
            foreach (object o in tags)
            {
                ITypeString t = o as ITypeString;
                if (t != null)
                    t.SetName(this, t.AtomicName);
            }
        }

        protected override void Serializing(StreamingContext context)
        {
            base.Serializing(context);
            serializedTags = tags.OfType<AbstractTypeString>().ToList();
        }

        public override object Clone()
        {
            TagManager copy = CreateInstance();
            copy.dataType = dataType;
            return copy;
        }

        public override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                foreach (object o in tags)
                {
                    IDisposable d = o as IDisposable;
                    if (d != null)
                        d.Dispose();
                }
                tags.Clear();
            }
            base.Dispose(disposing);
            disposed = true;
        }

        #endregion

        #region Project

        /// <summary>
        /// Tag documents by upper-case name.
        /// </summary>
        public static Dictionary<string, TagManager> Managers
        {
            get { return managers; }
        }

        /// <summary>
        /// Data types (structures) by upper-case name.
        /// </summary>
        public static Dictionary<string, TagManager> UDTs
        {
            get { return udts; }
        }

        /// <summary>
        /// Names of the data types; a new list on every read.
        /// </summary>
        public static IList<string> UDTList
        {
            get { return udts.Values.Select(u => u.Name).ToList(); }
        }

        /// <summary>
        /// Every tag of the documents by upper-case name.
        /// </summary>
        public static Dictionary<string, object> TagsMap
        {
            get { return tagsMap; }
            set { tagsMap = value; }
        }

        /// <summary>
        /// Grows with every save, load or change of the documents, so references by name know
        /// when to look their tag up again.
        /// </summary>
        public static int SavedVersion
        {
            get { return savedVersion; }
        }

        /// <summary>
        /// True while a document is being written to its file.
        /// </summary>
        public static bool IsSaveManagerRunning { get; private set; }

        /// <summary>
        /// Set while alarm acknowledgements are written, so the writes reach every client.
        /// </summary>
        public static bool ForceUpdateClient { get; set; }

        private static readonly object modelLock = new object();

        private static RuntimeTypeModel model;

        /// <summary>
        /// The protobuf model of the tag classes: their DataContract members and ProtoInclude
        /// subtypes, plus the contract subtypes no ProtoInclude names (TagString under AbstractTag,
        /// EnumerationAlarm under AbstractAlarm), numbered after the highest ProtoInclude of their
        /// base in the order of their full names.
        /// </summary>
        private static RuntimeTypeModel Model
        {
            get
            {
                lock (modelLock)
                {
                    if (model == null)
                        model = BuildModel();
                    return model;
                }
            }
        }

        private static RuntimeTypeModel BuildModel()
        {
            RuntimeTypeModel m = RuntimeTypeModel.Create();
            List<Type> contracts = typeof(TagManager).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsGenericTypeDefinition && t.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0)
                .OrderBy(t => t.FullName, StringComparer.Ordinal)
                .ToList();
            Dictionary<Type, int> next = new Dictionary<Type, int>();
            foreach (Type t in contracts)
            {
                Type b = t.BaseType;
                if (b == null || !contracts.Contains(b))
                    continue;
                List<ProtoIncludeAttribute> includes = b.GetCustomAttributes(typeof(ProtoIncludeAttribute), false).Cast<ProtoIncludeAttribute>().ToList();
                if (includes.Any(i => i.KnownType == t))
                    continue;
                int tag;
                if (!next.TryGetValue(b, out tag))
                    tag = Math.Max(1000, includes.Select(i => i.Tag).DefaultIfEmpty(1000).Max()) + 1;
                m[b].AddSubType(tag, t);
                next[b] = tag + 1;
            }
            return m;
        }

        private static string Key(string name)
        {
            return (name ?? "").Replace("\\", "/").ToUpper();
        }

        private static string StripAt(string name)
        {
            if (name == null)
                return null;
            name = name.Trim();
            return name.StartsWith("@") ? name.Substring(1) : name;
        }

        /// <summary>
        /// Reads a tag document or data type file. The manager is not added to Managers or UDTs.
        /// </summary>
        public static TagManager LoadFromFile(string path, bool isUDT)
        {
            TagManager manager;
            using (FileStream stream = File.OpenRead(path))
            {
                manager = (TagManager)Model.Deserialize(stream, null, typeof(TagManager));
            }
            manager.filePath = path;
            manager.isUDT = isUDT;
            if (string.IsNullOrEmpty(manager._name))
                manager._name = Path.GetFileNameWithoutExtension(path);
            savedVersion++;
            return manager;
        }

        /// <summary>
        /// The document (or with isDTE the data type) of that name, or null.
        /// </summary>
        public static TagManager GetManager(string name, bool isDTE = false)
        {
            TagManager m;
            if ((isDTE ? udts : managers).TryGetValue(Key(name), out m))
                return m;
            return null;
        }

        /// <summary>
        /// The document (or data type) of that name, created and registered if it is missing.
        /// </summary>
        public static TagManager CreateManager(string name, bool create)
        {
            return CreateManager(name, create, null);
        }

        private static TagManager CreateManager(string name, bool isDTE, string path)
        {
            TagManager m = GetManager(name, isDTE);
            if (m != null)
                return m;
            m = new TagManager(name.Replace("\\", "/"));
            m.isUDT = isDTE;
            m.filePath = path;
            AddManager(m);
            return m;
        }

        /// <summary>
        /// Registers a loaded document (or data type) and, for documents, its tags in TagsMap.
        /// A document of the same name is replaced.
        /// </summary>
        public static void AddManager(TagManager manager)
        {
            if (manager.isUDT)
            {
                udts[Key(manager.Name)] = manager;
            }
            else
            {
                TagManager old = GetManager(manager.Name);
                if (old != null && !ReferenceEquals(old, manager))
                    RemoveTagsFromMap(old);
                managers[Key(manager.Name)] = manager;
                AddTagsinTagsMap(manager.Tags);
            }
            savedVersion++;
        }

        public static bool RemoveManager(string name, bool isDTE, bool removeTags)
        {
            TagManager m = GetManager(name, isDTE);
            if (m == null)
                return false;
            (isDTE ? udts : managers).Remove(Key(name));
            if (removeTags && !isDTE)
                RemoveTagsFromMap(m);
            savedVersion++;
            return true;
        }

        public static bool RenameManager(string oldName, string newName, bool isUDT = false)
        {
            TagManager m = GetManager(oldName, isUDT);
            if (m == null || GetManager(newName, isUDT) != null)
                return false;
            (isUDT ? udts : managers).Remove(Key(oldName));
            m.SetName(null, newName.Replace("\\", "/"));
            (isUDT ? udts : managers)[Key(newName)] = m;
            savedVersion++;
            return true;
        }

        /// <summary>
        /// Puts the tags (not the nested managers) of a list in TagsMap by upper-case name.
        /// </summary>
        public static void AddTagsinTagsMap(List<object> list)
        {
            foreach (object o in list)
            {
                ITypeString t = o as ITypeString;
                if (t != null && !(o is TagManager && ((TagManager)o).dataType == ""))
                    tagsMap[t.AtomicName.ToUpper()] = o;
            }
        }

        private static void RemoveTagsFromMap(TagManager m)
        {
            foreach (object o in m.Tags)
            {
                ITypeString t = o as ITypeString;
                object mapped;
                if (t != null && tagsMap.TryGetValue(t.AtomicName.ToUpper(), out mapped) && ReferenceEquals(mapped, o))
                    tagsMap.Remove(t.AtomicName.ToUpper());
            }
        }

        /// <summary>
        /// The manager of a path "Document/Structure/..." (without the tag name); the document
        /// name may itself hold '/'. Null if there is none.
        /// </summary>
        public static TagManager GetFolder(string path)
        {
            path = StripAt(path);
            if (string.IsNullOrEmpty(path))
                return null;
            path = path.Replace("\\", "/").TrimEnd('/');
            string[] parts = path.Split('/');
            for (int n = parts.Length; n > 0; n--)
            {
                TagManager m = GetManager(string.Join("/", parts, 0, n));
                if (m == null)
                    continue;
                for (int i = n; i < parts.Length && m != null; i++)
                    m = m.Get(parts[i]) as TagManager;
                if (m != null)
                    return m;
            }
            return null;
        }

        /// <summary>
        /// The tag, vector or structure of a name ("@Tag", "Tag" or "Document/Tag"); null if
        /// there is none.
        /// </summary>
        public static ITypeString GetTypeString(string name)
        {
            name = StripAt(name);
            if (string.IsNullOrEmpty(name))
                return null;
            name = name.Replace("\\", "/");
            int slash = name.LastIndexOf('/');
            if (slash < 0)
            {
                object o;
                tagsMap.TryGetValue(name.ToUpper(), out o);
                return o as ITypeString;
            }
            TagManager folder = GetFolder(name.Substring(0, slash));
            return folder == null ? null : folder.Get(name.Substring(slash + 1)) as ITypeString;
        }

        public static ITag GetFromFullPath(string path, bool create)
        {
            return GetTypeString(path) as ITag;
        }

        public static ITag GetITag(string name)
        {
            return GetTypeString(name) as ITag;
        }

        public static ITypeString GetRuntimeTagFromTagName(string name)
        {
            return GetTypeString(name);
        }

        public static TagManager GetManagerFromTagName(string name)
        {
            ITypeString t = GetTypeString(name);
            return t == null ? null : t.GetParent();
        }

        /// <summary>
        /// A tag that is in no manager: a placeholder, or none at all.
        /// </summary>
        public static bool IsDummyTag(ITypeString tag)
        {
            return tag == null || tag.GetParent() == null;
        }

        /// <summary>
        /// A reference ("@Name", as the screens' expressions hold it) is valid when it names a tag, vector or structure;
        /// a bare name (a new tag's, or a script reference's name without its '@', TagsValidationRules) when it has a
        /// tag name's syntax (ValidSintax) and is no reserved word: whether such a tag exists is the caller's next check.
        /// </summary>
        public static bool IsValidTagName(string name, bool withAt)
        {
            if (name == null)
                return false;
            name = name.Trim();
            if (name.StartsWith("@"))
                return GetTypeString(name) != null;
            return ValidSintax.IsMatch(name) && new Kernel.Helpers.ReservedWords().IsValid(name, false);
        }

        public static bool IsUDT(object o)
        {
            TagManager m = o as TagManager;
            if (m == null && o is AbstractVector)
                m = ((AbstractVector)o).getSample() as TagManager;
            return m != null && (m.isUDT || m.dataType != "");
        }

        /// <summary>
        /// Names of the members of a data type; empty if there is no such type.
        /// </summary>
        public static List<string> GetUDTMembers(string udtName)
        {
            TagManager m = GetManager(udtName, true);
            if (m == null)
                return new List<string>();
            return m.Tags.OfType<ITypeString>().Select(t => t.AtomicName).ToList();
        }

        /// <summary>
        /// Creates (and registers) an empty document or data type; false if one of that name is
        /// there already.
        /// </summary>
        public static bool Create(string docName, bool isUDT = false)
        {
            if (string.IsNullOrEmpty(docName) || GetManager(docName, isUDT) != null)
                return false;
            CreateManager(docName, isUDT);
            return true;
        }

        /// <summary>
        /// Creates a one-, two- or three-dimension vector (the dimensions above 0) in a document.
        /// </summary>
        public static bool CreateArray(string docName, string tagName, string type, int dim1, int dim2, int dim3)
        {
            object vector = dim3 > 0 ? TagFactory.CreateTag(type, dim1, dim2, dim3)
                : dim2 > 0 ? TagFactory.CreateTag(type, dim1, dim2)
                : TagFactory.CreateTag(type, dim1);
            return AddNewTag(docName, tagName, vector);
        }

        public static bool CreateDynamicTag(string docName, string tagName, string type)
        {
            return AddNewTag(docName, tagName, TagFactory.CreateDynamicVector(type));
        }

        /// <summary>
        /// The tags of every document but one, by upper-case name.
        /// </summary>
        public static Dictionary<string, object> RetrieveOtherTagsMap(string managerName)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            foreach (TagManager m in managers.Values)
            {
                if (string.Compare(m.Name, managerName, StringComparison.OrdinalIgnoreCase) == 0)
                    continue;
                foreach (object o in m.Tags)
                {
                    ITypeString t = o as ITypeString;
                    if (t != null)
                        map[t.AtomicName.ToUpper()] = o;
                }
            }
            return map;
        }

        private static ITag screenTagDummy;

        /// <summary>
        /// A string tag in no document, standing for a screen tag that is not resolved.
        /// </summary>
        public static ITag ScreenTagDummy
        {
            get
            {
                if (screenTagDummy == null)
                    screenTagDummy = TagFactory.CreateTag(EnumTagType.String) as ITag;
                return screenTagDummy;
            }
        }

        /// <summary>
        /// Creates a tag of a type name ("Integer", "Float", "Boolean", "String", "DateTime" or a
        /// data type) in a document, and saves the document. False if the document is missing,
        /// the name is taken or the type is unknown.
        /// </summary>
        public static bool CreateTag(string docName, string tagName, string type)
        {
            return AddNewTag(docName, tagName, TagFactory.CreateTag(type));
        }

        private static bool AddNewTag(string docName, string tagName, object tag)
        {
            TagManager m = GetFolder(docName);
            tagName = StripAt(tagName);
            if (m == null || tag == null || string.IsNullOrEmpty(tagName) || tagsMap.ContainsKey(tagName.ToUpper()) || m.Contains(tagName))
                return false;
            m.Add(tagName, tag);
            tagsMap[tagName.ToUpper()] = tag;
            m.Save();
            savedVersion++;
            OnUpdateTagPickerFeeder(tagName, (tag as ITypeString)?.StringType, m.Name);
            OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction.Add, tag);
            return true;
        }

        /// <summary>
        /// Removes a tag from its document and from TagsMap, and saves the document.
        /// </summary>
        public static bool DeleteTag(string tagName)
        {
            ITypeString t = GetTypeString(tagName);
            if (t == null || t.GetParent() == null)
                return false;
            TagManager m = t.GetParent();
            m.Remove(t.AtomicName);
            object mapped;
            if (tagsMap.TryGetValue(t.AtomicName.ToUpper(), out mapped) && ReferenceEquals(mapped, t))
                tagsMap.Remove(t.AtomicName.ToUpper());
            m.Save();
            savedVersion++;
            OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, t);
            OnTagRemoved(new string[] { t.AtomicName }, ServiceCommonTypes.Tags.ActionType.TagRemoved);
            return true;
        }

        /// <summary>
        /// Removes every document, data type and tag.
        /// </summary>
        public static void Reset()
        {
            managers.Clear();
            udts.Clear();
            tagsMap.Clear();
            savedVersion++;
        }

        /// <summary>
        /// Loads (again) a document from its file and registers it, replacing the one of the same
        /// name; then, unless raiseReloaded is false, tells the reload handlers. An empty path
        /// reloads every document that has a file. The file is the unit of reloading: with a
        /// tag name (the tag that changed) the whole document is reloaded as well.
        /// </summary>
        public static TagManager ReloadPersistent(string path, bool isUDT, string tagName = null, bool raiseReloaded = true)
        {
            if (string.IsNullOrEmpty(path))
            {
                TagManager last = null;
                foreach (TagManager doc in (isUDT ? udts : managers).Values.Where(d => !string.IsNullOrEmpty(d.filePath)).ToList())
                    last = ReloadPersistent(doc.filePath, isUDT, null, raiseReloaded);
                return last;
            }

            RaiseTagManagerReloading(path);
            TagManager m = LoadFromFile(path, isUDT);
            TagManager old = GetManager(m.Name, isUDT);
            if (old != null)
            {
                // The reloaded tags take over the subscriptions and the current values of the
                // tags they replace.
                foreach (AbstractTag tag in m.Tags.OfType<AbstractTag>())
                {
                    AbstractTag oldTag = old.Get(tag.AtomicName) as AbstractTag;
                    if (oldTag != null && oldTag.GetType() == tag.GetType())
                        tag.CopyProperties(oldTag);
                }
            }
            AddManager(m);
            if (raiseReloaded)
                OnTagManagerReloaded(m.Name);
            return m;
        }

        public static void RegisterOnTagManagerReloaded(OnTagManagerReloadedHandler handler)
        {
            onTagManagerReloaded += handler;
        }

        public static void UnregisterOnTagManagerReloaded(OnTagManagerReloadedHandler handler)
        {
            onTagManagerReloaded -= handler;
        }

        private static void OnTagManagerReloaded(string name)
        {
            OnTagManagerReloadedHandler h = onTagManagerReloaded;
            if (h != null)
                h(name);
        }

        #endregion
    }
}
