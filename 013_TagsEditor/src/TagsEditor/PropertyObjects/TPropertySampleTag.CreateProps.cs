/*
 * Builds the property set shown for the selected tags by making a sample tag from the first
 * selection and reading its browsable properties into primaryProperties. Non-expandable values get
 * change and changing handlers, and ICommonTagProperty values are registered by name in
 * commonTagProperties. Before a registered editor changes, OnItemPropertyChanging pushes an undo
 * memento that holds a clone of that editor.
 */
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System;
using Editors.PropertyObjects;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using Memento;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using Kernel.Helpers;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        public void CreateCommomProps()
        {
            // Both dictionaries start empty on each build, and this is the only place in this
            // method where secondaryProperties changes.
            primaryProperties.Clear();
            secondaryProperties.Clear();

            // With no selection, both dictionaries stay empty and lastValue keeps its previous
            // object.
            if (SelectedItems.Count > 0)
            {
                ITypeString _sampleTagObject = null;
                // A clone keeps the first tag's current settings; otherwise a new tag is built
                // from its StringType.
                if (SelectedItems[0].TagObject is ICloneable)
                {
                    _sampleTagObject = ((ICloneable)(SelectedItems[0].TagObject)).Clone() as ITypeString;
                }
                else
                {
                    _sampleTagObject = new TagFactory().Create(((ITypeString)(SelectedItems[0].TagObject)).StringType) as ITypeString;
                }
                // The concrete type of the first selected item must have a constructor taking the
                // name, the sample tag and a bool.
                lastValue = (TProperty)Activator.CreateInstance(SelectedItems[0].GetType(), new object[] { PGName, _sampleTagObject, false });

                // The BrowsableAttribute(true) filter limits the loop to properties the grid would
                // display.
                foreach (PropertyDescriptor _prop in TypeDescriptor.GetProperties(lastValue.GetType(), new Attribute[] { new BrowsableAttribute(true) }))
                {
                    object o = _prop.GetValue(lastValue);
                    primaryProperties.Add(_prop.Name, o);

                    // Expandable-object values are still stored above but get no handlers and no
                    // undo tracking.
                    if (_prop.Attributes.OfType<ExpandableObjectAttribute>().ToList().Count == 0)
                    {
                        if (o is INotifyPropertyChanged)
                        {
                            (o as INotifyPropertyChanged).PropertyChanged += OnItemPropertyChanged;
                        }
                        if (o is INotifyPropertyChanging)
                        {
                            (o as INotifyPropertyChanging).PropertyChanging += OnItemPropertyChanging;
                        }
                        // commonTagProperties is not cleared above, so a repeated build replaces the
                        // editor under an existing key instead of adding a duplicate key.
                        if (o is ICommonTagProperty)
                        {
                            commonTagProperties[_prop.Name] = o as ICommonTagProperty;
                        }
                    }

                    // Every ICommonTagProperty except PropReadOnly is flagged as a sample
                    // property, expandable ones included.
                    if ((o is PropReadOnly) == false && o is ICommonTagProperty)
                    {
                        (o as ICommonTagProperty).IsSampleProperty = true;
                    }

                    if (o is ValidatedPropEditDouble)
                    {
                        // Matching uses Contains, so a property named, for example,
                        // "AlarmMinValue" gets Name "MinValue"; only the double editors for min
                        // and max accept null.
                        if (_prop.Name.Contains("MinValue"))
                        {
                            (o as ValidatedPropEditDouble).Name = "MinValue";
                            (o as ValidatedPropEditDouble).AcceptNullValue = true;
                        }
                        else if (_prop.Name.Contains("MaxValue"))
                        {
                            (o as ValidatedPropEditDouble).Name = "MaxValue";
                            (o as ValidatedPropEditDouble).AcceptNullValue = true;
                        }
                        else if (_prop.Name.Contains("InitialValue"))
                        {
                            (o as ValidatedPropEditDouble).Name = "InitialValue";
                        }
                    }
                    else if (o is ValidatedPropEditInt)
                    {
                        // Integer editors only get renamed here; none of them is set to accept
                        // null.
                        if (_prop.Name.Contains("MinValue"))
                        {
                            (o as ValidatedPropEditInt).Name = "MinValue";
                        }
                        else if (_prop.Name.Contains("MaxValue"))
                        {
                            (o as ValidatedPropEditInt).Name = "MaxValue";
                        }
                        else if (_prop.Name.Contains("InitialValue"))
                        {
                            (o as ValidatedPropEditInt).Name = "InitialValue";
                        }
                    }
                }
            }
        }

        private void OnItemPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Skipped while undo or redo is replaying, so applying a memento does not record a new
            // entry.
            if (!undoHistory.InUndoRedo)
            {
                // The index is the sender's position in the value order of commonTagProperties;
                // the memento stores it with the key, whether the editor is also in
                // secondaryProperties, a pre-change clone and IsCommonPropertyEqual.
                int index = commonTagProperties.Values.ToList().IndexOf(sender as ICommonTagProperty);
                undoHistory.Do(new TagPropertiesMemento.PropertyValueMemento(index, commonTagProperties.ElementAt(index).Key, secondaryProperties.Values.Contains(commonTagProperties.ElementAt(index).Value), ((ICloneable)commonTagProperties.ElementAt(index).Value).Clone(), commonTagProperties.ElementAt(index).Value.IsCommonPropertyEqual));
            }
        }
    }

}
