using System.Collections.Generic;
using System.Linq;

namespace Kernel.Tag
{
    /// <summary>
    /// The lookups of the communication editors' views (039 OPCHDAView, 002 DriverView): a tag,
    /// vector or structure by its name within one manager, and the dynamic vectors of the loaded
    /// documents, those of the documents themselves apart from those inside structures.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The tag, vector or structure that name (a tag, "V", "V[1]", "S.M"; with or without '@')
        /// stands for, its main tag a child of this manager; null if none.
        /// </summary>
        public object GetTagByFullName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            using (GeneralTagEnumerator names = new GeneralTagEnumerator("@" + StripAt(name), this, null))
            {
                if (!names.MoveNext())
                    return null;
                return names.FindTag(names.Current, false, true);
            }
        }

        /// <summary>
        /// The dynamic vectors that stand in a document (not inside a structure), as they are in
        /// memory before the documents are written.
        /// </summary>
        public static IList<DynamicVector> RetrieveAllDynamicsTagsBeforeSerializing()
        {
            return RetrieveAllDynamicsTags().Where(v => !IsStructureMember(v)).ToList();
        }

        /// <summary>
        /// The dynamic vectors that are members of a structure instance (their full name,
        /// GetVectorFullName, tells them apart).
        /// </summary>
        public static IList<DynamicVector> RetrieveAllDynamicsMembersBeforeSerializing()
        {
            return RetrieveAllDynamicsTags().Where(IsStructureMember).ToList();
        }

        private static bool IsStructureMember(DynamicVector vector)
        {
            TagManager parent = vector.GetParent();
            return parent != null && parent.GetParent() != null;
        }
    }
}
