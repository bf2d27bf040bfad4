/*
 * Builds the list of browsable properties that every object in a multi-selection shares, and keeps
 * per-property caches in step with that list. The caller starts with a null list to seed the
 * caches from the first object, then passes each earlier result back in with the next object, so
 * the list only shrinks. Three maps are keyed by property name: descriptorCaches holds each
 * object's descriptor, notifiersByName gets a null placeholder, and equalityFlags records whether
 * all values match so far.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using ConfigSuite.AttributeHelper;
using ConfigSuite.Attributes;

using Editors;

using Kernel.Helpers;

using Newtonsoft.Json;

namespace Graphics.Objects
{
    public partial class GViewSelectedItems : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICommonObject
    {
        #region Private methods

        /// <summary>
        /// Returns the descriptors kept for the selection after adding obj. For a null l they come
        /// from obj; otherwise they are the entries of l that obj also has with the same name and
        /// type.
        /// </summary>
        private List<PropertyDescriptor> UpdateProperties(List<PropertyDescriptor> l, object obj)
        {
            List<PropertyDescriptor> listProperty = new List<PropertyDescriptor>();
            List<PropertyDescriptor> hasCommon = new List<PropertyDescriptor>();

            // A null list means a new selection, so the caches are rebuilt from obj alone.
            if (l == null)
            {
                // equalityFlags is not cleared here, so an existing flag for a name is refined
                // below rather than recomputed from scratch.
                descriptorCaches.Clear();
                notifiersByName.Clear();

                var Properties = TypeDescriptor.GetProperties(obj.GetType(), new Attribute[] { BrowsableAttribute.Yes });

                foreach (PropertyDescriptor pi in Properties)
                {
                    // A GSize property is shown only when both its Width and Height are enabled;
                    // otherwise it is skipped and can never become common.
                    if (pi.GetValue(obj) is not null && pi.GetValue(obj) is Graphics.Objects.Properties.GSize)
                    {
                        if (!(((Graphics.Objects.Properties.GSize)pi.GetValue(obj)).Width.IsEnabled && ((Graphics.Objects.Properties.GSize)pi.GetValue(obj)).Height.IsEnabled))
                            continue;
                    }

                    // Name, ZIndex and IsGrouped are left out of the seed list. Later calls only
                    // narrow that list, so these names stay out.
                    if (pi.Name is not null &&
                        pi.Name.Equals("Name") == false &&
                        pi.Name.Equals("ZIndex") == false &&
                        pi.Name.Equals("IsGrouped") == false)
                    {
                        hasCommon.Add(pi);
                        descriptorCaches.Add(pi.Name, new());
                        descriptorCaches[pi.Name].Add(obj, pi);
                        notifiersByName.Add(pi.Name, null);

                        // The flag has three states: null means not yet known and is computed by
                        // IsUniform, true means every cached value matched, and false stays false.
                        if (equalityFlags.ContainsKey(pi.Name) == false)
                            equalityFlags.Add(pi.Name, null);
                        if (equalityFlags[pi.Name] == null)
                            equalityFlags[pi.Name] = IsUniform(descriptorCaches[pi.Name]);
                        else if (equalityFlags[pi.Name] == true)
                        {
                            // While the flag is true, the first and last cached values are
                            // compared. With one object both entries are the same object, so the
                            // flag stays true.
                            var (_, Item2) = descriptorCaches[pi.Name].ElementAt(0);
                            var Value1 = Item2.GetValue(descriptorCaches[pi.Name].ElementAt(0).Key) as IComparable;
                            var (_, Item21) = descriptorCaches[pi.Name].ElementAt(descriptorCaches[pi.Name].Count - 1);
                            var Value2 = Item21.GetValue(descriptorCaches[pi.Name].ElementAt(descriptorCaches[pi.Name].Count - 1).Key) as IComparable;

                            // If either value is null or not IComparable, the flag becomes false.
                            equalityFlags[pi.Name] = (Value1 is not null && Value2 is not null) && Value1.CompareTo(Value2) == 0;
                        }
                    }
                }

                return hasCommon;
            }

            // From here on, obj's properties are intersected with l. The same GSize rule applies.
            var properties = TypeDescriptor.GetProperties(obj.GetType(), new Attribute[] { BrowsableAttribute.Yes });

            foreach (PropertyDescriptor pi in properties)
            {
                if (pi.GetValue(obj) is not null && pi.GetValue(obj) is Graphics.Objects.Properties.GSize)
                {
                    if (!(((Graphics.Objects.Properties.GSize)pi.GetValue(obj)).Width.IsEnabled && ((Graphics.Objects.Properties.GSize)pi.GetValue(obj)).Height.IsEnabled))
                        continue;
                }

                if (pi.Name is not null)
                    listProperty.Add(pi);
            }


            foreach (var itemPI in listProperty)
            {
                foreach (var itemL in l)
                {
                    // A property counts as shared only when both its name and its PropertyType
                    // match. A Width of type int and a Width of type double would not match.
                    if (itemL.Name is not null && (itemPI.PropertyType == itemL.PropertyType) && itemPI.Name == itemL.Name)
                    {
                        if (notifiersByName.ContainsKey(itemPI.Name) == false)
                            notifiersByName.Add(itemPI.Name, null);

                        // A name missing from the cache, for example after an incompatible chart
                        // config removed it, gets an empty cache again, and IsUniform is run on
                        // that empty cache.
                        if (descriptorCaches.ContainsKey(itemPI.Name) == false)
                        {
                            descriptorCaches.Add(itemPI.Name, new());
                            if (equalityFlags.ContainsKey(itemPI.Name) == false)
                            {
                                equalityFlags.Add(itemPI.Name, null);
                                equalityFlags[itemPI.Name] = IsUniform(descriptorCaches[itemPI.Name]);
                            }
                        }

                        // Each object is cached once per name, so calling again with the same obj
                        // does not compare it a second time.
                        if (descriptorCaches[itemPI.Name].ContainsKey(obj) == false)
                        {
                            descriptorCaches[itemPI.Name].Add(obj, itemPI);
                            if (equalityFlags.ContainsKey(itemPI.Name) == false)
                                equalityFlags.Add(itemPI.Name, null);
                            if (equalityFlags[itemPI.Name] == null)
                                equalityFlags[itemPI.Name] = IsUniform(descriptorCaches[itemPI.Name]);
                            else if (equalityFlags[itemPI.Name] == true)
                            {
                                var (_, Item2) = descriptorCaches[itemPI.Name].ElementAt(0);
                                var Value1 = Item2.GetValue(descriptorCaches[itemPI.Name].ElementAt(0).Key) as IComparable;

                                // When the first value is null or not IComparable, the flag is
                                // left as it was.
                                if (Value1 is not null)
                                {
                                    var (_, Item21) = descriptorCaches[itemPI.Name].ElementAt(descriptorCaches[itemPI.Name].Count - 1);
                                    var Value2 = Item21.GetValue(descriptorCaches[itemPI.Name].ElementAt(descriptorCaches[itemPI.Name].Count - 1).Key) as IComparable;

                                    equalityFlags[itemPI.Name] = Value1.CompareTo((object)Value2) == 0;

                                    // Two chart configs that are not compatible cannot be edited
                                    // together. The property is removed from all five maps, and
                                    // the break skips the add below, so it leaves the result.
                                    if (Value1 is Graphics.Objects.Properties.GPropChartConfig gpcc &&
                                        Value2 is Graphics.Objects.Properties.GPropChartConfig gpcc2 &&
                                        gpcc.IsCompatible(gpcc2) == false)
                                    {
                                        notifiersByName.Remove(itemPI.Name);
                                        descriptorCaches.Remove(itemPI.Name);
                                        commonProperties.Remove(itemPI.Name);
                                        equalityFlags.Remove(itemPI.Name);
                                        extraValuesByName.Remove(itemPI.Name);
                                        break;
                                    }
                                }
                            }
                        }
                        // The descriptor from l is kept, not obj's own, so the result holds
                        // descriptors from the first object.
                        hasCommon.Add(itemL);
                        break;
                    }
                }
            }
            return hasCommon;
        }
        #endregion

    }
}
