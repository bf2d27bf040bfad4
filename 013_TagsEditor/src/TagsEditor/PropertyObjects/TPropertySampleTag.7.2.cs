/*
 * Validates the MinValue, MaxValue and InitialValue trio of a sample tag, checks whether a value
 * matches across several selected objects, and builds the editor reference and the property-grid
 * caption. Both range validators fetch the trio through GetPropertyByName, which looks in
 * notifiers first and falls back to changeNotifiers. The three equality helpers take the
 * dictionary's first entry as the baseline and compare every later entry against it through
 * IComparable. ApplyCommonEquality combines the equality flags of a common property's browsable
 * sub-properties and stores the result on that common property.
 */
using ConfigSuite.Internationalization;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Configuration;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.PropertyObjects;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        /// <summary>
        /// Checks a proposed int value c for property a against the other two bounds and writes a
        /// formatted message to e on failure. Any property other than MaxValue or MinValue is
        /// validated as the initial value. For example, with MinValue 0, MaxValue 100 and
        /// InitialValue 50, setting MaxValue to 40 fails the initial-value check, and setting
        /// InitialValue to 120 fails the range check.
        /// </summary>
        private bool ValidateIntRange(ValidatedPropEditInt a, int c, ref string e)
        {
            var initValueprop  = this.GetPropertyByName("InitialValue") as ValidatedPropEditInt;
            var maxValueprop   = this.GetPropertyByName("MaxValue") as ValidatedPropEditInt;
            var minValueprop   = this.GetPropertyByName("MinValue") as ValidatedPropEditInt;

            // If any of the three properties is missing or is not the int type, no check is
            // possible, so the edit is accepted and e is left untouched.
            if (minValueprop != null && maxValueprop != null && initValueprop != null)
            {
                // Reference comparison decides which bound is being edited; c is the value not yet
                // applied, while the other two are compared with their current values.
                if (a == maxValueprop)
                {
                    if (c < minValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MaxValueLessThanMinValue,
                            minValueprop.Value);
                        return false;
                    }

                    if (c < initValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MaxValueLessThanInitialValue,
                            initValueprop.Value);
                        return false;
                    }

                    
                    // e is cleared on success so that a message from an earlier failed attempt
                    // does not remain.
                    e = null;
                    return true;
                }

                if (a == minValueprop)
                {
                    if (c > maxValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MinValueGreaterThanMaxValue,
                            maxValueprop.Value);
                        return false;
                    }

                    if (c > initValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MinValueGreaterThanInitialValue,
                            initValueprop.Value);
                        return false;
                    }

                    e = null;
                    return true;
                }

                // The inclusive range is checked, so a value equal to either bound is accepted.
                if (c < minValueprop.Value ||
                    c > maxValueprop.Value)
                {
                    e = string.Format(
                        StringTable.Error_InitialValueOutOfRange,
                        minValueprop.Value,
                        maxValueprop.Value);
                    return false;
                }

                e = null;
                return true;
            }

            return true;
        }

        /// <summary>
        /// Works like ValidateIntRange for double properties, except that an empty nullable input
        /// is rejected before any lookup.
        /// </summary>
        private bool ValidateDoubleRange(ValidatedPropEditDouble a, double? c, ref string e)
        {
            if (!c.HasValue)
            {
                e = string.Format(StringTable.DoubleValidationRules_InvalidDouble, 1);
                return false;
            }

            var initValueprop = this.GetPropertyByName("InitialValue") as ValidatedPropEditDouble;
            var maxValueprop = this.GetPropertyByName("MaxValue") as ValidatedPropEditDouble;
            var minValueprop = this.GetPropertyByName("MinValue") as ValidatedPropEditDouble;

            // From here on c has a value, so the lifted comparisons with the double values act as
            // plain numeric comparisons.
            if (minValueprop != null && maxValueprop != null && initValueprop != null)
            {
                if (a == maxValueprop)
                {
                    if (c < minValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MaxValueLessThanMinValue,
                            minValueprop.Value);
                        return false;
                    }

                    if (c < initValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MaxValueLessThanInitialValue,
                            initValueprop.Value);
                        return false;
                    }


                    e = null;
                    return true;
                }

                if (a == minValueprop)
                {
                    if (c > maxValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MinValueGreaterThanMaxValue,
                            maxValueprop.Value);
                        return false;
                    }

                    if (c > initValueprop.Value)
                    {
                        e = string.Format(
                            StringTable.Error_MinValueGreaterThanInitialValue,
                            initValueprop.Value);
                        return false;
                    }

                    e = null;
                    return true;
                }

                if (c < minValueprop.Value ||
                    c > maxValueprop.Value)
                {
                    e = string.Format(
                        StringTable.Error_InitialValueOutOfRange,
                        minValueprop.Value,
                        maxValueprop.Value);
                    return false;
                }

                e = null;
                return true;
            }

            return true;
        }

        /// <summary>
        /// Finds the entry whose notifier is the same instance as a, searching notifiers before
        /// changeNotifiers.
        /// </summary>
        private KeyValuePair<string, INotifyPropertyChanged> FindEntryByValue(object a)
        {
            var key = notifiers.FirstOrDefault(it => it.Value == a);
            // When FirstOrDefault finds no match, it returns a default pair whose Key is null, and
            // that is what triggers the fallback. If neither collection matches, the caller also
            // gets a pair with a null Key and a null Value.
            if (key.Key == null)
            {
                key = changeNotifiers.FirstOrDefault(it => it.Value == a);
            }

            return key;
        }

        /// <summary>
        /// A name found in notifiers takes precedence over the same name in changeNotifiers.
        /// </summary>
        private INotifyPropertyChanged GetPropertyByName(string a)
        {
            if (notifiers.ContainsKey(a))
                return notifiers[a];

            return changeNotifiers[a];
        }

        /// <summary>
        /// Returns true when the value read through each descriptor from its owning object compares
        /// equal to the first entry's value; with zero or one entries it is trivially true.
        /// </summary>
        private bool AllDescriptorValuesEqual(Dictionary<object, PropertyDescriptor> a)
        {
            if (a.Count > 1)
            {
                // The baseline is taken in the dictionary's enumeration order, and the loop below
                // walks the remaining entries in that same order by index.
                var it = a.ElementAt(0).Value.GetValue(a.ElementAt(0).Key) as IComparable;

                for (var i = 1; i < a.Count; i++)
                {
                    var sampleTagtIt = a.ElementAt(i).Value.GetValue(a.ElementAt(i).Key) as IComparable;
                    if (it.CompareTo(sampleTagtIt) != 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Works like AllDescriptorValuesEqual, but reads the values with PropertyInfo reflection,
        /// passing no index arguments.
        /// </summary>
        private bool AllPropertyValuesEqual(Dictionary<object, PropertyInfo> a)
        {
            if (a.Count > 1)
            {
                var it = a.ElementAt(0).Value.GetValue(a.ElementAt(0).Key, null) as IComparable;

                for (var i = 1; i < a.Count; i++)
                {
                    var sampleTagtIt = a.ElementAt(i).Value.GetValue(a.ElementAt(i).Key, null) as IComparable;
                    if (it.CompareTo(sampleTagtIt) != 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Goes one level deeper: it reads each object's descriptor value, then reads the property
        /// named c from that value's runtime type and compares those results. The type is resolved
        /// per entry, so the entries may hold different concrete types as long as each has a
        /// property named c.
        /// </summary>
        private bool AllNamedValuesEqual(Dictionary<object, PropertyDescriptor> a, string c)
        {
            if (a.Count > 1)
            {
                var it = a.ElementAt(0).Value.GetValue(a.ElementAt(0).Key);
                var itP = it.GetType().GetProperty(c);
                var popVal = itP.GetValue(it, null);
                var v = popVal as IComparable;

                for (var i = 1; i < a.Count; i++)
                {
                    var sampleTagtIt = a.ElementAt(i).Value.GetValue(a.ElementAt(i).Key);
                    var sampleTagtItP = sampleTagtIt.GetType().GetProperty(c);
                    var sampTagArrpropW = sampleTagtItP.GetValue(sampleTagtIt, null);
                    var u = sampTagArrpropW as IComparable;

                    if (v.CompareTo(u) != 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Computes whether common property a is equal across the selection by ANDing the
        /// IsCommonPropertyEqual flags of its browsable sub-properties that are themselves
        /// ICommonTagProperty. Sub-properties of other types are ignored, and if none qualify the
        /// flag is set to true.
        /// </summary>
        private void ApplyCommonEquality(string a)
        {
            var commonPropertyDescriptors = commonProperties[a] as ICommonTagProperty;
            var isCommonPropertyEqual = true;

            if (commonPropertyDescriptors != null)
            {
                var propDescCollection = TypeDescriptor.GetProperties(
                    commonPropertyDescriptors.GetType(),
                    new Attribute[] { BrowsableAttribute.Yes });

                foreach (PropertyDescriptor prop in propDescCollection)
                {
                    var cpd = prop.GetValue(commonPropertyDescriptors) as ICommonTagProperty;
                    if (cpd != null)
                    {
                        isCommonPropertyEqual &= cpd.IsCommonPropertyEqual;

                        // The loop stops at the first false flag. For example, with sub-flags
                        // true, false, true, the loop ends after the second one and false is
                        // stored.
                        if (!isCommonPropertyEqual)
                            break;
                    }
                }

                commonPropertyDescriptors.IsCommonPropertyEqual = isCommonPropertyEqual;
            }
        }

        /// <summary>
        /// A single tag array takes precedence and yields its parent's name and the array's atomic
        /// name. Otherwise the first selected property's parent is used with the fixed "Common
        /// Properties" label. If neither is available, null is returned.
        /// </summary>
        public override EditorReference GetEditorReference()
        {
            if (m_oTagArray != null)
            {
                return new TagEditorReference(m_oTagArray.GetParent().Name, m_oTagArray.AtomicName, false);
            }

            if (Properties.Count > 0 && Properties[0] != null)
            {
                var itemObjct = Properties[0].TagObject as ITypeString;
                if (itemObjct != null)
                {
                    if (itemObjct.GetParent() != null)
                    {
                        return new TagEditorReference(itemObjct.GetParent().Name, "Common Properties", false);
                    }

                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the caption from the AtomicName of each selected tag. With five tags A to E it
        /// returns "A, B, C... ". Entries whose TagObject is null leave null slots, which
        /// string.Join writes as empty text, as in "A, , C".
        /// </summary>
        public override string PGName
        {
            get
            {
                if (Properties != null)
                {
                    var names = new string[Properties.Count];

                    for (var i = 0; i < Properties.Count; i++)
                    {
                        if (Properties[i].TagObject == null)
                            continue;

                        names[i] = ((ITypeString)Properties[i].TagObject).AtomicName;
                    }

                    // The check uses the array length, which equals Properties.Count, so null
                    // slots still count toward the limit of three names.
                    if (names.Length > 3)
                    {
                        return string.Join(", ", names[0], names[1], names[2]) + "... ";
                    }

                    return string.Join(", ", names);
                }

                return "";
            }
        }
    }
}
