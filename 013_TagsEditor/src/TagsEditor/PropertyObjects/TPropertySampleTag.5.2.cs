/*
 * Builds the property list shown for a multi-selection of tag objects and copies edits from a
 * shared source property object onto every selected object. GetSelectionCommonProperties folds
 * CollectCommonProperties over Properties, passing null for the first object so that the per-name
 * maps are rebuilt. Those maps are nestedDescriptors (object to descriptor), commonBoolValues
 * (whether all values match), referenceValues and notifiers. HandleSourcePropertyChanged finds the
 * changed sender in enabledSourceValues or errorSourceValues and writes the changed member into
 * each mapped object's property. The isSettingValues flag is raised around each write so that
 * change events it triggers are not propagated again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;


using ConfigSuite.AttributeHelper;
using Editors.Helpers;
using Editors.PropertyObjects;

using Memento;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, Kernel.Helpers.ICommonObject
    {
        /// <summary>
        ///     Updates the state of all selected items when value of the property is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While a value is being copied below, this flag is true, so change events raised by
            // the targets re-enter here and stop.
            if (isSettingValues)
            {
                return;
            }
            // The IsCommonPropertyEqual and Error notifications are bookkeeping rather than value
            // edits, and this handler itself sets IsCommonPropertyEqual.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            if (e.PropertyName == "Error")
            {
                return;
            }
            // An IsEnabled toggle on an IPropertyEnabled sender is not a value change.
            if (sender is IPropertyEnabled && e.PropertyName == "IsEnabled")
            {
                return;
            }
            // During undo/redo, or while the history is not idle, nothing is copied and neither
            // the begin nor the end handler runs.
            if (undoHistory.InUndoRedo)
            {
                return;
            }
            if (!isHistoryIdle)
            {
                return;
            }

            // The begin and end handlers bracket all copying, and they run only once every guard
            // above has passed.
            beginChangedHandler?.Invoke();

            // When no entry holds the sender, this returns a default pair whose Key is null. It
            // throws if more than one entry holds the sender.
            var pr = enabledSourceValues.SingleOrDefault(prop => prop.Value == sender);

            if (pr.Key != null)
            {
                if (ObjectProperties.ContainsKey(pr.Key))
                {
                    // Each entry pairs a selected object (Key) with the descriptor that reads its
                    // property. The changed member is copied from the sender by name, and each
                    // target is marked equal because it now shares the sender's value.
                    foreach (var op in ObjectProperties[pr.Key])
                    {
                        if (op.Value != null)
                            if (op.Value.GetValue(op.Key) is ICommonTagProperty v)
                            {
                                isSettingValues = true;
                                v.IsCommonPropertyEqual = true;
                                v.SetValue(pr.Value, e.PropertyName);
                                isSettingValues = false;
                            }
                    }

                    ((ICommonTagProperty)pr.Value).IsCommonPropertyEqual = true;
                }
            }
            else
            {
                // Senders that are not enabled sources are looked up here and copied through
                // SubProperties instead. ApplyCommonEquality then runs for that key.
                pr = errorSourceValues.SingleOrDefault(prop => prop.Value == sender);

                if (pr.Key != null)
                {
                    foreach (var subprop in SubProperties[pr.Key])
                    {
                        if (subprop.Value != null)
                            if (subprop.Value.GetValue(subprop.Key) is ICommonTagProperty v)
                            {
                                isSettingValues = true;
                                v.IsCommonPropertyEqual = true;
                                v.SetValue(pr.Value, e.PropertyName);
                                isSettingValues = false;
                            }
                    }

                    ((ICommonTagProperty)pr.Value).IsCommonPropertyEqual = true;
                    ApplyCommonEquality(pr.Key);
                }
            }

            if (endChangedHandler != null)
                endChangedHandler.Invoke();
        }

        /// <summary>
        ///     Gets a common properties containing one value for all selected items in the GView
        /// </summary>
        /// <returns></returns>
        public PropertyDescriptorCollection GetSelectionCommonProperties()
        {
            // A null seed tells CollectCommonProperties that the first object is being processed,
            // so it rebuilds the maps.
            List<PropertyDescriptor> CommonProperties = null;

            foreach (var prop in Properties)
                CommonProperties = CollectCommonProperties(CommonProperties, prop);

            // When Properties is empty, nothing is collected and an empty collection is returned.
            if (CommonProperties == null)
                CommonProperties = new List<PropertyDescriptor>();

            // The loop runs over a copy because entries are removed inside it. A name mapped to
            // fewer objects than SelectedItems.Count is dropped from the three dictionaries. For
            // example, a property found on 2 of 3 selected items is dropped. The list being
            // returned is not changed by this step.
            foreach (var key in new Dictionary<string, Dictionary<object, PropertyDescriptor>>(nestedDescriptors))
            {
                if (key.Value.Count != SelectedItems.Count)
                {
                    nestedDescriptors.Remove(key.Key);
                    commonBoolValues.Remove(key.Key);
                    notifiers.Remove(key.Key);
                }
            }

            return new PropertyDescriptorCollection(CommonProperties.ToArray());
        }
        /// <summary>
        ///     Update common properties on the basis of selected properties
        /// </summary>
        /// <param name="commonProperties">Existing list of common properties</param>
        /// <param name="objectForTest">A instance of any objectfrom the selected objects in GView</param>
        /// <returns></returns>
        List<PropertyDescriptor> CollectCommonProperties(List<PropertyDescriptor> commonProperties, object objectForTest)
        {
            // Holds the descriptors that this call passes on to the next call.
            List<PropertyDescriptor> propertyDescriptions = new List<PropertyDescriptor>();

            // First-object branch: this object's own browsable properties become the starting
            // list.
            if (commonProperties is null)
            {
                nestedDescriptors.Clear();

                notifiers.Clear();

                foreach (PropertyDescriptor itemProperty in TypeDescriptor.GetProperties(objectForTest.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
                {

                    // Properties whose value is null, PropReadOnly or PropComm are left out of the
                    // shared list.
                    if (itemProperty.GetValue(objectForTest) == null)
                        continue;

                    if (!itemProperty.IsBrowsable)
                        continue;

                    if (itemProperty.Name is null)
                        continue;

                    if (itemProperty.GetValue(objectForTest) is PropReadOnly)
                        continue;

                    if (itemProperty.GetValue(objectForTest) is PropComm)
                        continue;
                    

                    propertyDescriptions.Add(itemProperty);

                    // After the Clear above, each name starts a new one-entry map. Add would throw
                    // on a repeated name.
                    nestedDescriptors.Add(itemProperty.Name, new Dictionary<object, PropertyDescriptor>());
                    nestedDescriptors[itemProperty.Name].Add(objectForTest, itemProperty);

                    // Dropping any stale reference value forces it to be read again from this
                    // object.
                    referenceValues.Remove(itemProperty.Name);

                    notifiers.Add(itemProperty.Name, null);

                    // commonBoolValues is not cleared, so a flag from an earlier selection
                    // survives. A null flag is computed from the one-entry map, and a false flag
                    // stays false.
                    if (!commonBoolValues.ContainsKey(itemProperty.Name))
                        commonBoolValues.Add(itemProperty.Name, null);
                    if (commonBoolValues[itemProperty.Name] == null)
                        commonBoolValues[itemProperty.Name] = AllDescriptorValuesEqual(nestedDescriptors[itemProperty.Name]);
                    else if (commonBoolValues[itemProperty.Name] == true)
                    {
                        // The reference value was just removed and the map holds one entry, so
                        // this block stores this object's value as the reference and leaves the
                        // flag true.
                        IComparable o = null;
                        if (referenceValues.ContainsKey(itemProperty.Name))
                            o = referenceValues[itemProperty.Name] as IComparable;
                        else
                        {
                            var refobj = nestedDescriptors[itemProperty.Name][objectForTest];
                            if (refobj != null)
                            {
                                o = refobj.GetValue(objectForTest) as IComparable;
                                referenceValues.Add(itemProperty.Name, o);
                            }
                        }
                        if (nestedDescriptors[itemProperty.Name].Count > 1)
                        {
                            var kvp = nestedDescriptors[itemProperty.Name].ElementAt(nestedDescriptors[itemProperty.Name].Count - 1);

                            var compObject = kvp.Value.GetValue(kvp.Key) as IComparable;
                            if (o == null && compObject == null)
                                commonBoolValues[itemProperty.Name] = true;
                            else if (o != null && compObject == null || o == null && compObject != null)
                                commonBoolValues[itemProperty.Name] = false;
                            else
                                commonBoolValues[itemProperty.Name] = (o.CompareTo(compObject) == 0);
                        }
                        else
                            commonBoolValues[itemProperty.Name] = true;
                    }

                }
            }
            else
                foreach (var prop in commonProperties)
                {
                    // Later-object branch: every descriptor collected so far is carried forward,
                    // and this object's value is compared against it.
                    if (prop is null)
                        continue;

                    propertyDescriptions.Add(prop);

                    if (!notifiers.ContainsKey(prop.Name))
                        notifiers.Add(prop.Name, null);

                    if (!nestedDescriptors.ContainsKey(prop.Name))
                    {

                        // A name not yet tracked gets an empty map, and its flag is computed over
                        // that empty map.
                        nestedDescriptors.Add(prop.Name, new Dictionary<object, PropertyDescriptor>());

                        if (!commonBoolValues.ContainsKey(prop.Name))
                        {
                            commonBoolValues.Add(prop.Name, null);
                            commonBoolValues[prop.Name] = AllDescriptorValuesEqual(nestedDescriptors[prop.Name]);
                        }
                    }

                    // Each object is added once per name, so repeating an object changes nothing.
                    // The descriptor stored is the one carried in the list, and it reads this
                    // object's value.
                    if (!nestedDescriptors[prop.Name].ContainsKey(objectForTest))
                    {
                        nestedDescriptors[prop.Name].Add(objectForTest, prop);

                        if (!commonBoolValues.ContainsKey(prop.Name))
                            commonBoolValues.Add(prop.Name, null);
                        // Once a flag is false, later objects are not compared again.
                        if (commonBoolValues[prop.Name] == null)
                            commonBoolValues[prop.Name] = AllDescriptorValuesEqual(nestedDescriptors[prop.Name]);
                        else
                            if (commonBoolValues[prop.Name] == true)
                        {
                            IComparable o = null;
                            IComparable o1 = null;
                            // The reference is cached per name. Otherwise it is read from the
                            // first entry in the map.
                            if (referenceValues.ContainsKey(prop.Name))
                            {
                                o = referenceValues[prop.Name] as IComparable;
                            }
                            else
                            {
                                var kvp = nestedDescriptors[prop.Name].ElementAt(0);
                                o = kvp.Value.GetValue(kvp.Key) as IComparable;
                                referenceValues.Add(prop.Name, o);
                            }
                            PropertyDescriptor refob = nestedDescriptors[prop.Name][objectForTest];
                            if (refob != null)
                            {
                                o1 = refob.GetValue(objectForTest) as IComparable;
                                // When the two values have different runtime types, the property
                                // is removed from the output and from all maps, and its comparison
                                // is skipped.
                                if (o != null && o1 != null && !o.GetType().Equals(o1.GetType()))
                                {
                                    if (nestedDescriptors.ContainsKey(prop.Name))
                                        nestedDescriptors.Remove(prop.Name);
                                    if (commonBoolValues.ContainsKey(prop.Name))
                                        commonBoolValues.Remove(prop.Name);
                                    if (notifiers.ContainsKey(prop.Name))
                                        notifiers.Remove(prop.Name);
                                    propertyDescriptions.Remove(prop);
                                    continue;
                                }
                            }
                            // Example: values 5, 5 and 7 on three objects. Comparing 5 with 5
                            // gives 0, so the flag is true. Comparing 5 with 7 is nonzero, so it
                            // becomes false. A null paired with a non-null value also gives false.
                            if (o == null && o1 == null)
                                commonBoolValues[prop.Name] = true;
                            else if (o != null && o1 == null || o == null && o1 != null)
                                commonBoolValues[prop.Name] = false;
                            else
                                commonBoolValues[prop.Name] = o.CompareTo(o1) == 0;
                        }
                    }
                }

            // The returned list becomes commonProperties for the next object.
            return propertyDescriptions;
        }
    }
}
