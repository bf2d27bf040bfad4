/*
 * Brings a multi-selection edit object in line with per-property equality flags. First each
 * top-level entry in EqualsProp is handled, and then each nested entry in EqualsSubProp. A
 * property whose values agree gets the shared value copied in and is marked equal. One that
 * differs, or whose flag is null, is reset to a fresh default instance and marked not equal.
 * Between the two passes, secondaryProperties is rebuilt from the browsable members of lastValue's
 * expandable properties, so the nested pass looks up entries that match the current object.
 */
#pragma warning disable CS8600, CS8601, CS8602, CS8603, CS8604, CS8605, CS8607, CS8618, CS8619, CS8625
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Editors;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Microsoft.Windows.Controls.PropertyGrid;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using ConfigSuite.AttributeHelper;
using System.Reflection;
using Kernel;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        /// <summary>
        /// Exposes lastValue, the object whose top-level properties UpdateCommomObject overwrites
        /// with agreed values.
        /// </summary>
        public object CommonObject => lastValue;

        /// <summary>
        /// Runs two passes over the flag maps with a rebuild of secondaryProperties between them;
        /// the rebuild must come first because the nested pass only touches keys found in it.
        /// </summary>
        public void UpdateCommomObject()
        {
            // Raised for the whole update and lowered again as the last step.
            this.isApplyingValue = true;
            foreach (KeyValuePair<string, bool?> equalsProp in this.EqualsProp)
            {
                bool? isEqual = equalsProp.Value;
                // Only an explicit true takes this branch; false and null both reset the property,
                // so {"Alarm": true, "Unit": null} copies Alarm and resets Unit.
                if (isEqual.HasValue && isEqual.Value)
                {
                    if (!this.primaryProperties.ContainsKey(equalsProp.Key))
                    {
                        continue;
                    }
                    // Only the first descriptor entry for this key is read and its current value
                    // is treated as the shared value; ElementAt(0) throws if that sequence is
                    // empty.
                    KeyValuePair<object, PropertyDescriptor> keyValuePair = this.subPropertyDescriptors[equalsProp.Key].ElementAt<KeyValuePair<object, PropertyDescriptor>>(0);
                    ICommonTagProperty commonProperty = keyValuePair.Value.GetValue(keyValuePair.Key) as ICommonTagProperty;
                    if (commonProperty == null)
                    {
                        continue;
                    }
                    // The flag is set before the reflection and expandable checks, so a property
                    // skipped below is still marked equal.
                    commonProperty.IsCommonPropertyEqual = true;
                    PropertyInfo property = this.lastValue.GetType().GetProperty(equalsProp.Key);
                    if (property == null)
                    {
                        continue;
                    }
                    // Expandable properties are not copied as a whole here; their members are
                    // handled in the nested pass.
                    object[] customAttributes = Attribute.GetCustomAttributes(property, typeof(ExpandableObjectAttribute), true);
                    // Past this check the shared value is written into lastValue's property and
                    // then into the primary entry, with that entry's changing and changed handlers
                    // detached during the write and re-attached afterwards, so the copy does not
                    // call OnItemPropertyChanging or OnItemPropertyChanged.
                    if (customAttributes.Length != 0)
                    {
                        continue;
                    }
                    ((ICommonTagProperty)property.GetValue(this.lastValue, (object[])null)).SetValue(commonProperty, null);
                    ((ICommonTagProperty)this.primaryProperties[equalsProp.Key]).UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                    ((ICommonTagProperty)this.primaryProperties[equalsProp.Key]).UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    ((ICommonTagProperty)this.primaryProperties[equalsProp.Key]).SetValue(commonProperty, "");
                    ((ICommonTagProperty)this.primaryProperties[equalsProp.Key]).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    ((ICommonTagProperty)this.primaryProperties[equalsProp.Key]).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                }
                else
                {
                    // Not-equal branch: entries missing from primaryProperties are skipped, as are
                    // names that lastValue's type does not declare.
                    if (!this.primaryProperties.ContainsKey(equalsProp.Key))
                    {
                        continue;
                    }
                    PropertyInfo property = this.lastValue.GetType().GetProperty(equalsProp.Key);
                    if (property == null)
                    {
                        continue;
                    }
                    // A primary entry that does not implement ICommonTagProperty cannot be flagged
                    // or reset, so it is skipped.
                    ICommonTagProperty primaryProperty = this.primaryProperties[equalsProp.Key] as ICommonTagProperty;
                    if (primaryProperty == null)
                    {
                        continue;
                    }
                    // Marked not equal before the expandable check, so expandable properties are
                    // flagged here without being reset.
                    primaryProperty.IsCommonPropertyEqual = false;
                    object[] customAttributes = Attribute.GetCustomAttributes(property, typeof(ExpandableObjectAttribute), true);
                    if (customAttributes.Length != 0)
                    {
                        continue;
                    }
                    // Handlers are detached so the reset below does not reach
                    // OnItemPropertyChanged or OnItemPropertyChanging.
                    primaryProperty.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                    primaryProperty.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    // The entry receives a new instance of its own runtime type;
                    // Activator.CreateInstance throws if that type has no public parameterless
                    // constructor. lastValue itself is not written in this branch.
                    primaryProperty.SetValue(Activator.CreateInstance(primaryProperty.GetType()), "");
                    primaryProperty.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    primaryProperty.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                }
            }
            // Cleared on every call so names from a previous lastValue do not linger.
            this.secondaryProperties.Clear();
            // When lastValue is null the map stays empty and every entry of the nested pass is
            // skipped by its ContainsKey check.
            if (this.lastValue != null)
            {
                // Only properties marked Browsable(true) are enumerated, at both levels.
                IEnumerator propertyEnumerator = TypeDescriptor.GetProperties(this.lastValue.GetType(), new Attribute[1]
                {
          BrowsableAttribute.Yes
                }).GetEnumerator();
                try
                {
                    while (propertyEnumerator.MoveNext())
                    {
                        PropertyDescriptor current = (PropertyDescriptor)propertyEnumerator.Current;
                        // Only properties carrying ExpandableObjectAttribute contribute their
                        // members to secondaryProperties.
                        if (current.Attributes.OfType<ExpandableObjectAttribute>().ToList<ExpandableObjectAttribute>().Count > 0)
                        {
                            object expandableValue = current.GetValue(this.lastValue);
                            IEnumerator subPropertyEnumerator = TypeDescriptor.GetProperties(expandableValue.GetType(), new Attribute[1]
                            {
                BrowsableAttribute.Yes
                            }).GetEnumerator();
                            try
                            {
                                while (subPropertyEnumerator.MoveNext())
                                {
                                    PropertyDescriptor subProperty = (PropertyDescriptor)subPropertyEnumerator.Current;
                                    // A member value that does not implement
                                    // INotifyPropertyChanged is stored as null under its name.
                                    INotifyPropertyChanged subNotifier = GetSubPropertyValue(expandableValue, subProperty) as INotifyPropertyChanged;
                                    // Members are keyed by name alone, so if two expandable groups
                                    // both have a member called Name, the later group's value
                                    // replaces the earlier one.
                                    if (this.secondaryProperties.ContainsKey(subProperty.Name))
                                    {
                                        this.secondaryProperties[subProperty.Name] = subNotifier;
                                        continue;
                                    }
                                    this.secondaryProperties.Add(subProperty.Name, subNotifier);
                                }
                            }
                            finally
                            {
                                // The enumerator is disposed by hand when it supports IDisposable,
                                // matching what foreach would do.
                                if (subPropertyEnumerator is IDisposable disposable)
                                    disposable.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if (propertyEnumerator is IDisposable disposable)
                        disposable.Dispose();
                }
            }
            // Nested pass: the same equal or reset logic applied to members of expandable
            // properties.
            foreach (KeyValuePair<string, bool?> equalsSubProp in this.EqualsSubProp)
            {
                bool? isEqual = equalsSubProp.Value;
                if (isEqual.HasValue && isEqual.Value)
                {
                    if (!this.secondaryProperties.ContainsKey(equalsSubProp.Key))
                    {
                        continue;
                    }
                    // propertyNotifiers maps the member name to its owning object, and the current
                    // value is then read from that owner by reflection using the same name.
                    INotifyPropertyChanged notifyPropertyChanged = this.propertyNotifiers[equalsSubProp.Key];
                    ICommonTagProperty currentProperty = notifyPropertyChanged.GetType().GetProperty(equalsSubProp.Key).GetValue(notifyPropertyChanged, (object[])null) as ICommonTagProperty;
                    // A current value that is not an ICommonTagProperty is not flagged, but it is
                    // still passed to SetValue below.
                    if (currentProperty != null)
                    {
                        currentProperty.IsCommonPropertyEqual = true;
                    }
                    ((ICommonTagProperty)this.secondaryProperties[equalsSubProp.Key]).UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                    ((ICommonTagProperty)this.secondaryProperties[equalsSubProp.Key]).UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    ((ICommonTagProperty)this.secondaryProperties[equalsSubProp.Key]).SetValue(currentProperty, "");
                    ((ICommonTagProperty)this.secondaryProperties[equalsSubProp.Key]).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    ((ICommonTagProperty)this.secondaryProperties[equalsSubProp.Key]).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                }
                else
                {
                    if (!this.secondaryProperties.ContainsKey(equalsSubProp.Key))
                    {
                        continue;
                    }
                    _ = this.propertyNotifiers[equalsSubProp.Key];
                    // Not-equal branch: the secondary entry itself is flagged and reset; entries
                    // that are not ICommonTagProperty are skipped.
                    ICommonTagProperty previousProperty = this.secondaryProperties[equalsSubProp.Key] as ICommonTagProperty;
                    if (previousProperty == null)
                    {
                        continue;
                    }
                    previousProperty.IsCommonPropertyEqual = false;
                    previousProperty.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                    previousProperty.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    // As in the top-level pass, the reset uses a fresh instance of the entry's own
                    // type, with handlers detached around the write.
                    previousProperty.SetValue(Activator.CreateInstance(previousProperty.GetType()), "");
                    previousProperty.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.OnItemPropertyChanging));
                    previousProperty.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.OnItemPropertyChanged));
                }
            }
            // Lowered only after both passes have finished.
            this.isApplyingValue = false;
        }
    }
}
