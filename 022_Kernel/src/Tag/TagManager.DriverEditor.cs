using System.Collections.Generic;
using System.Runtime.Serialization;
using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// A structure instance bound as a whole to a driver (002 DriverView with a driver whose
    /// configuration has structure tags, 029 DriverEngine, 013 TagExporter): its communication
    /// address, kept as the tags keep theirs (a string property written with the manager, the
    /// CommURI read from it), and the lookups of the driver editor.
    /// </summary>
    public partial class TagManager : ITagComm
    {
        [DataMember(Name = "CommURI", Order = 4)]
        private TagProperty comm;

        private ICommURI commUri;

        public ITagProperty Comm
        {
            get
            {
                if (comm == null)
                    comm = new TagProperty(this, EnumTagType.String, 6, "");
                return comm;
            }
        }

        /// <summary>
        /// Made from Comm the first time; in the runtime it follows Comm, as a tag's does.
        /// </summary>
        public ICommURI CommUri
        {
            get
            {
                if (commUri == null)
                    commUri = new CommURI(Comm.ValueString);
                else if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && commUri.Uri != Comm.ValueString)
                    commUri.Uri = Comm.ValueString;
                return commUri;
            }
        }

        /// <summary>
        /// The structure instances of the loaded documents (the managers nested in a document), as
        /// they are in memory before the documents are written.
        /// </summary>
        public static IList<TagManager> RetrieveAllTagManagersBeforeSerializing()
        {
            List<TagManager> list = new List<TagManager>();
            foreach (TagManager m in managers.Values)
                CollectManagers(m, list);
            return list;
        }

        private static void CollectManagers(TagManager m, List<TagManager> list)
        {
            foreach (object o in m.Tags)
            {
                if (o is TagManager child)
                {
                    list.Add(child);
                    CollectManagers(child, list);
                }
            }
        }

        /// <summary>
        /// The tags, dynamic vectors and structure instances of the loaded documents that have a
        /// communication server. The driver editor's callers name their engine ("Driver",
        /// "Database", "OPC Client", "OPC UA Client") and keep those whose server and group are
        /// theirs, so the list is the same for every engine.
        /// </summary>
        public static IList<ITypeString> RetrieveEngineTags(string engine)
        {
            List<ITypeString> list = new List<ITypeString>();
            foreach (ITag tag in RetrieveAllTags(false))
            {
                if (HasServer(tag.CommUri))
                    list.Add(tag);
            }
            foreach (DynamicVector vector in RetrieveAllDynamicsTags())
            {
                if (HasServer(vector.CommUri))
                    list.Add(vector);
            }
            foreach (TagManager manager in RetrieveAllTagManagersBeforeSerializing())
            {
                if (HasServer(manager.CommUri))
                    list.Add(manager);
            }
            return list;
        }

        private static bool HasServer(ICommURI uri)
        {
            return uri != null && !string.IsNullOrEmpty(uri.Server) && uri.Server != ServerType.None.ToString();
        }
    }
}
