using ConfigSuite.Internationalization;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {

        private KeyValuePair<string, INotifyPropertyChanged> FindEntryByValue(object a)
        {
            // Looks first in notifiers and then in changeNotifiers. A default entry with a null
            // Key means neither dictionary holds the object.
            var key = notifiers.FirstOrDefault(it => it.Value == a);
            if (key.Key == null)
            {
                key = changeNotifiers.FirstOrDefault(it => it.Value == a);
            }

            return key;
        }

        /// <summary>
        /// When the name is in neither dictionary, the indexer on changeNotifiers throws
        /// KeyNotFoundException.
        /// </summary>
        private INotifyPropertyChanged GetPropertyByName(string a)
        {
            if (notifiers.ContainsKey(a))
                return notifiers[a];

            return changeNotifiers[a];
        }

        /// <summary>
        /// Same check as AllDescriptorValuesEqual, but it reads plain reflected properties instead
        /// of descriptors.
        /// </summary>
        private bool AllPropertyValuesEqual(Dictionary<object, PropertyInfo> a)
        {
            if (a.Count > 1)
            {
                var it = a.ElementAt(0).Value.GetValue(a.ElementAt(0).Key, null) as IComparable;

                for (var i = 1; i < a.Count; i++)
                {
                    var sampleTagtIt = a.ElementAt(i).Value.GetValue(a.ElementAt(i).Key, null) as IComparable;
                    if (it.CompareTo(sampleTagtIt) != 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Combines the equality flags of the browsable ICommonTagProperty children of
        /// commonProperties[a] into the parent's IsCommonPropertyEqual flag. The parent is equal
        /// only if every child is.
        /// </summary>
        private void ApplyCommonEquality(string a)
        {
            var commonPropertyDescriptors = commonProperties[a] as ICommonTagProperty;
            var isCommonPropertyEqual = true;

            if (commonPropertyDescriptors != null)
            {
                var propDescCollection = TypeDescriptor.GetProperties(
                    commonPropertyDescriptors.GetType(),
                    new Attribute[] { BrowsableAttribute.Yes });

                foreach (PropertyDescriptor prop in propDescCollection)
                {
                    var cpd = prop.GetValue(commonPropertyDescriptors) as ICommonTagProperty;
                    if (cpd != null)
                    {
                        isCommonPropertyEqual &= cpd.IsCommonPropertyEqual;

                        // Once any child differs, the result is false for good, so checking the
                        // remaining children is skipped.
                        if (!isCommonPropertyEqual)
                            break;
                    }
                }

                commonPropertyDescriptors.IsCommonPropertyEqual = isCommonPropertyEqual;
            }
        }
    }
}
