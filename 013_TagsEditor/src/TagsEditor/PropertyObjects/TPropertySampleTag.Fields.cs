using System.Collections.Generic;
using System.ComponentModel;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag
    {
        /// <summary>
        /// The shared sub-property objects by property name: created with the sample, filled as the
        /// common properties are built (TPropertySampleTag.SubPropertyValues.cs), read when a shared value changes
        /// and released on dispose.
        /// </summary>
        private Dictionary<string, INotifyPropertyChanged> propertyNotifiers;
    }
}
