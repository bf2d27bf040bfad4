using System;

namespace Suite.Controls
{
    /// <summary>
    /// The document name a rename compares against the editor's other documents (StudioTreeNode.7 rename check):
    /// IsDifferentName leaves the document being renamed (TargetName, relative to the editor folder) out of the list.
    /// </summary>
    internal class NameMismatchFilter
    {
        public string TargetName { get; set; }

        public bool IsDifferentName(string name)
        {
            return !string.Equals(name, TargetName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The upper-cased form of a document name under which the rename check compares names (StudioTreeNode.7).
    /// </summary>
    internal class NameTransformCache
    {
        public static readonly NameTransformCache Instance = new NameTransformCache();

        public string ToUpperName(string name)
        {
            return name.ToUpper();
        }
    }
}
