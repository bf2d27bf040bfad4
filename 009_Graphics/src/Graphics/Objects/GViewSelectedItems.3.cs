using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
#if false // repeat of GViewSelectedItems.3.2.cs
        /// <summary>
        /// Folds the selected items into the set of properties they all share. Each item's own
        /// descriptor is cached per property name, so edits can reach every item.
        /// </summary>
        public PropertyDescriptorCollection GetSelectionCommonProperties()
        {
            List<PropertyDescriptor> CommonProperties = null;
            foreach (var Item in selectedItems)
            {
                CommonProperties = MergeCommonProperties(CommonProperties, Item);
            }

            // Iterates a copy because entries are removed inside the loop. A property cached for
            // fewer items than are selected is not shared by all of them, so its cache, notifier
            // and equality flag are dropped.
            foreach (var Entry in new Dictionary<string, Dictionary<object, PropertyDescriptor>>(descriptorCaches))
            {
                if (Entry.Value.Count != SelectedItems.Count)
                {
                    descriptorCaches.Remove(Entry.Key);
                    notifiersByName.Remove(Entry.Key);
                    equalityFlags.Remove(Entry.Key);
                }
            }

            return new PropertyDescriptorCollection(CommonProperties == null ? new PropertyDescriptor[0] : CommonProperties.ToArray());
        }
#endif

        private List<PropertyDescriptor> MergeCommonProperties(List<PropertyDescriptor> last, object item)
        {
            var newProperties = new List<PropertyDescriptor>();
            var final = new List<PropertyDescriptor>();
            if (last == null)
            {
                // The first item starts a new fold, so the per-item caches are reset. The equality
                // flags are kept.
                descriptorCaches.Clear();
                notifiersByName.Clear();
                foreach (PropertyDescriptor Property in TypeDescriptor.GetProperties(item.GetType(),
                             new Attribute[] { BrowsableAttribute.Yes }))
                {
                    // A size with a disabled width or height is never offered for shared editing.
                    if (Property.GetValue(item) != null && Property.GetValue(item) is GSize &&
                        (!((GSize)Property.GetValue(item)).Width.IsEnabled ||
                         !((GSize)Property.GetValue(item)).Height.IsEnabled)) continue;
                    if (Property.Name == null || Property.Name.Equals("Name") || Property.Name.Equals("ZIndex") ||
                        Property.Name.Equals("IsGrouped")) continue;

                    final.Add(Property);
                    descriptorCaches.Add(Property.Name, new Dictionary<object, PropertyDescriptor>());
                    descriptorCaches[Property.Name].Add(item, Property);

                    notifiersByName.Add(Property.Name, null);
                    if (!equalityFlags.ContainsKey(Property.Name))
                        equalityFlags.Add(Property.Name, null);
                    // A flag that is already false stays false. Once values differ, no later item
                    // can make them agree again.
                    if (equalityFlags[Property.Name] == null)
                        equalityFlags[Property.Name] = AllDescriptorValuesEqual(descriptorCaches[Property.Name]);
                    else if (equalityFlags[Property.Name] == true)
                    {
                        // With a single cached item, first and last are the same entry. The flag
                        // then stays true only if the value is IComparable and not null.
                        var value1 = descriptorCaches[Property.Name].ElementAt(0).Value
                                .GetValue(
                                    descriptorCaches[Property.Name].ElementAt(0)
                                        .Key) as
                            IComparable;
                        var value2 = descriptorCaches[Property.Name].ElementAt(descriptorCaches[Property.Name].Count - 1).Value
                                .GetValue(
                                    descriptorCaches[Property.Name].ElementAt(descriptorCaches[Property.Name].Count - 1)
                                        .Key) as
                            IComparable;
                        equalityFlags[Property.Name] = value1 != null && value2 != null &&
                                                               value1.CompareTo(value2) == 0;
                    }
                }
                return final;
            }

            foreach (PropertyDescriptor Property in TypeDescriptor.GetProperties(item.GetType(),
                         new Attribute[] { BrowsableAttribute.Yes }))
            {
                if (Property.GetValue(item) != null && Property.GetValue(item) is GSize &&
                    (!((GSize)Property.GetValue(item)).Width.IsEnabled ||
                     !((GSize)Property.GetValue(item)).Height.IsEnabled)) continue;
                if (Property.Name != null) newProperties.Add(Property);
            }

            // A property survives only if the result so far has one with the same name and the
            // same type.
            foreach (PropertyDescriptor Property in newProperties)
            foreach (PropertyDescriptor LastProperty in last)
            {
                if (LastProperty.Name == null || Property.PropertyType != LastProperty.PropertyType ||
                    Property.Name != LastProperty.Name) continue;
                if (!notifiersByName.ContainsKey(Property.Name))
                    notifiersByName.Add(Property.Name, null);
                if (!descriptorCaches.ContainsKey(Property.Name))
                {
                    descriptorCaches.Add(Property.Name, new Dictionary<object, PropertyDescriptor>());
                    if (!equalityFlags.ContainsKey(Property.Name))
                        equalityFlags.Add(Property.Name, AllDescriptorValuesEqual(descriptorCaches[Property.Name]));
                }

                if (!descriptorCaches[Property.Name].ContainsKey(item))
                {
                    descriptorCaches[Property.Name].Add(item, Property);
                    if (!equalityFlags.ContainsKey(Property.Name))
                        equalityFlags.Add(Property.Name, null);
                    if (equalityFlags[Property.Name] == null)
                        equalityFlags[Property.Name] = AllDescriptorValuesEqual(descriptorCaches[Property.Name]);
                    else if (equalityFlags[Property.Name] == true)
                    {
                        // Comparing the first cached value with the newest one, item by item,
                        // checks every value against the first. For example, with values 5, 5 and
                        // 7, the third item turns the flag false.
                        var value1 = descriptorCaches[Property.Name].ElementAt(0).Value
                                .GetValue(
                                    descriptorCaches[Property.Name].ElementAt(0)
                                        .Key) as
                            IComparable;
                        if (value1 != null)
                        {
                            var value2 = descriptorCaches[Property.Name].ElementAt(descriptorCaches[Property.Name].Count - 1)
                                    .Value
                                    .GetValue(
                                        descriptorCaches[Property.Name].ElementAt(descriptorCaches[Property.Name].Count - 1)
                                            .Key) as
                                IComparable;
                            equalityFlags[Property.Name] = value1.CompareTo(value2) == 0;
                            // Chart settings that cannot be combined are removed entirely. The
                            // break skips adding it to the result.
                            if (value1 is GPropChartConfig && value2 is GPropChartConfig &&
                                !((GPropChartConfig)value1).IsCompatible(value2))
                            {
                                notifiersByName.Remove(Property.Name);
                                descriptorCaches.Remove(Property.Name);
                                commonProperties.Remove(Property.Name);
                                equalityFlags.Remove(Property.Name);
                                extraValuesByName.Remove(Property.Name);
                                break;
                            }
                        }
                    }
                }

                // The result keeps the first item's descriptor, while the caches hold each item's
                // own.
                final.Add(LastProperty);
                break;
            }

            return final;
        }
    }
}
