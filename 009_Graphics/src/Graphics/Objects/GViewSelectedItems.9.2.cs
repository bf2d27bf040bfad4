/*
 * Brings the shared property view of a multi-selection into line with the current equality
 * results. Values that all selected items agree on are copied onto CurrentItem and its active or
 * pending editors, and values that differ are reset to a blank clone or a new instance. Top-level
 * properties come from EqualsProp and ActiveProperties. Members of expandable properties come from
 * EqualsSubProp, a freshly rebuilt PendingProperties map, Subscriptions and ChangedContainers.
 * Each editor write is wrapped so the change and changing handlers are detached first and
 * reattached afterwards.
 */
using Editors;
using Kernel.Helpers;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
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
        /// Reads EqualsProp, EqualsSubProp and EqualityStates as already filled. isDragging stays
        /// true for the whole pass and is reset only by the final statement.
        /// </summary>
        public void UpdateCommomObject()
        {
            isDragging = true;

            foreach (KeyValuePair<string, bool?> item in EqualsProp)
            {
                bool? equalProp = item.Value;
                // Only an explicit true counts as equal; both false and null take the reset
                // branch.
                if (equalProp.HasValue && equalProp.Value)
                {
                    if (!ActiveProperties.ContainsKey(item.Key))
                        continue;
                    // Because the value is shared, the first selected object's value stands for
                    // all of them.
                    KeyValuePair<object, PropertyDescriptor> kv = objectPropertyDescriptors[item.Key].ElementAt(0);
                    var val = kv.Value.GetValue(kv.Key) as ICommonProperty;
                    if (val == null)
                        continue;
                    val.IsCommonPropertyEqual = true;
                    PropertyInfo prop = CurrentItem.GetType().GetProperty(item.Key);
                    if (prop == null)
                        continue;
                    // Expandable properties stop here, after being marked equal; their members are
                    // handled by the sub-property pass below.
                    if (Attribute.GetCustomAttributes(prop, typeof(ExpandableObjectAttribute), true).Length != 0)
                        continue;
                    ((ICommonProperty)prop.GetValue(CurrentItem, null)).SetValue(val, null);
                    var active = (ICommonProperty)ActiveProperties[item.Key];
                    // Handlers come off before SetValue and go back on afterwards, so this write
                    // is not reported through OnItemPropertyChanged or OnCommonPropertyChanging.
                    active.UnregisterOnPropertyChanged(OnItemPropertyChanged);
                    active.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    active.SetValue(val, "");
                    active.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                    active.RegisterOnPropertyChanged(OnItemPropertyChanged);
                }
                else
                {
                    if (!ActiveProperties.ContainsKey(item.Key))
                        continue;
                    PropertyInfo prop = CurrentItem.GetType().GetProperty(item.Key);
                    if (prop == null)
                        continue;
                    var val = ActiveProperties[item.Key] as ICommonProperty;
                    if (val == null)
                        continue;
                    val.IsCommonPropertyEqual = false;
                    if (Attribute.GetCustomAttributes(prop, typeof(ExpandableObjectAttribute), true).Length != 0)
                        continue;
                    val.UnregisterOnPropertyChanged(OnItemPropertyChanged);
                    val.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    // A differing value resets the editor, either to a clone of its own current
                    // value when it is cloneable or to a fresh default instance of the same type.
                    if (val is ICloneable)
                        val.SetValue(((ICloneable)val).Clone(), "");
                    else
                        val.SetValue(Activator.CreateInstance(val.GetType()), "");
                    val.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                    val.RegisterOnPropertyChanged(OnItemPropertyChanged);
                }
            }

            // PendingProperties is rebuilt from scratch, using only CurrentItem's browsable
            // properties that carry ExpandableObjectAttribute.
            PendingProperties.Clear();
            foreach (PropertyDescriptor item in TypeDescriptor.GetProperties(CurrentItem.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
            {
                if (item.Attributes.OfType<ExpandableObjectAttribute>().ToList().Count <= 0)
                    continue;
                object valProp = item.GetValue(CurrentItem);
                foreach (PropertyDescriptor subItem in TypeDescriptor.GetProperties(valProp.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
                {
                    var val = GetSubPropertyValue(valProp, subItem) as INotifyPropertyChanged;
                    // The key joins the declaring type and the member, so member Color declared on
                    // type Border becomes "Border&Color". When two members give the same key, the
                    // later value overwrites the earlier one.
                    var key = subItem.ComponentType != null ? string.Concat(subItem.ComponentType.Name, "&", subItem.Name) : subItem.Name;
                    if (PendingProperties.ContainsKey(key))
                        PendingProperties[key] = val;
                    else
                        PendingProperties.Add(key, val);
                }
            }

            foreach (var item in EqualsSubProp)
            {
                bool? equalProp = item.Value;
                if (equalProp.HasValue && equalProp.Value)
                {
                    if (!PendingProperties.ContainsKey(item.Key))
                        continue;
                    if (!Subscriptions.ContainsKey(item.Key))
                        continue;
                    var subProp = Subscriptions[item.Key];

                    // The member name is the text after the first ampersand, so "Border&Color"
                    // gives "Color"; a key without an ampersand is used whole.
                    string strSub = "";
                    if (item.Key.Contains("&"))
                        strSub = item.Key.Substring(item.Key.IndexOf("&") + 1);
                    else
                        strSub = item.Key;

                    // The shared value is read by reflection from the subscribed container object
                    // under that member name. It is then pushed into the pending editor with its
                    // handlers detached.
                    var cp2 = subProp.GetType().GetProperty(strSub).GetValue(subProp, null) as ICommonProperty;
                    if (cp2 != null)
                        cp2.IsCommonPropertyEqual = true;
                    var pending = (ICommonProperty)PendingProperties[item.Key];
                    pending.UnregisterOnPropertyChanged(OnItemPropertyChanged);
                    pending.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                    pending.SetValue(cp2, "");
                    pending.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                    pending.RegisterOnPropertyChanged(OnItemPropertyChanged);
                }
                else
                {
                    if (!PendingProperties.ContainsKey(item.Key))
                        continue;
                    if (!Subscriptions.ContainsKey(item.Key))
                        continue;
                    // A differing sub-property is reset only when ChangedContainers holds its key,
                    // and then to a new default instance rather than a clone.
                    if (!ChangedContainers.ContainsKey(item.Key))
                        continue;

                    var val = ChangedContainers[item.Key] as ICommonProperty;
                    if (val != null)
                    {
                        val.IsCommonPropertyEqual = false;
                        val.UnregisterOnPropertyChanged(OnItemPropertyChanged);
                        val.UnregisterOnPropertyChanging(OnCommonPropertyChanging);
                        val.SetValue(Activator.CreateInstance(val.GetType()), "");
                        val.RegisterOnPropertyChanging(OnCommonPropertyChanging);
                        val.RegisterOnPropertyChanged(OnItemPropertyChanged);
                    }
                }
            }

            // Only an explicit false for the "Cache" state triggers RefreshCachedProperties; a
            // missing entry, null or true skips it.
            if (EqualityStates.TryGetValue("Cache", out bool? cache) && cache.HasValue && !cache.Value)
                RefreshCachedProperties();

            isDragging = false;
        }
    }

}
