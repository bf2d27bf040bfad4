using System;

namespace WPFHelpers.CustomEventArgs
{
    /// <summary>
    /// A value that changed: the one it had and the one it has now (JsonPropertyMonitor raises it).
    /// </summary>
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
