using System;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// Marks a field that ObjectProducer does not clone: the clone refers to the same object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CloneByReferenceAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a field that ObjectProducer copies shallowly (the value itself, not a deep copy).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CloneShallowAttribute : Attribute
    {
    }
}
