namespace TagsEditor.PropertyObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using Editors.PropertyObjects;
    using Kernel;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Tag;

    /// <summary>
    /// the property for tagvector single samples  
    /// </summary>
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region Methods

        /// <summary>
        /// Compare the value of the input with the other properties of InitialValue, MaxValue and MinValue.
        /// </summary>
        /// <param name="propEdit">The property editor that will work as a value source.</param>
        /// <param name="input">The value to be tested.</param>
        /// <param name="text">the error message to be displayed as a feedback.</param>
        /// <returns>True if the value is technically valid otherwise false.</returns>
        private bool ValidateIntRange(ValidatedPropEditInt propEdit, int input, ref string text)
        {
            ValidatedPropEditInt hold = this.fetchPropEditInt("InitialValue") as ValidatedPropEditInt;
            ValidatedPropEditInt upper = this.fetchPropEditInt("MaxValue") as ValidatedPropEditInt;
            ValidatedPropEditInt lower = this.fetchPropEditInt("MinValue") as ValidatedPropEditInt;

            // If any of the three editors is missing or is not a ValidatedPropEditInt, the input
            // is accepted and text is left unchanged.
            if (upper != null && lower != null && hold != null)
            {
                // The role of the input is decided by which editor instance it came from. Any
                // editor other than MaxValue or MinValue is checked as the initial value.
                if (propEdit == upper)
                {
                    // The minimum is checked before the initial value, so with Min 0, Initial 50
                    // and a new Max of -5 only the minimum message is shown. A new Max of 40 gets
                    // the initial value message.
                    if (input < lower.Value)
                    {
                        text = string.Format(StringTable.Error_MaxValueLessThanMinValue, lower.Value);
                        return false;
                    }

                    if (input < hold.Value)
                    {
                        text = string.Format(StringTable.Error_MaxValueLessThanInitialValue, hold.Value);
                        return false;
                    }

                    text = null;
                    return true;
                }

                if (propEdit == lower)
                {
                    if (input > upper.Value)
                    {
                        text = string.Format(StringTable.Error_MinValueGreaterThanMaxValue, upper.Value);
                        return false;
                    }

                    if (input > hold.Value)
                    {
                        text = string.Format(StringTable.Error_MinValueGreaterThanInitialValue, hold.Value);
                        return false;
                    }

                    text = null;
                    return true;
                }

                // Both bounds are inclusive: with Min 0 and Max 100, an initial value of 0 or 100
                // passes and 101 fails.
                if (input < lower.Value || input > upper.Value)
                {
                    text = string.Format(StringTable.Error_InitialValueOutOfRange, lower.Value, upper.Value);
                    return false;
                }

                text = null;
                return true;
            }

            return true;
        }

        /// <summary>
        /// Compare the value of the input with the other properties of InitialValue, MaxValue and MinValue.
        /// A missing input is reported as an invalid double.
        /// All comparison is calculated on double type.
        /// </summary>
        /// <param name="propEdit">The property editor that will work as a value source.</param>
        /// <param name="input">The value to be tested.</param>
        /// <param name="text">the error message to be displayed as a feedback.</param>
        /// <returns>True if the value is technically valid otherwise false.</returns>
        private bool ValidateDoubleRange(ValidatedPropEditDouble propEdit, double? input, ref string text)
        {
            // A missing value is rejected before the editors are looked up, so the comparisons
            // below always work on a present value.
            if (input.HasValue == false)
            {
                text = string.Format(StringTable.DoubleValidationRules_InvalidDouble, 1);
                return false;
            }

            ValidatedPropEditDouble hold = this.fetchPropEditInt("InitialValue") as ValidatedPropEditDouble;
            ValidatedPropEditDouble upper = this.fetchPropEditInt("MaxValue") as ValidatedPropEditDouble;
            ValidatedPropEditDouble lower = this.fetchPropEditInt("MinValue") as ValidatedPropEditDouble;

            // As in the integer check, if any of the three editors is missing or is not a
            // ValidatedPropEditDouble, the value is accepted and text is left unchanged.
            if (upper != null && lower != null && hold != null)
            {
                if (propEdit == upper)
                {
                    if (input < lower.Value)
                    {
                        text = string.Format(StringTable.Error_MaxValueLessThanMinValue, lower.Value);
                        return false;
                    }

                    if (input < hold.Value)
                    {
                        text = string.Format(StringTable.Error_MaxValueLessThanInitialValue, hold.Value);
                        return false;
                    }

                    text = null;
                    return true;
                }

                if (propEdit == lower)
                {
                    if (input > upper.Value)
                    {
                        text = string.Format(StringTable.Error_MinValueGreaterThanMaxValue, upper.Value);
                        return false;
                    }

                    if (input > hold.Value)
                    {
                        text = string.Format(StringTable.Error_MinValueGreaterThanInitialValue, hold.Value);
                        return false;
                    }

                    text = null;
                    return true;
                }

                if (input < lower.Value || input > upper.Value)
                {
                    text = string.Format(StringTable.Error_InitialValueOutOfRange, lower.Value, upper.Value);
                    return false;
                }

                text = null;
                return true;
            }

            return true;
        }

        /// <summary>
        /// Fetches a dictionary item based on a key.
        /// </summary>
        /// <param name="propName">The name of the dictionary key to be fetched.</param>
        /// <returns>Returns an empty pair if a key doesn't exist otherwise the looked for item.</returns>
        private KeyValuePair<string, INotifyPropertyChanged> FindEditorForTag(object propName)
        {
            var valueCombo = this.ChangeNotifiers.FirstOrDefault(kv => kv.Key == propName.ToString());

            // A default pair has a null Key, which is the "not found" signal, so PropertyNotifiers
            // is searched only after ChangeNotifiers yields nothing. If both miss, the default
            // pair is returned.
            if (valueCombo.Key == null)
            {
                valueCombo = this.PropertyNotifiers.FirstOrDefault(kv => kv.Key == propName.ToString());
            }

            return valueCombo;
        }

        /// <summary>
        /// Fetches the value of a dictionary item based on a key.
        /// </summary>
        /// <param name="propName">The name of the dictionary key to be fetched.</param>
        /// <returns>The looked for item.</returns>
        private INotifyPropertyChanged fetchPropEditInt(string propName)
        {
            // ChangeNotifiers is searched before PropertyNotifiers, so a name held in both
            // resolves to the change notifier. A name in neither makes the indexer throw
            // KeyNotFoundException. The same lookup serves the double editors as well.
            return this.ChangeNotifiers.ContainsKey(propName) ? this.ChangeNotifiers[propName] : this.PropertyNotifiers[propName];
        }

        /// <summary>
        /// Helper method to determine if a list of objects' common properties've got the same values. 
        /// </summary>
        /// <param name="tagObjects">The tags that is subject to comparisons.</param>
        /// <returns>True if they do, otherwise false.</returns>
        private Boolean AllDescriptorValuesEqual(Dictionary<object, PropertyDescriptor> tagObjects)
        {
            // With zero or one entries there is nothing to compare, so the result is true.
            if (tagObjects.Count > 1)
            {
                // Every value is compared with the first entry's value, taken in the dictionary's
                // enumeration order. That first value must be non-null and implement IComparable.
                IComparable val1 = tagObjects.ElementAt(0).Value.GetValue(tagObjects.ElementAt(0).Key) as IComparable;

                for (int i = 1; i < tagObjects.Count; i++)
                {
                    IComparable val2 = tagObjects.ElementAt(i).Value.GetValue(tagObjects.ElementAt(i).Key) as IComparable;

                    if (val1.CompareTo(val2) != 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Helper method to determine if a list of objects' common properties've got the same values. 
        /// </summary>
        /// <param name="tagObjects">The tags that is subject to comparisons.</param>
        /// <returns>True if they do, otherwise false.</returns>
        private Boolean AllPropertyInfoValuesEqual(Dictionary<object, PropertyInfo> tagObjects)
        {
            if (tagObjects.Count > 1)
            {
                IComparable val1 = tagObjects.ElementAt(0).Value.GetValue(tagObjects.ElementAt(0).Key, null) as IComparable;

                for (int i = 1; i < tagObjects.Count; i++)
                {
                    IComparable val2 = tagObjects.ElementAt(i).Value.GetValue(tagObjects.ElementAt(i).Key, null) as IComparable;

                    if (val1.CompareTo(val2) != 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Helper method to determine if a list of objects' common properties've got the same values. 
        /// </summary>
        /// <param name="tagObjects">The tags that is subject to comparisons.</param>
        /// <param name="tProperty">The name of the property that is subject to comparisons.</param>
        /// <returns>True if they do, otherwise false.</returns>
        private Boolean AllNamedValuesEqual(Dictionary<object, PropertyDescriptor> tagObjects, string tProperty)
        {
            if (tagObjects.Count > 1)
            {
                object val0 = tagObjects.ElementAt(0).Value.GetValue(tagObjects.ElementAt(0).Key);
                // The descriptor yields an object, and the named property is then read from that
                // object's runtime type. That property must exist on every value.
                IComparable val1 = val0.GetType().GetProperty(tProperty).GetValue(val0, null) as IComparable;

                for (int i = 1; i < tagObjects.Count; i++)
                {
                    var valX = tagObjects.ElementAt(i).Value.GetValue(tagObjects.ElementAt(i).Key);
                    IComparable val2 = valX.GetType().GetProperty(tProperty).GetValue(valX, null) as IComparable;

                    if (val1.CompareTo(val2) != 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void RefreshCommonProperties(string propertyName)
        {
            ICommonTagProperty one = this.propertyNotifiers[propertyName] as ICommonTagProperty;

            if (one != null)
            {
                PropertyDescriptorCollection itemProperties = TypeDescriptor.GetProperties(one.GetType(), new Attribute[] { BrowsableAttribute.Yes });
                var equal = true;

                foreach (PropertyDescriptor propertyDescriptor in itemProperties)
                {
                    var properties = propertyDescriptor.GetValue(one) as ICommonTagProperty;

                    if (properties != null)
                    {
                        // Only browsable properties whose values are themselves ICommonTagProperty
                        // count toward the result. All others are ignored.
                        equal &= properties.IsCommonPropertyEqual;

                        // One unequal child is enough to make the whole entry unequal, so the scan
                        // stops there.
                        if (equal == false)
                        {
                            break;
                        }
                    }
                }

                one.IsCommonPropertyEqual = equal;
            }
        }

        /// <summary>
        /// Gets the reference of the editor to open for the selected tags.
        /// </summary>
        /// <returns>The editor reference, or null if none can be determined.</returns>
        public override EditorReference GetEditorReference()
        {
            if (this.m_oTagArray == null)
            {
                TProperty common = null;

                if (this.Properties.Count > 0)
                {
                    common = this.Properties[0];
                }

                if (common == null)
                {
                    return null;
                }

                // Without m_oTagArray, the first selected property's tag stands in for the whole
                // selection. Null is returned if that tag is not an ITypeString or has no parent.
                ITypeString node = common.TagObject as ITypeString;

                if (node != null)
                {
                    if (node.GetParent() != null)
                    {
                        return new TagEditorReference(node.GetParent().Name, "Common Properties", false);
                    }
                }

                return null;
            }

            // The parent of m_oTagArray must not be null here.
            return new TagEditorReference(this.m_oTagArray.GetParent().Name, this.m_oTagArray.AtomicName, false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the names of the selected tags as a compiled list, separated by commas.
        /// </summary>
        public override string PGName
        {
            get
            {
                if (this.Properties != null)
                {
                    // The array has one slot for every property. Slots whose TagObject is null
                    // stay null and show up as empty segments between commas.
                    string[] strNames = new string[this.Properties.Count];

                    for (int i = 0; i < this.Properties.Count; i++)
                    {
                        if (this.Properties[i].TagObject == null)
                        {
                            continue;
                        }

                        // Every non-null TagObject must be an ITypeString, or the cast throws.
                        strNames[i] = ((ITypeString)this.Properties[i].TagObject).AtomicName;
                    }

                    // With five names A to E, the result is "A, B, C... ". With exactly three, it
                    // is "A, B, C".
                    if (strNames.Length > 3)
                    {
                        return strNames[0] + ", " + strNames[1] + ", " + strNames[2] + "... ";
                    }
                    else
                    {
                        return string.Join(", ", strNames);
                    }
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
