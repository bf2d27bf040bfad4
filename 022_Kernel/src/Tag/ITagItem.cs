/*
 * Describes one tag reference parsed from a text. It holds the reference's text and its position
 * in that text, the name and index parts split out, a nested Member item for the part after a dot,
 * and the resolved property. It also reports whether the item is valid, and gives an error code
 * and message when it is not.
 */
using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// One tag reference found in a text by TagEnumerator: "@Name[1].Member.Prop".
    /// </summary>
    public interface ITagItem
    {
        string Tag { get; }

        string TagName { get; }

        string TagFull { get; }

        int TagIndex { get; }

        int DictionaryVersion { get; }

        int Position { get; }

        string MainTag { get; }

        string[] Indexes { get; }

        ITagItem Member { get; }

        int PropIndex { get; }

        ITagProperty Prop { get; }

        bool IsValid { get; }

        KeyValuePair<EnumTagStringErrors, string> ErrorCode { get; }

        string Path { get; }

        string Parent { get; }
    }
}
