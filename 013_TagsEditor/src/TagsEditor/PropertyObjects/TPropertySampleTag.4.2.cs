/*
 * Builds one sample tag property object that stands for the current selection in the property
 * grid, and records undo entries when its shared properties are about to change. CreateCommomProps
 * takes the first selected tag, either cloning it or making a fresh one of the same string type.
 * It wraps that tag in a new property object and walks the wrapper's browsable properties to cache
 * their values, hook change events and collect the ones implementing ICommonTagProperty.
 * OnCommonPropertyChanging only receives events from objects hooked up there. It looks the sender
 * up in that collection and pushes a PropertyChangeRecord onto undoHistory unless an undo or redo
 * is running.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Commands;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Extensions;
using Kernel.Helpers;
using Kernel.Tag;
using Memento;
using Microsoft.Win32;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using Tags2013.DAControl;
using Tags2013.view;
using WPFHelpers;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        /// <summary>
        /// Returns the sample object built by CreateCommomProps. An empty selection leaves it
        /// unchanged, since lastValue is only assigned in the non-empty branch.
        /// </summary>
        public object CommonObject
        {
            get { return lastValue; }
        }


        /// <summary>
        /// function to create all fields to propertygrid
        /// </summary>
        public void CreateCommomProps()
        {
            // The caches are cleared so a rebuild for a new selection never keeps values from the
            // previous one.
            enabledSourceValues.Clear();
            errorSourceValues.Clear();
            commonTagProperties.Clear();

            if (SelectedItems.Count > 0)
            {

                // Cloning keeps the first tag's settings. Tags that are not ICloneable are rebuilt
                // through TagFactory from their StringType, so the sample then starts as a fresh
                // tag of that type rather than a copy.
                Kernel.Tag.ITypeString t = null;
                if (SelectedItems[0].TagObject is ICloneable)
                {
                    t = ((ICloneable)(SelectedItems[0].TagObject)).Clone() as ITypeString;

                }
                else
                {
                    t = new TagFactory().Create(((ITypeString)SelectedItems[0].TagObject).StringType) as ITypeString;

                }

                // The wrapper has the same runtime type as the first selected item and receives
                // PGName, the copied tag and false, so the grid shows the same properties as the
                // selection.
                lastValue = (TProperty)Activator.CreateInstance(SelectedItems[0].GetType(), PGName, t, false);

                // Only browsable properties are read. Each value is stored under its property name
                // in enabledSourceValues, whose Add throws on a repeated name.
                foreach (System.ComponentModel.PropertyDescriptor item in System.ComponentModel.TypeDescriptor.GetProperties(lastValue.GetType(), new System.Attribute[] { System.ComponentModel.BrowsableAttribute.Yes }))
                {
                    object o = item.GetValue(lastValue);
                    enabledSourceValues.Add(item.Name, o);

                    // Expandable properties are cached but neither hooked to change events nor
                    // collected as common properties.
                    if (item.Attributes.OfType<ExpandableObjectAttribute>().Count() == 0)
                    {
                        if (o is INotifyPropertyChanged)
                        {
                            ((INotifyPropertyChanged)o).PropertyChanged += HandleSourcePropertyChanged;


                        }

                        if (o is INotifyPropertyChanging)
                        {
                            ((INotifyPropertyChanging)o).PropertyChanging += OnCommonPropertyChanging;
                        }

                        // The ContainsKey check keeps the first value registered under a name.
                        if (!commonTagProperties.ContainsKey(item.Name))
                        {//if it is a common property
                            if (o is ICommonTagProperty)
                            {

                                commonTagProperties.Add(item.Name, o as ICommonTagProperty);

                            }
                        }
                    }


                    // Every ICommonTagProperty except PropReadOnly is flagged as a sample
                    // property, including expandable ones.
                    if (!(o is PropReadOnly) && o is ICommonTagProperty)
                    {
                        ((ICommonTagProperty)o).IsSampleProperty = true;
                    }


                    //change accept null
                    if (o is ValidatedPropEditDouble)
                    {
                        // Editors are renamed by substring, so a property such as "ScaledMinValue"
                        // gets the name "MinValue". When a name holds more than one match, the
                        // order of the checks decides. Only the double MinValue and MaxValue
                        // editors accept null; the int editors are just renamed.
                        if (item.Name.Contains("MinValue"))
                        {
                            ((ValidatedPropEditDouble)o).Name = "MinValue";
                            ((ValidatedPropEditDouble)o).AcceptNullValue = true;
                        }
                        else if (item.Name.Contains("MaxValue"))
                        {
                            ((ValidatedPropEditDouble)o).Name = "MaxValue";
                            ((ValidatedPropEditDouble)o).AcceptNullValue = true;
                        }
                        else if (item.Name.Contains("InitialValue"))
                        {
                            ((ValidatedPropEditDouble)o).Name = "InitialValue";
                        }
                    }
                    else if (o is ValidatedPropEditInt)
                    {
                        if (item.Name.Contains("MinValue"))
                        {
                            ((ValidatedPropEditInt)o).Name = "MinValue";
                        }
                        else if (item.Name.Contains("MaxValue")) ((ValidatedPropEditInt)o).Name = "MaxValue";
                        else if (item.Name.Contains("InitialValue")) ((ValidatedPropEditInt)o).Name = "InitialValue";
                    }


                }

            }
        }




        /// <summary>
        /// function to register commands to redo
        /// </summary>
        private void OnCommonPropertyChanging(object sender, PropertyChangingEventArgs e)
        {

            // Skipping during undo or redo stops replayed changes from being recorded again as new
            // history entries.
            if (!undoHistory.InUndoRedo)
            {
                // The index is the sender's position in the dictionary's enumeration. ElementAt
                // walks the same order, so it returns the same entry together with its key.
                int index = commonTagProperties.Values.ToList().IndexOf(sender as ICommonTagProperty);

                KeyValuePair<string, ICommonTagProperty> objeto = commonTagProperties.ElementAt(index);

                // Because this runs on PropertyChanging, the clone captures the value before the
                // change. The record also stores whether that value appears among
                // errorSourceValues, along with its IsCommonPropertyEqual state.
                PropertyChangeRecord momento = new PropertyChangeRecord(index, objeto.Key, errorSourceValues.Values.Contains(objeto.Value), ((ICloneable)objeto.Value).Clone(), objeto.Value.IsCommonPropertyEqual);

                undoHistory.Do(momento);

            }


        }
    }
}
