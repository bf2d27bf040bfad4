/*
 * Reconciles the common object and its proxy values with the per-name equality flags in EqualsProp
 * and EqualsSubProp. Where a property is flagged equal, the shared value is written into the
 * common object and its proxy. Where it is not, the proxy is flagged unequal and reset. Properties
 * of expandable objects are skipped in the first pass and handled in a second pass over a rebuilt
 * cachedValues map keyed by "Type&Name". Every write to a proxy is wrapped by detaching and
 * reattaching OnItemPropertyChanged and OnCommonPropertyChanging.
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
        #region IPropertyContainer Realization

        /// <summary>
        /// Relies on descriptorCaches, extraValuesByName, instanceNotifiers and notifyTargets
        /// already being filled, since names missing from those maps are skipped silently.
        /// </summary>
        public void UpdateCommomObject()
        {
            // Held true for the whole update and cleared only on the last line.
            isDirty = true;

            foreach (var prop in EqualsProp)
            {
                // Only a flag whose value is true counts as equal, so both null and false take the
                // reset branch.
                if (prop.Value.HasValue && prop.Value.Value)
                {
                    if (!extraValuesByName.ContainsKey(prop.Key))
                        continue;

                    // The first descriptor entry supplies the shared value: its Value descriptor
                    // is read against its Key component, so descriptorCaches must hold a non-empty
                    // entry for every name found in extraValuesByName.
                    var descriptor = descriptorCaches[prop.Key].ElementAt(0);
                    var sourceProperty = descriptor.Value.GetValue(descriptor.Key) as ICommonProperty;
                    if (sourceProperty == null)
                        continue;

                    // The source item's own property is marked equal, not just the proxy.
                    sourceProperty.IsCommonPropertyEqual = true;

                    // EqualsProp keys must match property names on the common object's type; an
                    // unknown name is skipped after the source has already been marked equal.
                    PropertyInfo commonPropertyInfo = commonObject.GetType().GetProperty(prop.Key);
                    if (commonPropertyInfo == null)
                        continue;

                    // expandable (service) objects are handled through their sub-properties
                    if (Attribute.GetCustomAttributes(commonPropertyInfo, typeof(ExpandableObjectAttribute), true).Length != 0)
                        continue;

                    ((ICommonProperty)commonPropertyInfo.GetValue(commonObject, null)).SetValue(sourceProperty, null);
                    ((ICommonProperty)extraValuesByName[prop.Key]).UnregisterOnPropertyChanged(this.OnItemPropertyChanged);
                    ((ICommonProperty)extraValuesByName[prop.Key]).UnregisterOnPropertyChanging(this.OnCommonPropertyChanging);
                    ((ICommonProperty)extraValuesByName[prop.Key]).SetValue(sourceProperty, "");
                    ((ICommonProperty)extraValuesByName[prop.Key]).RegisterOnPropertyChanging(this.OnCommonPropertyChanging);
                    ((ICommonProperty)extraValuesByName[prop.Key]).RegisterOnPropertyChanged(this.OnItemPropertyChanged);
                }
                else
                {
                    if (!extraValuesByName.ContainsKey(prop.Key))
                        continue;

                    // In this branch the common object itself is never written; only the proxy in
                    // extraValuesByName is reset.
                    PropertyInfo commonPropertyInfo = commonObject.GetType().GetProperty(prop.Key);
                    if (commonPropertyInfo == null)
                        continue;

                    var currentProperty = extraValuesByName[prop.Key] as ICommonProperty;
                    if (currentProperty == null)
                        continue;

                    // The flag is set before the expandable check, so expandable proxies are
                    // marked unequal but keep their value.
                    currentProperty.IsCommonPropertyEqual = false;

                    if (Attribute.GetCustomAttributes(commonPropertyInfo, typeof(ExpandableObjectAttribute), true).Length != 0)
                        continue;

                    // Handlers are detached before SetValue so that change events raised by the
                    // reset don't reach this container, and are reattached afterwards; the equal
                    // branch does the same.
                    currentProperty.UnregisterOnPropertyChanged(this.OnItemPropertyChanged);
                    currentProperty.UnregisterOnPropertyChanging(this.OnCommonPropertyChanging);

                    // A cloneable proxy is set from a copy of its own current value; any other
                    // proxy gets a fresh default instance of its runtime type, which needs a
                    // public parameterless constructor.
                    if (currentProperty is ICloneable)
                        currentProperty.SetValue(((ICloneable)currentProperty).Clone(), "");
                    else
                        currentProperty.SetValue(Activator.CreateInstance(currentProperty.GetType()), "");

                    currentProperty.RegisterOnPropertyChanging(this.OnCommonPropertyChanging);
                    currentProperty.RegisterOnPropertyChanged(this.OnItemPropertyChanged);
                }
            }

            // Rebuilt on every call so that the second pass sees the sub-property values of the
            // current expandable objects.
            this.cachedValues.Clear();
            foreach (PropertyDescriptor serviceProperty in TypeDescriptor.GetProperties(commonObject.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
            {
                // если свойство принадлежит сервисному объекту то
                if (serviceProperty.Attributes.OfType<ExpandableObjectAttribute>().ToList().Count > 0)
                {
                    var objProperty = serviceProperty.GetValue(commonObject);
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(objProperty.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
                    {
                        // Values that don't implement INotifyPropertyChanged are stored as null.
                        var subValue = GetSubPropertyValue(objProperty, property) as INotifyPropertyChanged;

                        // Keys qualify the name with the declaring type, so component type Pen and
                        // property Width give "Pen&Width", which keeps same-named sub-properties
                        // apart.
                        string propName;
                        if (property.ComponentType != null)
                            propName = property.ComponentType.Name + "&" + property.Name;
                        else
                            propName = property.Name;

                        // A repeated key overwrites the earlier entry, so the last object
                        // processed wins.
                        if (!this.cachedValues.ContainsKey(propName))
                            this.cachedValues.Add(propName, subValue);
                        else
                            this.cachedValues[propName] = subValue;
                    }
                }
            }

            foreach (var prop in EqualsSubProp)
            {
                if (prop.Value.HasValue && prop.Value.Value)
                {
                    if (!cachedValues.ContainsKey(prop.Key) || !instanceNotifiers.ContainsKey(prop.Key))
                        continue;

                    var owner = instanceNotifiers[prop.Key];

                    // Only the text after the first "&" names the property on the owner, so
                    // "Pen&Width" becomes "Width"; keys without "&" are used whole.
                    string property_name = prop.Key;
                    if (prop.Key.Contains("&"))
                        property_name = prop.Key.Substring(prop.Key.IndexOf("&") + 1);

                    // If the value isn't an ICommonProperty, ownerProperty is null and that null
                    // is passed to SetValue below.
                    var ownerProperty = owner.GetType().GetProperty(property_name).GetValue(owner, null) as ICommonProperty;
                    if (ownerProperty != null)
                        ownerProperty.IsCommonPropertyEqual = true;

                    ((ICommonProperty)cachedValues[prop.Key]).UnregisterOnPropertyChanged(this.OnItemPropertyChanged);
                    ((ICommonProperty)cachedValues[prop.Key]).UnregisterOnPropertyChanging(this.OnCommonPropertyChanging);
                    ((ICommonProperty)cachedValues[prop.Key]).SetValue(ownerProperty, "");
                    ((ICommonProperty)cachedValues[prop.Key]).RegisterOnPropertyChanging(this.OnCommonPropertyChanging);
                    ((ICommonProperty)cachedValues[prop.Key]).RegisterOnPropertyChanged(this.OnItemPropertyChanged);
                }
                else
                {
                    // This branch also needs a notifyTargets entry, and it resets that target
                    // instead of the cachedValues entry.
                    if (!cachedValues.ContainsKey(prop.Key) || !instanceNotifiers.ContainsKey(prop.Key) || !notifyTargets.ContainsKey(prop.Key))
                        continue;

                    var targetProperty = notifyTargets[prop.Key] as ICommonProperty;
                    if (targetProperty == null)
                        continue;

                    targetProperty.IsCommonPropertyEqual = false;
                    targetProperty.UnregisterOnPropertyChanged(this.OnItemPropertyChanged);
                    targetProperty.UnregisterOnPropertyChanging(this.OnCommonPropertyChanging);
                    // Unlike the first pass, no clone is tried here; the target always gets a
                    // fresh instance of its type.
                    targetProperty.SetValue(Activator.CreateInstance(targetProperty.GetType()), "");
                    targetProperty.RegisterOnPropertyChanging(this.OnCommonPropertyChanging);
                    targetProperty.RegisterOnPropertyChanged(this.OnItemPropertyChanged);
                }
            }

            // The screen is refreshed only when "Cache" is present and explicitly false; a missing
            // key or a null value skips the refresh.
            if (equalityFlags.TryGetValue("Cache", out bool? isCacheEnabled) && isCacheEnabled.HasValue && !isCacheEnabled.Value)
                RefreshScreenState();

            isDirty = false;
        }

        #endregion IPropertyContainer Realization
    }
}
