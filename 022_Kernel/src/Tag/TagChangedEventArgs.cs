using System;

namespace Kernel.Tag
{
    /// <summary>
    /// A change reported for a tag: which signal of it changed (Value: "Hi", "LoLo", "True"...)
    /// and the tag it belongs to.
    /// </summary>
    public class TagChangedEventArgs : EventArgs
    {
        public TagChangedEventArgs(string value, TagChangedValue tagValue)
        {
            Value = value;
            TagValue = tagValue;
        }

        public string Value { get; }

        public TagChangedValue TagValue { get; }
    }

    /// <summary>
    /// The tag a TagChangedEventArgs names, by its full name.
    /// </summary>
    public class TagChangedValue
    {
        public TagChangedValue(string tagFullName)
        {
            TagFullName = tagFullName;
        }

        public string TagFullName { get; }
    }
}
