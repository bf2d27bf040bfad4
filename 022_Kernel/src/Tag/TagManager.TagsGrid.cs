using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// The lookups of the editors' tags grids (003 TagsGrid, the driver and OPC editors): a tag
    /// by its name within one manager, a vector element by its indexed name, every tag in memory.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The tag that name (a tag, a vector element "V[1]", a member "S.M") stands for, or null.
        /// With isGlobal false the main tag of the name is a child of this manager (the manager
        /// GetManagerFromTagName gave for it); with isGlobal true it is looked up in TagsMap.
        /// </summary>
        public ITag GetTag(string name, bool isGlobal)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            using (GeneralTagEnumerator names = new GeneralTagEnumerator("@" + name, isGlobal ? null : this, null))
            {
                if (!names.MoveNext())
                    return null;
                return names.FindTag(names.Current, false, !isGlobal) as ITag;
            }
        }

        /// <summary>
        /// The tag of an indexed name ("Level[2]", "Level[0, 1]"), or of a plain one; null if the
        /// name stands for no tag.
        /// </summary>
        public static ITag GetITagFromVector(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            using (GeneralTagEnumerator names = new GeneralTagEnumerator("@" + StripAt(name)))
            {
                if (!names.MoveNext())
                    return null;
                return names.FindTag(names.Current) as ITag;
            }
        }

        /// <summary>
        /// Every tag of the loaded documents as it is in memory, before the documents are written
        /// (with the SystemTags): a new list, which the caller may clear.
        /// </summary>
        public static IList<ITag> RetrieveAllTagsBeforeSerializing()
        {
            return RetrieveAllTags(true);
        }
    }
}
