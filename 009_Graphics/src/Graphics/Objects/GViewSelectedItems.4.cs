/*
 * Builds the single value a property editor shows for one sub-property across a multi-selection,
 * and keeps per-key caches so later calls reuse it. GetSubPropertyValue walks each group in
 * descriptorCaches and uses the group's first item to find a sub-property holder whose type
 * matches the edited instance. On the first call for a key it takes the value from the edited
 * instance, hooks change and changing handlers, and asks ArePropertyValuesEqual whether all
 * selected items agree. It then stores the value, the instance and one PropertyInfo per item
 * holder in notifyTargets, instanceNotifiers and propertyInfoGroups, and later calls for that key
 * return the stored value. The equality helpers compare every entry with the first through
 * IComparable.
 */
using Editors;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Graphics.Objects
{ 
 
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        /// <summary>
        /// Returns the value of the given sub-property shared by the selected items and registers it for change and validation tracking.
        /// <param name="instance">The object that holds the edited sub-property.</param>
        /// <param name="oProperty">Descriptor of the edited sub-property.</param>
        /// </summary>
        public object GetSubPropertyValue(object instance, PropertyDescriptor oProperty)
        {
            // Stays null when descriptorCaches is empty or no group yields a holder of the
            // instance's type, and that null is returned; when several groups match, the value set
            // by the last one wins.
            object tmpProperty = null;

            try
            {
                // Cleared for the whole lookup and set to true in the finally block, so it ends
                // true even when a reflection call throws, whatever it held before.
                isBatchSuspended = false;

                if (descriptorCaches.Count > 0)
                {
                    foreach (KeyValuePair<string, Dictionary<object, PropertyDescriptor>> oClass in descriptorCaches)
                    {
                        // Only the first item of each group is read to decide whether the group
                        // applies; the other items are visited later, when their PropertyInfo
                        // entries are stored.
                        PropertyDescriptor PropertyDescriptor = oClass.Value.Values.ElementAt(0);
                        object instanceOfTheFirstSelectedObject = oClass.Value.Keys.ElementAt(0);
                        object propertyOfTheFirstSelectedObjects = PropertyDescriptor.GetValue(instanceOfTheFirstSelectedObject);

                        if (propertyOfTheFirstSelectedObjects == null)
                            continue;

                        // Skips groups whose holder has another runtime type than the edited
                        // instance, so a sub-property is only gathered from holders of the same
                        // class.
                        if (!instance.GetType().Equals(propertyOfTheFirstSelectedObjects.GetType()))
                            continue;

                        object subPropertyHolder = PropertyDescriptor.GetValue(instanceOfTheFirstSelectedObject);

                        // Key example: a descriptor named Width whose ComponentType is named Size
                        // gives "Size&Width", and with no ComponentType the key is just "Width";
                        // the same key indexes notifyTargets, instanceNotifiers,
                        // propertyInfoGroups and cachedEqualityFlags.
                        string sPropertyName = "";

                        if (oProperty.ComponentType != null)
                            sPropertyName = oProperty.ComponentType.Name + "&" + oProperty.Name;
                        else
                            sPropertyName = oProperty.Name;

                        // A key already in propertyInfoGroups means an earlier call stored its
                        // value, so the stored notify target is reused and no handlers are hooked
                        // again.
                        if (propertyInfoGroups.ContainsKey(sPropertyName))
                        {
                            tmpProperty = notifyTargets[sPropertyName];
                        }
                        else
                        {
                            object propertyValue = oProperty.GetValue(instance);

                            // For a GExpr value, PropertyName is copied from the GExpr read by
                            // reflection from the instance's property of the same name, and
                            // Container is set to commonObject when that is an IPropertyContainer,
                            // or to null otherwise.
                            if (propertyValue is GExpr)
                            {
                                ((GExpr)propertyValue).PropertyName = ((GExpr)instance.GetType().GetProperty(oProperty.Name).GetValue(instance, null)).PropertyName;
                                ((GExpr)propertyValue).Container = commonObject as IPropertyContainer;
                            }

                            INotifyPropertyChanged oINotifyPropertyChanged = propertyValue as INotifyPropertyChanged;

                            // Handlers are only hooked on values that also implement
                            // ICommonProperty; any other value is kept as it is.
                            if (oINotifyPropertyChanged != null && oINotifyPropertyChanged is ICommonProperty)
                            {
                                ((ICommonProperty)oINotifyPropertyChanged).RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnItemPropertyChanged));
                                tmpProperty = oINotifyPropertyChanged;
                            }
                            else
                                tmpProperty = propertyValue;

                            INotifyPropertyChanging oINotifyPropertyChanging = tmpProperty as INotifyPropertyChanging;

                            if (oINotifyPropertyChanging != null && oINotifyPropertyChanging is ICommonProperty)
                            {
                                ((ICommonProperty)oINotifyPropertyChanging).RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnCommonPropertyChanging));
                                tmpProperty = oINotifyPropertyChanging;
                            }

                            // Seeds a null flag so the check below computes equality the first
                            // time the key is seen.
                            if (!cachedEqualityFlags.ContainsKey(sPropertyName))
                                cachedEqualityFlags.Add(sPropertyName, null);

                            // A null flag means equality has not been worked out yet, so it is
                            // computed across every item's descriptor. A cached true is rechecked
                            // against only the first and last stored values, or recomputed when
                            // none are stored. A cached false is never recomputed here.
                            if (!cachedEqualityFlags[sPropertyName].HasValue)
                            {
                                cachedEqualityFlags[sPropertyName] = ArePropertyValuesEqual(oClass.Value, oProperty.Name);
                            }
                            else if (cachedEqualityFlags[sPropertyName].GetValueOrDefault() && !propertyInfoGroups.ContainsKey(sPropertyName))
                            {
                                cachedEqualityFlags[sPropertyName] = ArePropertyValuesEqual(oClass.Value, oProperty.Name);
                            }
                            else if (cachedEqualityFlags[sPropertyName].GetValueOrDefault())
                            {
                                var firstObject = propertyInfoGroups[sPropertyName].ElementAt(0);
                                var lastObject = propertyInfoGroups[sPropertyName].ElementAt(propertyInfoGroups[sPropertyName].Count - 1);

                                var result = firstObject.Value.GetValue(firstObject.Key, null) as IComparable;
                                var resultTmp = lastObject.Value.GetValue(lastObject.Key, null) as IComparable;

                                cachedEqualityFlags[sPropertyName] = result.CompareTo(resultTmp) == 0;
                            }

                            // A null value is not cached and also skips the validation copy below,
                            // so the next call for this key goes through this branch again.
                            if (tmpProperty == null)
                                continue;

                            ICommonProperty objCommonPropertyTmp = tmpProperty as ICommonProperty;

                            // Pushes the agreement result onto the value so the editor can show
                            // whether all selected items share it; a flag that is still null
                            // counts as false.
                            if (objCommonPropertyTmp != null)
                            {
                                if (cachedEqualityFlags[sPropertyName].GetValueOrDefault())
                                    objCommonPropertyTmp.IsCommonPropertyEqual = true;
                                else
                                    objCommonPropertyTmp.IsCommonPropertyEqual = false;
                            }

                            if (!notifyTargets.ContainsKey(sPropertyName))
                            {
                                // Stores null when the value is not an INotifyPropertyChanged, and
                                // later calls for this key then return that null.
                                notifyTargets.Add(sPropertyName, tmpProperty as INotifyPropertyChanged);

                                if (!instanceNotifiers.ContainsKey(sPropertyName))
                                    instanceNotifiers.Add(sPropertyName, instance as INotifyPropertyChanged);

                                if (!propertyInfoGroups.ContainsKey(sPropertyName))
                                    propertyInfoGroups.Add(sPropertyName, new Dictionary<object, PropertyInfo>());

                                if (!cachedEqualityFlags.ContainsKey(sPropertyName))
                                    cachedEqualityFlags.Add(sPropertyName, null);

                                // One entry per selected item: the key is that item's sub-property
                                // holder, and the PropertyInfo is looked up on the holder's own
                                // runtime type.
                                foreach (var ObjInstance in oClass.Value)
                                {
                                    PropertyInfo subProperty = ObjInstance.Value.GetValue(ObjInstance.Key).GetType().GetProperty(oProperty.Name);
                                    propertyInfoGroups[sPropertyName].Add(ObjInstance.Value.GetValue(ObjInstance.Key), subProperty);
                                }
                            }
                        }

                        // Runs for every matching group, cached or not, copying validation events
                        // from the first item's sub-property onto the returned value.
                        ICommonProperty holderProperty = subPropertyHolder.GetType().GetProperty(oProperty.Name).GetValue(subPropertyHolder, null) as ICommonProperty;
                        if (holderProperty != null)
                            holderProperty.CloneValidationEvents(tmpProperty);
                    }

                    // Keyed by the plain property name rather than the composite key, so only the
                    // first value stored under a name is kept.
                    if (!commonProperties.ContainsKey(oProperty.Name))
                        commonProperties.Add(oProperty.Name, tmpProperty as ICommonProperty);
                }
            }
            finally
            {
                isBatchSuspended = true;
            }

            return tmpProperty;
        }

        /// <summary>
        /// Returns true for zero or one entry; otherwise it reads each descriptor's value on its
        /// item and stops at the first one that CompareTo does not rate equal to the first value.
        /// Example: values 3, 3, 4 return false at the third entry.
        /// </summary>
        private bool AllDescriptorValuesEqual(Dictionary<object, PropertyDescriptor> properties)
        {
            if (properties.Count > 1)
            {
                var result = properties.ElementAt(0).Value.GetValue(properties.ElementAt(0).Key) as IComparable;

                for (int i = 1; i < properties.Count; i++)
                {
                    var resultTmp = properties.ElementAt(i).Value.GetValue(properties.ElementAt(i).Key) as IComparable;

                    if (result.CompareTo(resultTmp) != 0) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same walk as AllDescriptorValuesEqual, but values are read through PropertyInfo on the
        /// stored holders instead of through descriptors.
        /// </summary>
        private bool AllPropertyInfoValuesEqual(Dictionary<object, PropertyInfo> properties)
        {
            if (properties.Count > 1)
            {
                var result = properties.ElementAt(0).Value.GetValue(properties.ElementAt(0).Key, null) as IComparable;

                for (int i = 1; i < properties.Count; i++)
                {
                    var resultTmp = properties.ElementAt(i).Value.GetValue(properties.ElementAt(i).Key, null) as IComparable;

                    if (result.CompareTo(resultTmp) != 0) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads each item's holder through its descriptor, then the named sub-property from that
        /// holder by reflection, and compares it with the first item's value. Example: widths 5, 5,
        /// 7 return false at the third item.
        /// </summary>
        private bool ArePropertyValuesEqual(Dictionary<object, PropertyDescriptor> properties, string propertyName)
        {
            if (properties.Count > 1)
            {
                var tmpObject = properties.ElementAt(0).Value.GetValue(properties.ElementAt(0).Key);
                var result = tmpObject.GetType().GetProperty(propertyName).GetValue(tmpObject, null) as IComparable;

                for (int i = 1; i < properties.Count; i++)
                {
                    tmpObject = properties.ElementAt(i).Value.GetValue(properties.ElementAt(i).Key);
                    var resultTmp = tmpObject.GetType().GetProperty(propertyName).GetValue(tmpObject, null) as IComparable;

                    // When the first item's sub-property is null or not IComparable, result is
                    // null, no pair is ever rejected and the method returns true.
                    if (result != null && result.CompareTo(resultTmp) != 0) return false;
                }
            }
            return true;
        }
    }
}
