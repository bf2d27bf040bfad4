/*
 * Supplies sub-property values for a sample tag and keeps the integer and double range editors'
 * colours in step with their values. GetSubPropertyValue walks the descriptor groups in
 * subPropertyDescriptors and registers change handlers on the matching value. It decides whether
 * all tags share that value and caches the outcome in PropertyNotifiers, propertyNotifiers,
 * propertyInfosByName, ExtraFlagStates and commonTagProperties, so later calls for the same name
 * reuse it. The two change handlers fetch the MinValue and MaxValue editors and grey out the
 * sender when it sits at its type's limit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.ComponentModel;
using System.Reflection;
using System;
using Kernel.Helpers;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Represents a unique property object which holds sample tag properties 
    /// </summary>
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        /// <summary>
        /// Gets the sample property value
        /// </summary>
        /// <param name="instance">The instance object</param>
        /// <param name="oProperty">The value PropertyDescriptor</param>
        /// <returns>Returns the sample property value</returns>
        public object GetSubPropertyValue(object instance, PropertyDescriptor oProperty)
        {
            // Stays null when subPropertyDescriptors is empty or no group's first value has the
            // instance's runtime type, and null is then returned.
            object result = null;
            try
            {
                // isUpdating is false for the whole lookup and is set back to true in the finally
                // block, even when an exception escapes.
                isUpdating = false;
                if (subPropertyDescriptors.Count > 0)
                {
                    foreach (KeyValuePair<string, Dictionary<object, PropertyDescriptor>> item in subPropertyDescriptors)
                    {
                        // Only the first entry of each group is used for the type test, and
                        // dictionary enumeration order decides which entry that is.
                        object oKey = item.Value.Keys.ElementAt<object>(0);
                        PropertyDescriptor oPr = item.Value.Values.ElementAt<PropertyDescriptor>(0);

                        // Groups whose first value has a different runtime type than instance are
                        // skipped.
                        if (!oPr.GetValue(oKey).GetType().Equals(instance.GetType()))
                            continue;
                        oPr.GetValue(oKey);

                        // A name already recorded was handled on an earlier call, so the stored
                        // notifier, or the current value when none was stored, is returned and no
                        // handlers are registered again. Both dictionaries receive the name in the
                        // same pass.
                        if (propertyInfosByName.ContainsKey(oProperty.Name))
                        {
                            result = PropertyNotifiers[oProperty.Name] ?? oProperty.GetValue(instance);
                            continue;
                        }

                        object oProp = oProperty.GetValue(instance);
                        INotifyPropertyChanged oProp2 = oProp as INotifyPropertyChanged;
                        // Handlers are attached only to values implementing both the notification
                        // interface and ICommonTagProperty, and other values are returned without
                        // subscriptions.
                        if (oProp2 != null && oProp2 is ICommonTagProperty)
                        {
                            ((ICommonTagProperty)oProp2).RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnItemPropertyChanged));
                            result = oProp2;
                        }
                        else
                            result = oProp;

                        INotifyPropertyChanging oPropINC = result as INotifyPropertyChanging;
                        if (oPropINC != null && oPropINC is ICommonTagProperty)
                        {
                            ((ICommonTagProperty)oPropINC).RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnItemPropertyChanging));
                            result = oPropINC;
                        }

                        // ExtraFlagStates holds a three-state flag per name: null means equality
                        // is not yet computed, and true or false is the cached outcome.
                        if (!ExtraFlagStates.ContainsKey(oProperty.Name))
                            ExtraFlagStates.Add(oProperty.Name, null);

                        if (!ExtraFlagStates[oProperty.Name].HasValue)
                        {
                            ExtraFlagStates[oProperty.Name] = AllNamedValuesEqual(item.Value, oProperty.Name);
                        }
                        else if (ExtraFlagStates[oProperty.Name].GetValueOrDefault())
                        {
                            // When the cached flag is true, it is rechecked by comparing only the
                            // first and last recorded values. For example, recorded values 5, 7, 5
                            // compare equal, so the flag stays true.
                            KeyValuePair<object, PropertyInfo> firstPair = propertyInfosByName[oProperty.Name].ElementAt<KeyValuePair<object, PropertyInfo>>(0);
                            IComparable comp = firstPair.Value.GetValue(firstPair.Key, null) as IComparable;
                            KeyValuePair<object, PropertyInfo> lastPair = propertyInfosByName[oProperty.Name].ElementAt<KeyValuePair<object, PropertyInfo>>(propertyInfosByName[oProperty.Name].Count - 1);
                            IComparable comp1 = lastPair.Value.GetValue(lastPair.Key, null) as IComparable;
                            ExtraFlagStates[oProperty.Name] = comp.CompareTo(comp1) == 0;
                        }

                        // A null flag counts as false, so the property is then marked as not equal
                        // across tags.
                        bool? isEqual = ExtraFlagStates[oProperty.Name];
                        if (isEqual.GetValueOrDefault())
                        {
                            if (result is ICommonTagProperty)
                            {
                                ICommonTagProperty oProp1 = result as ICommonTagProperty;
                                oProp1.IsCommonPropertyEqual = true;
                            }
                        }
                        else
                        {
                            if (result is ICommonTagProperty)
                            {
                                ICommonTagProperty oProp1 = result as ICommonTagProperty;
                                oProp1.IsCommonPropertyEqual = false;
                            }
                        }

                        if (result is ICommonTagProperty)
                        {
                            ICommonTagProperty oProp1 = result as ICommonTagProperty;
                            oProp1.IsSampleProperty = true;
                        }

                        // Once a notifier is recorded for the name, the bookkeeping below is
                        // skipped for any further groups.
                        if (PropertyNotifiers.ContainsKey(oProperty.Name))
                            continue;
                        // PropertyNotifiers keeps the value object and propertyNotifiers keeps the
                        // owning instance, both keyed by property name.
                        PropertyNotifiers.Add(oProperty.Name, result as INotifyPropertyChanged);

                        if (!propertyNotifiers.ContainsKey(oProperty.Name))
                            propertyNotifiers.Add(oProperty.Name, instance as INotifyPropertyChanged);

                        if (!propertyInfosByName.ContainsKey(oProperty.Name))
                            propertyInfosByName.Add(oProperty.Name, new Dictionary<object, PropertyInfo>());

                        if (!ExtraFlagStates.ContainsKey(oProperty.Name))
                            ExtraFlagStates.Add(oProperty.Name, null);

                        // Each value in the group is mapped to the same-named PropertyInfo on its
                        // own runtime type. Add throws if two descriptors yield the same value
                        // object.
                        foreach (KeyValuePair<object, PropertyDescriptor> oPropList in item.Value)
                        {
                            PropertyInfo currPinfo = oPropList.Value.GetValue(oPropList.Key).GetType().GetProperty(oProperty.Name);
                            propertyInfosByName[oProperty.Name].Add(oPropList.Value.GetValue(oPropList.Key), currPinfo);
                        }
                    }

                    // Runs after the loop, so it stores the result of the last group processed,
                    // which may be null, and only the first time the name is seen.
                    if (!commonTagProperties.ContainsKey(oProperty.Name))
                        commonTagProperties.Add(oProperty.Name, result as ICommonTagProperty);
                }
            }
            finally
            {
                isUpdating = true;
            }
            return result;
        }

        /// <summary>
        /// Handles the EditInt property changed event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Contains event data for EditInt.</param>
        public void EditInt_ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The InitialValue lookup's result is discarded. The MinValue and MaxValue editors are
            // cast to the integer editor type and are null if the fetched object is another type.
            fetchPropEditInt("InitialValue");
            ValidatedPropEditInt otherProp = fetchPropEditInt("MaxValue") as ValidatedPropEditInt;
            ValidatedPropEditInt propEdit = fetchPropEditInt("MinValue") as ValidatedPropEditInt;

            // Reference comparison identifies which editor raised the event, and events from any
            // other sender leave both colours unchanged.
            if (Object.ReferenceEquals(sender, propEdit))
            {
                // A MinValue equal to Int32.MinValue is shown in gray and any other value in
                // black. MaxValue is treated the same way against Int32.MaxValue.
                if (propEdit.Value == Int32.MinValue)
                {
                    propEdit.Foreground = Brushes.Gray;
                    return;
                }
                propEdit.Foreground = Brushes.Black;
            }
            else
            {
                if (Object.ReferenceEquals(sender, otherProp))
                {
                    if (otherProp.Value == Int32.MaxValue)
                    {
                        otherProp.Foreground = Brushes.Gray;
                        return;
                    }
                    otherProp.Foreground = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Handles the EditDouble property changed event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Contains event data for EditDouble.</param>
        public void EditDouble_ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            fetchPropEditInt("InitialValue");
            // Here propEdit holds the MaxValue editor and otherProp the MinValue editor, the
            // reverse of the integer handler.
            ValidatedPropEditDouble propEdit = fetchPropEditInt("MaxValue") as ValidatedPropEditDouble;
            ValidatedPropEditDouble otherProp = fetchPropEditInt("MinValue") as ValidatedPropEditDouble;

            if (Object.ReferenceEquals(sender, otherProp))
            {
                double? minVal = otherProp.Value;
                // float.MinValue widens exactly to double, so a value stored at that float limit
                // matches. If Value is null, the lifted comparison is false and the editor turns
                // black.
                double noValue = float.MinValue;
                if (minVal == noValue)
                    otherProp.Foreground = Brushes.Gray;
                else
                    otherProp.Foreground = Brushes.Black;
                return;
            }
            else
            {
                if (Object.ReferenceEquals(sender, propEdit))
                {
                    double? maxVal = propEdit.Value;
                    // The MaxValue editor gets the same test against float.MaxValue, with a null
                    // Value again giving black.
                    double noValue = float.MaxValue;
                    if (maxVal == noValue)
                        propEdit.Foreground = Brushes.Gray;
                    else
                        propEdit.Foreground = Brushes.Black;
                }
            }
        }
    }
}
