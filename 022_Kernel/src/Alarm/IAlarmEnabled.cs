using Kernel.Tag;

namespace Kernel.Alarm
{
    /// <summary>
    /// An alarm that can be switched on and off by its IsEnabled property.
    /// </summary>
    public interface IAlarmEnabled
    {
        ITagProperty IsEnabled { get; }
    }
}
