using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm that follows an alarm enumeration: each value of the tag maps to a state.
    /// </summary>
    public interface IEnumerationAlarm : ITagAlarm
    {
        ITagProperty Name { get; }

        string NameString { get; set; }

        string EnumerationType { get; }

        void UpdateEnumeration();
    }
}
