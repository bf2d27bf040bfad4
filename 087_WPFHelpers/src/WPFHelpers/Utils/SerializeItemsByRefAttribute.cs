using System;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// This specifies that the items in the list or dictionary should by serialized by reference rather than by value.
    /// See: https://github.com/protobuf-net/protobuf-net/wiki/Reference-Tracking for more details
    /// Import this line: using ProtoBuf;
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class SerializeItemsByRefAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments because the attribute only marks a field; AttributeUsage allows one
        /// per field and subclasses do not inherit it.
        /// </summary>
        public SerializeItemsByRefAttribute()
        {
        }
    }
}
