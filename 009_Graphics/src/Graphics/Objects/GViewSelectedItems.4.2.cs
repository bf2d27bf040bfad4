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

        private List<PropertyDescriptor> UpdateProperties(List<PropertyDescriptor> l, object obj)
        {
            List<PropertyDescriptor> listProperty = new List<PropertyDescriptor>();
            List<PropertyDescriptor> hasCommon = new List<PropertyDescriptor>();

            // A null list starts a new selection: the per-name maps are reset and this object's
            // properties become the first shared set.
            if (l == null)
            {
                SU9xRJuhMK.Clear();
                rj9FyLoZ0x.Clear();

                var Properties = TypeDescriptor.GetProperties(obj.GetType(), new Attribute[] { BrowsableAttribute.Yes });

                foreach (PropertyDescriptor pi in Properties)
                {
                    if (pi.GetValue(obj) is not null && pi.GetValue(obj) is Graphics.Objects.Properties.GSize)
                    {
                        // A size is offered only when both width and height are enabled; otherwise
                        // the whole property is skipped.
                        if (!(((Graphics.Objects.Properties.GSize)pi.GetValue(obj)).Width.IsEnabled && ((Graphics.Objects.Properties.GSize)pi.GetValue(obj)).Height.IsEnabled))
                            continue;
                    }

                    // Name, ZIndex and IsGrouped never enter the shared set. Later objects only
                    // keep names already in l, so they stay out.
                    if (pi.Name is not null &&
                        pi.Name.Equals("Name") == false &&
                        pi.Name.Equals("ZIndex") == false &&
                        pi.Name.Equals("IsGrouped") == false)
                    {
                        hasCommon.Add(pi);
                        SU9xRJuhMK.Add(pi.Name, new());
                        SU9xRJuhMK[pi.Name].Add(obj, pi);
                        rj9FyLoZ0x.Add(pi.Name, null);

                        if (GMtxzRKBbB.ContainsKey(pi.Name) == false)
                            GMtxzRKBbB.Add(pi.Name, null);
                        if (GMtxzRKBbB[pi.Name] == null)
                            GMtxzRKBbB[pi.Name] = IsUniform(SU9xRJuhMK[pi.Name]);
                        else if (GMtxzRKBbB[pi.Name] == true)
                        {
                            var (_, Item2) = SU9xRJuhMK[pi.Name].ElementAt(0);
                            var Value1 = Item2.GetValue(SU9xRJuhMK[pi.Name].ElementAt(0).Key) as IComparable;
                            var (_, Item21) = SU9xRJuhMK[pi.Name].ElementAt(SU9xRJuhMK[pi.Name].Count - 1);
                            var Value2 = Item21.GetValue(SU9xRJuhMK[pi.Name].ElementAt(SU9xRJuhMK[pi.Name].Count - 1).Key) as IComparable;

                            // A null value, or one that is not IComparable, on either side marks
                            // the property as not uniform.
                            GMtxzRKBbB[pi.Name] = (Value1 is not null && Value2 is not null) && Value1.CompareTo(Value2) == 0;
                        }
                    }
                }

                return hasCommon;
            }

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
                    // A property is shared only if both its name and its type match. Differently
                    // typed properties with the same name are dropped.
                    if (itemL.Name is not null && (itemPI.PropertyType == itemL.PropertyType) && itemPI.Name == itemL.Name)
                    {
                        if (rj9FyLoZ0x.ContainsKey(itemPI.Name) == false)
                            rj9FyLoZ0x.Add(itemPI.Name, null);

                        if (SU9xRJuhMK.ContainsKey(itemPI.Name) == false)
                        {
                            SU9xRJuhMK.Add(itemPI.Name, new());
                            if (GMtxzRKBbB.ContainsKey(itemPI.Name) == false)
                            {
                                GMtxzRKBbB.Add(itemPI.Name, null);
                                GMtxzRKBbB[itemPI.Name] = IsUniform(SU9xRJuhMK[itemPI.Name]);
                            }
                        }

                        if (SU9xRJuhMK[itemPI.Name].ContainsKey(obj) == false)
                        {
                            SU9xRJuhMK[itemPI.Name].Add(obj, itemPI);
                            if (GMtxzRKBbB.ContainsKey(itemPI.Name) == false)
                                GMtxzRKBbB.Add(itemPI.Name, null);
                            if (GMtxzRKBbB[itemPI.Name] == null)
                                GMtxzRKBbB[itemPI.Name] = IsUniform(SU9xRJuhMK[itemPI.Name]);
                            else if (GMtxzRKBbB[itemPI.Name] == true)
                            {
                                var (_, Item2) = SU9xRJuhMK[itemPI.Name].ElementAt(0);
                                var Value1 = Item2.GetValue(SU9xRJuhMK[itemPI.Name].ElementAt(0).Key) as IComparable;

                                if (Value1 is not null)
                                {
                                    var (_, Item21) = SU9xRJuhMK[itemPI.Name].ElementAt(SU9xRJuhMK[itemPI.Name].Count - 1);
                                    var Value2 = Item21.GetValue(SU9xRJuhMK[itemPI.Name].ElementAt(SU9xRJuhMK[itemPI.Name].Count - 1).Key) as IComparable;

                                    // Only the first and the newly added object are compared.
                                    // Earlier objects already matched the first while the flag
                                    // stayed true, so this keeps the check linear. Once the flag
                                    // is false it is never rechecked, so a mismatch sticks.
                                    GMtxzRKBbB[itemPI.Name] = Value1.CompareTo((object)Value2) == 0;

                                    // Chart settings that cannot be edited together are dropped
                                    // from every map. The break skips hasCommon.Add, so the
                                    // property leaves the shared list and later objects never
                                    // match it.
                                    if (Value1 is Graphics.Objects.Properties.GPropChartConfig gpcc &&
                                        Value2 is Graphics.Objects.Properties.GPropChartConfig gpcc2 &&
                                        gpcc.IsCompatible(gpcc2) == false)
                                    {
                                        rj9FyLoZ0x.Remove(itemPI.Name);
                                        SU9xRJuhMK.Remove(itemPI.Name);
                                        QEyFH5EpIL.Remove(itemPI.Name);
                                        GMtxzRKBbB.Remove(itemPI.Name);
                                        JJcFV8SBlI.Remove(itemPI.Name);
                                        break;
                                    }
                                }
                            }
                        }
                        // The descriptor from l is kept, not this object's, so the list holds one
                        // stable descriptor per name.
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
