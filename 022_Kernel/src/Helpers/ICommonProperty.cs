using System.ComponentModel;

namespace Kernel.Helpers
{
    /// <summary>
    /// A property shown for several selected objects at once: it tells whether all of them hold
    /// the same value and takes a value from another object's copy of the property.
    /// </summary>
    public interface ICommonProperty
    {
        bool IsCommonPropertyEqual { get; set; }

        void SetValue(object newValue, string propertyName);

        void CloneValidationEvents(object oTargetObject);

        void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void RegisterOnPropertyChanging(PropertyChangingEventHandler handler);

        void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler);
    }
}
