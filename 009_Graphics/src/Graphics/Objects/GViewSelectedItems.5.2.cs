/*
 * Builds and caches one shared property value for a multi-object selection, so a property editor
 * can show and edit a property that all selected objects have. GetSubPropertyValue looks for the
 * selection group whose objects match the edited instance's type. On first use it reads the value,
 * hooks change and changing handlers, and records whether all selected objects hold equal values.
 * It also stores per-object PropertyInfo entries so later calls return the cached container. The
 * three private helpers test value equality across a group by comparing each entry's value with
 * the first one through IComparable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Editors;
using Kernel.Helpers;

namespace Graphics.Objects {
    /// <summary>
    /// GView element that holds multiple selected objects.
    /// </summary>
    public partial class GViewSelectedItems :
        IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject {
        #region Methods
        /// <summary>
        /// Returns null when objectPropertyDescriptors is empty or no group matches the instance
        /// type; otherwise returns the value from the last matching group.
        /// </summary>
        public object GetSubPropertyValue(object instance, System.ComponentModel.PropertyDescriptor oProperty) {
            object property = null;

            try {
                // isIdle stays false for the whole lookup and is reset in the finally block, even
                // if reflection or a getter throws.
                isIdle = false;

                if (objectPropertyDescriptors.Count > 0) {
                    foreach (var item in objectPropertyDescriptors) {
                        // Only the first entry of each group is used to decide whether the group
                        // matches the instance's runtime type.
                        object firstKey = item.Value.Keys.ElementAt(0);
                        System.ComponentModel.PropertyDescriptor firstDescriptor = item.Value.Values.ElementAt(0);
                        object part = firstDescriptor.GetValue(firstKey);
                        if (part == null || !part.GetType().Equals(instance.GetType()))
                            continue;

                        object source = firstDescriptor.GetValue(firstKey);
                        // The key combines the component type name and the property name, so
                        // same-named properties on different component types get separate cache
                        // entries.
                        string identifier = oProperty.ComponentType != null
                            ? string.Concat(oProperty.ComponentType.Name, "&", oProperty.Name)
                            : oProperty.Name;

                        // A key in propertyInfos means the container was built and its handlers
                        // registered on an earlier call, so the cached object is reused rather
                        // than subscribing again.
                        if (propertyInfos.ContainsKey(identifier)) {
                            property = ChangedContainers[identifier];
                        } else {
                            object propertyValue = oProperty.GetValue(instance);
                            // A GExpr value takes its PropertyName from the instance's same-named
                            // property and gets CurrentItem as its container.
                            if (propertyValue is GExpr) {
                                ((GExpr)propertyValue).PropertyName = ((GExpr)instance.GetType().GetProperty(oProperty.Name).GetValue(instance, null)).PropertyName;
                                ((GExpr)propertyValue).Container = CurrentItem as IPropertyContainer;
                            }

                            System.ComponentModel.INotifyPropertyChanged new_property = propertyValue as System.ComponentModel.INotifyPropertyChanged;
                            if (new_property is ICommonProperty) {
                                ((ICommonProperty)new_property).RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnItemPropertyChanged));
                                property = new_property;
                            } else {
                                property = propertyValue;
                            }

                            System.ComponentModel.INotifyPropertyChanging changing_property = property as System.ComponentModel.INotifyPropertyChanging;
                            if (changing_property is ICommonProperty) {
                                ((ICommonProperty)changing_property).RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnCommonPropertyChanging));
                                property = changing_property;
                            }

                            // A null flag means equality has not been computed yet for this key;
                            // the next step fills it lazily.
                            if (!ChangeFlags.ContainsKey(identifier))
                                ChangeFlags.Add(identifier, null);

                            bool? equal = ChangeFlags[identifier];
                            if (!equal.HasValue) {
                                ChangeFlags[identifier] = new bool?(AreAllNamedPropertyValuesEqual(item.Value, oProperty.Name));
                            } else if (equal.GetValueOrDefault() && propertyInfos.ContainsKey(identifier)) {
                                KeyValuePair<object, PropertyInfo> first = propertyInfos[identifier].ElementAt(0);
                                IComparable firstValue = first.Value.GetValue(first.Key, null) as IComparable;
                                KeyValuePair<object, PropertyInfo> last = propertyInfos[identifier].ElementAt(propertyInfos[identifier].Count - 1);
                                IComparable lastValue = last.Value.GetValue(last.Key, null) as IComparable;
                                ChangeFlags[identifier] = new bool?(firstValue.CompareTo((object)lastValue) == 0);
                            }

                            // A null value is not cached and gets no validation events, so the
                            // next call for this key repeats the whole lookup.
                            if (property == null)
                                continue;

                            ICommonProperty commonProperty = property as ICommonProperty;
                            // This tells the property object whether every selected object holds
                            // the same value; an unset flag counts as false.
                            if (commonProperty != null)
                                commonProperty.IsCommonPropertyEqual = ChangeFlags[identifier].GetValueOrDefault();

                            if (!ChangedContainers.ContainsKey(identifier)) {
                                ChangedContainers.Add(identifier, property as System.ComponentModel.INotifyPropertyChanged);

                                if (!Subscriptions.ContainsKey(identifier))
                                    Subscriptions.Add(identifier, instance as System.ComponentModel.INotifyPropertyChanged);

                                if (!propertyInfos.ContainsKey(identifier))
                                    propertyInfos.Add(identifier, new Dictionary<object, PropertyInfo>());

                                if (!ChangeFlags.ContainsKey(identifier))
                                    ChangeFlags.Add(identifier, null);

                                // Each selected object is a key here, so Dictionary.Add throws if
                                // two entries resolve to the same object.
                                foreach (var subItem in item.Value) {
                                    PropertyInfo info = subItem.Value.GetValue(subItem.Key).GetType().GetProperty(oProperty.Name);
                                    propertyInfos[identifier].Add(subItem.Value.GetValue(subItem.Key), info);
                                }
                            }
                        }

                        // Validation events are copied from the first object's own property object
                        // onto the shared container.
                        ICommonProperty sourceProperty = source.GetType().GetProperty(oProperty.Name).GetValue(source, null) as ICommonProperty;
                        if (sourceProperty != null)
                            sourceProperty.CloneValidationEvents(property);
                    }

                    // The entry is added only the first time a name is seen; later calls keep the
                    // first value, which may be null.
                    if (!commonProperties.ContainsKey(oProperty.Name))
                        commonProperties.Add(oProperty.Name, property as ICommonProperty);
                }
            } finally {
                isIdle = true;
            }

            return property;
        }

        /// <summary>
        /// Compares each descriptor value with the first one through IComparable; zero or one entry
        /// returns true. For example, 3, 3, 4 stops at the third value and returns false.
        /// </summary>
        private bool AreAllPropertyDescriptorValuesEqual(Dictionary<object, PropertyDescriptor> a) {
            if (a.Count > 1) {
                IComparable item1 = a.ElementAt(0).Value.GetValue(a.ElementAt(0).Key) as IComparable;
                for (int i = 1; i < a.Count; i++) {
                    IComparable itemAt2 = a.ElementAt(i).Value.GetValue(a.ElementAt(i).Key) as IComparable;
                    if (item1.CompareTo((object)itemAt2) != 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same check as the descriptor version, but reads values through PropertyInfo with no
        /// index arguments.
        /// </summary>
        private bool AreAllPropertyInfoValuesEqual(Dictionary<object, System.Reflection.PropertyInfo> a) {
            if (a.Count > 1) {
                IComparable item1 = a.ElementAt(0).Value.GetValue(a.ElementAt(0).Key, null) as IComparable;
                for (int i = 1; i < a.Count; i++) {
                    IComparable itemAt2 = a.ElementAt(i).Value.GetValue(a.ElementAt(i).Key, null) as IComparable;
                    if (item1.CompareTo((object)itemAt2) != 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads property b on each object taken from the group's descriptors and compares it with
        /// the first object's value.
        /// </summary>
        private bool AreAllNamedPropertyValuesEqual(Dictionary<object, PropertyDescriptor> a, string b) {
            if (a.Count > 1) {
                var part = a.ElementAt(0).Value.GetValue(a.ElementAt(0).Key);
                IComparable oSelectedItemProperty = part.GetType().GetProperty(b).GetValue(part, null) as IComparable;
                for (int i = 1; i < a.Count; i++) {
                    part = a.ElementAt(i).Value.GetValue(a.ElementAt(i).Key);
                    IComparable newItemPropertyValue = part.GetType().GetProperty(b).GetValue(part, null) as IComparable;
                    // If the first value is null or not IComparable, no comparison runs and the
                    // method returns true.
                    if (oSelectedItemProperty != null && oSelectedItemProperty.CompareTo(newItemPropertyValue) != 0)
                        return false;
                }
            }
            return true;
        }
        #endregion Methods
    }
}
