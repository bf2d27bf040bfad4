using System.Collections.Generic;
using System.ComponentModel;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// The members the tags editor's property pages call (013: the alarm properties switch their
    /// fields on and off, the sample tag shares a property between the selected tags).
    /// </summary>
    public partial interface IPropertyEnabled
    {
        bool IsEnabled { get; set; }
    }

    public partial interface IEnabledProperties
    {
        /// <summary>
        /// The names of the properties that the enabling property switches on and off.
        /// </summary>
        List<string> GetPropertiesNamesToEnabled();
    }

    public partial interface ICommonTagProperty
    {
        /// <summary>
        /// False while the selected tags hold different values of the property.
        /// </summary>
        bool IsCommonPropertyEqual { get; set; }

        bool IsSampleProperty { get; set; }

        /// <summary>
        /// Takes the value of the property named propertyName from the other property object.
        /// </summary>
        void SetValue(object sender, string propertyName);

        void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void RegisterOnPropertyChanging(PropertyChangingEventHandler handler);

        void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler);
    }
}
