/*
 * Resolves a dotted tag path by looking up its upper-cased first segment in TagManager.TagsMap and
 * then walking each later segment as a child tag; any failed step yields null. ExtractBaseName
 * returns the part of a path before its first '.' or '['.
 */
using System;
using System.Linq;
using Kernel.Tag;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for DataExchangeBrokerDlg.xaml
    /// </summary>
    public partial class DataExchangeBrokerDlg
    {
        private static ITag ResolveTag(string pName)
        {
            // Empty segments are dropped and each is trimmed, so "A..B" gives two segments.
            string[] strings = pName?.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)?.Select(c => c.Trim())?.ToArray();

            if (strings == null)
                return null;

            // A lone name is rejected; the path must name at least one member.
            if (strings.Length < 2)
                return null;

            if (TagManager.TagsMap == null)
                return null;

            if (!TagManager.TagsMap.TryGetValue(strings[0].ToUpperInvariant(), out object defTag))
                return null;

            ITypeString tag = defTag as ITypeString;
            if (tag == null)
                return null;

            for (int i = 1; i < strings.Length; i++)
            {
                AbstractVector tagVector = tag as AbstractVector;
                // For a vector, its sample element is searched instead, so members are looked up
                // on the element type.
                if (tagVector != null)
                    tag = tagVector.getSample() as ITypeString;

                TagManager tgManager = tag as TagManager;
                if (tgManager != null && tgManager.CheckExists(strings[i]))
                    tag = tgManager.Get(strings[i]) as ITypeString;
                else
                    return null;

                if (tag == null)
                    return null;
            }

            // Null if the final node is not an ITag.
            return tag as ITag;
        }

        /// <summary>
        /// Fix arrays in tag path
        /// </summary>
        private static string ExtractBaseName(string pName)
        {
            string newName = pName?.Trim() ?? "";
            int idx2 = newName.IndexOf('.');

            // Cuts at whichever of '.' or '[' comes first, so "Arr[2].X" yields "Arr".
            int idx, idx0 = newName.IndexOf('[');
            if (idx0 < 0)
                idx = idx2;
            else
                idx = idx2 < 0 ? idx0 : Math.Min(idx2, idx0);
            if (idx >= 0)
            {
                return newName.Substring(0, idx);
            }

            return newName;
        }
    }
}
