/*
 * Pushes the shared-value state of a multi-object property grid into this object's property
 * wrappers and into the last edited value. For each top-level property named in EqualsProp, a
 * property whose values agree is copied from the nested descriptors into both lastValue and the
 * source wrapper. A property whose values differ has its source wrapper reset to a fresh instance.
 * errorSourceValues is then rebuilt from lastValue's expandable sub-objects, and EqualsSubProp is
 * applied to those wrappers the same way, drawing equal values from commonProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Microsoft.Windows.Controls.PropertyGrid;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using ConfigSuite.AttributeHelper;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty , ICommonObject
    {
        /// <summary>
        /// Each pass reads EqualsProp, EqualsSubProp, nestedDescriptors, enabledSourceValues,
        /// commonProperties and lastValue, and writes to the wrappers it finds, so those maps
        /// should be filled before it is called.
        /// </summary>
        public void UpdateCommomObject()
        {
            // The flag stays true for the whole update and is cleared only at the very end, so
            // other members can check it to tell when changes come from this method.
            isInitilized = true;
            ICommonTagProperty commomMyself;
            foreach (KeyValuePair<string, bool?> pair in EqualsProp)
            {
                ICommonTagProperty commonTagProperty;
                // A null flag is handled like false: the value is treated as differing and is
                // reset rather than copied.
                if (pair.Value ?? false)
                {
                    if (!enabledSourceValues.ContainsKey(pair.Key))
                        continue;
                    // Only the first descriptor pair registered under the name is read, so a
                    // property with equal values takes its value from that first object.
                    KeyValuePair<object, PropertyDescriptor> entry = nestedDescriptors[pair.Key].ElementAt(0);
                    commomMyself = entry.Value.GetValue(entry.Key) as ICommonTagProperty;
                    if (commomMyself == null)
                        continue;
                    commomMyself.IsCommonPropertyEqual = true;
                    PropertyInfo info = lastValue.GetType().GetProperty(pair.Key);
                    if (info == null)
                        continue;
                    // A property marked ReadOnly (inherited attributes included) is flagged as
                    // equal on the wrapper but is not written to lastValue or to the source.
                    Attribute[] attrs = Attribute.GetCustomAttributes(info, typeof(ReadOnlyAttribute), true);
                    if (attrs.Length > 0)
                        continue;
                    ((ICommonTagProperty)info.GetValue(lastValue, null)).SetValue(commomMyself, null);
                    // Handlers come off before SetValue and go back on afterwards, so any change
                    // notifications this write raises do not reach HandleSourcePropertyChanged or
                    // OnCommonPropertyChanging.
                    commonTagProperty = (ICommonTagProperty)enabledSourceValues[pair.Key];
                    commonTagProperty.UnregisterOnPropertyChanged(HandleSourcePropertyChanged);
                    commonTagProperty.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    commonTagProperty.SetValue(commomMyself, "");
                    commonTagProperty.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                    commonTagProperty.RegisterOnPropertyChanged(HandleSourcePropertyChanged);
                }
                else
                {
                    if (!enabledSourceValues.ContainsKey(pair.Key))
                        continue;
                    PropertyInfo info = lastValue.GetType().GetProperty(pair.Key);
                    if (info == null)
                        continue;
                    commonTagProperty = enabledSourceValues[pair.Key] as ICommonTagProperty;
                    if (commonTagProperty == null)
                        continue;
                    commonTagProperty.IsCommonPropertyEqual = false;
                    Attribute[] attrs = Attribute.GetCustomAttributes(info, typeof(ReadOnlyAttribute), true);
                    if (attrs.Length > 0)
                        continue;
                    commonTagProperty.UnregisterOnPropertyChanged(HandleSourcePropertyChanged);
                    commonTagProperty.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    // A differing value is shown as a new default instance of the wrapper's own
                    // runtime type. For example, if EqualsProp holds "Unit" mapped to false or
                    // null, the "Unit" source wrapper is blanked.
                    commonTagProperty.SetValue(Activator.CreateInstance(commonTagProperty.GetType()), "");
                    commonTagProperty.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                    commonTagProperty.RegisterOnPropertyChanged(HandleSourcePropertyChanged);
                }
            }

            // errorSourceValues is emptied and refilled on every call, so it only ever reflects
            // lastValue's current sub-objects.
            errorSourceValues.Clear();
            if (lastValue != null)
            {
                foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(lastValue.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
                {
                    // Only properties tagged ExpandableObject are walked; their browsable child
                    // properties become the keys checked by the second loop.
                    var ExpandableProp = p.Attributes.OfType<ExpandableObjectAttribute>().ToList().Count > 0;
                    if (!ExpandableProp) continue;
                    object subObject = p.GetValue(lastValue);
                    foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(subObject.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
                    {
                        INotifyPropertyChanged SubMyself = GetSubPropertyValue(subObject, descriptor) as INotifyPropertyChanged;
                        // Keys are plain child property names, so when two expandable sub-objects
                        // share a name, the one enumerated later overwrites the earlier entry.
                        if (!errorSourceValues.ContainsKey(descriptor.Name))
                            errorSourceValues.Add(descriptor.Name, SubMyself);
                        else
                            errorSourceValues[descriptor.Name] = SubMyself;
                    }
                }
            }

            foreach (KeyValuePair<string, bool?> pair in EqualsSubProp)
            {
                ICommonTagProperty commonTagProperty;
                if (pair.Value ?? false)
                {
                    if (!errorSourceValues.ContainsKey(pair.Key))
                        continue;
                    INotifyPropertyChanged obj = commonProperties[pair.Key];
                    // The equal value is read by reflection from the commonProperties object under
                    // the same name; a null result still gets written into the source wrapper.
                    commomMyself = obj.GetType().GetProperty(pair.Key).GetValue(obj, null) as ICommonTagProperty;
                    if (commomMyself != null)
                        commomMyself.IsCommonPropertyEqual = true;
                    // Unlike the top-level loop, this branch performs no ReadOnly check before
                    // writing.
                    commonTagProperty = (ICommonTagProperty)errorSourceValues[pair.Key];
                    commonTagProperty.UnregisterOnPropertyChanged(HandleSourcePropertyChanged);
                    commonTagProperty.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    commonTagProperty.SetValue(commomMyself, "");
                    commonTagProperty.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                    commonTagProperty.RegisterOnPropertyChanged(HandleSourcePropertyChanged);
                }
                else
                {
                    if (!errorSourceValues.ContainsKey(pair.Key))
                        continue;
                    _ = commonProperties[pair.Key];
                    commonTagProperty = errorSourceValues[pair.Key] as ICommonTagProperty;
                    if (commonTagProperty == null)
                        continue;
                    // A differing sub-property is marked unequal and reset to a default instance,
                    // with its handlers detached around the write.
                    commonTagProperty.IsCommonPropertyEqual = false;
                    commonTagProperty.UnregisterOnPropertyChanged(HandleSourcePropertyChanged);
                    commonTagProperty.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    commonTagProperty.SetValue(Activator.CreateInstance(commonTagProperty.GetType()), "");
                    commonTagProperty.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                    commonTagProperty.RegisterOnPropertyChanged(HandleSourcePropertyChanged);
                }
            }
            isInitilized = false;
        }
    }
}
