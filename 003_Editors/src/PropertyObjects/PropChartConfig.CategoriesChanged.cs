/*
 * Keeps every chart series in step with the chart's category list by adding or removing matching
 * category and data entries in each Serie. A category's InitialHeader is read as a tag expression.
 * What it resolves to (a single tag, a vector of tags, or a tag manager's flat tag set) is
 * expanded into one entry per tag. RemovingChangingCategory is set to true and
 * categoriesSynchronized to false while an update runs, and both are restored afterwards. Each
 * Serie holds CategoryValues and DataValues as parallel lists, so both are always changed at the
 * same index.
 */
using System;
using System.Linq;
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.Collections;
using System.Collections.Generic;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, System.ComponentModel.IDataErrorInfo, IScreenTagProperty
    {
        /// <summary>
        /// Handles every change to Categories, but only Remove and Add reach the series. Each of
        /// those uses just the first item of the change to decide what to add or remove.
        /// </summary>
        private void Categories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This runs before the switch, so Replace, Move and Reset also mark Categories as
            // changed.
            SetChanged("Categories");
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    if (e.OldItems.Count > 0)
                    {
                        // These flags are only toggled when the event carries at least one old
                        // item.
                        RemovingChangingCategory = true;
                        categoriesSynchronized = false;
                        ChartValue oldValue = e.OldItems[0] as ChartValue;
                        if (oldValue != null)
                        {
                            // Every '@' is stripped and a single one is prefixed, so "Temp" and
                            // "@Temp" both give the expression "@Temp".
                            GeneralTagEnumerator tags = new GeneralTagEnumerator("@" + oldValue.InitialHeader.Replace("@", ""), null);
                            // Only the first token is checked. If it fails to parse, removal falls
                            // back to matching the raw header in the else branch below.
                            if (tags.MoveNext() && tags.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                            {
                                ITypeString t = tags.FindTag(tags.Current);
                                if (t is ITag)
                                {
                                    foreach (Serie ser in this.Series)
                                    {
                                        // The tag name's second '/' segment is the match key, so
                                        // the name must contain a '/'. For "Plant/Temp" the key is
                                        // "Temp", which by Contains matches a category header
                                        // "\"Temp\"". Only the first match in each series is
                                        // removed.
                                        int i = ser.CategoryValues.IndexOf(ser.CategoryValues.FirstOrDefault(x => x.Header.Contains(((ITag)t).Name.ValueString.Split('/')[1])));
                                        if (i > -1)
                                        {
                                            // Removing the same index from both lists keeps
                                            // CategoryValues and DataValues aligned.
                                            ser.CategoryValues.RemoveAt(i);
                                            ser.DataValues.RemoveAt(i);
                                            // Each changed series is refreshed right after its own
                                            // removal.
                                            UpdateSerie(ser);
                                        }
                                    }
                                }
                                else if (t is AbstractVector)
                                {
                                    AbstractVector v = t as AbstractVector;
                                    // Reset restarts the vector from its first element. Elements
                                    // that are not ITag are skipped.
                                    v.Reset();
                                    while (v.MoveNext())
                                    {
                                        object item = v.Current;
                                        if (item is ITag temp)
                                        {
                                            foreach (Serie ser in this.Series)
                                            {
                                                int i = ser.CategoryValues.IndexOf(ser.CategoryValues.FirstOrDefault(x => x.Header.Contains(temp.Name.ValueString.Split('/')[1])));
                                                if (i > -1)
                                                {
                                                    ser.CategoryValues.RemoveAt(i);
                                                    ser.DataValues.RemoveAt(i);
                                                    UpdateSerie(ser);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (t is TagManager)
                                {
                                    // The using block disposes the FlatTags enumerator even if the
                                    // loop exits early.
                                    using (IEnumerator<ITag> setEnumerator = (t as TagManager).FlatTags.GetEnumerator())
                                    {
                                        while (setEnumerator.MoveNext())
                                        {
                                            ITag ts = setEnumerator.Current;
                                            string newstr1 = ts.Name.ValueString.Split('/')[1];
                                            foreach (Serie ser in this.Series)
                                            {
                                                int i = ser.CategoryValues.IndexOf(ser.CategoryValues.FirstOrDefault(x => x.Header.Contains(newstr1)));
                                                if (i > -1)
                                                {
                                                    ser.CategoryValues.RemoveAt(i);
                                                    ser.DataValues.RemoveAt(i);
                                                    UpdateSerie(ser);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (Serie ser in this.Series)
                                {
                                    // The fallback matches on the category's current Header rather
                                    // than on a resolved tag name.
                                    int i = ser.CategoryValues.IndexOf(ser.CategoryValues.FirstOrDefault(x => x.Header.Contains(oldValue.Header)));
                                    if (i > -1)
                                    {
                                        ser.CategoryValues.RemoveAt(i);
                                        ser.DataValues.RemoveAt(i);
                                        UpdateSerie(ser);
                                    }
                                }
                            }
                            // Series is marked changed whenever a ChartValue was removed, whether
                            // or not any entry matched.
                            SetChanged("Series");
                            tags.Dispose();
                        }
                        // The flags are restored even when the removed item was not a ChartValue.
                        categoriesSynchronized = true;
                        RemovingChangingCategory = false;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count > 0)
                    {
                        // Every new item gets the handlers, not just the first one that drives the
                        // series update.
                        foreach (ChartValue value in e.NewItems)
                        {
                            if (value != null)
                            {
                                value.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(Category_PropertyChanged));
                                // The changing event is wired to this class's PropertyChanged
                                // method, not to Category_PropertyChanged.
                                value.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(PropertyChanged));
                            }
                        }
                        RemovingChangingCategory = true;
                        categoriesSynchronized = false;
                        // Only the first new item is expanded into series entries. Any further
                        // items are subscribed but add nothing to the series.
                        ChartValue newValue = e.NewItems[0] as ChartValue;
                        if (newValue != null)
                        {
                            GeneralTagEnumerator tags = new GeneralTagEnumerator("@" + newValue.InitialHeader.Replace("@", ""), null);
                            // Unlike Remove, there is no fallback here: if the expression does not
                            // parse or resolve, the series stay unchanged.
                            if (tags.MoveNext() && tags.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                            {
                                ITypeString t = tags.FindTag(tags.Current);
                                if (t is ITag)
                                {
                                    foreach (Serie s in this.Series)
                                    {
                                        string newstr = ((ITag)t).Name.ValueString.Split('/')[1];
                                        // For a tag named "Plant/Temp", each series gets the
                                        // category "\"Temp\"" and the data value "Temp". Appending
                                        // both keeps their indices aligned with the removal logic
                                        // above.
                                        s.CategoryValues.Add(new ChartValue("\"" + newstr + "\""));
                                        s.DataValues.Add(new ChartValue(newstr));
                                    }
                                }
                                else if (t is AbstractVector)
                                {
                                    AbstractVector v = t as AbstractVector;
                                    // Every ITag in the vector adds one category and one data
                                    // value to each series, in vector order.
                                    v.Reset();
                                    while (v.MoveNext())
                                    {
                                        object item = v.Current;
                                        if (item is ITag temp)
                                        {
                                            foreach (Serie s in this.Series)
                                            {
                                                string newstr = temp.Name.ValueString.Split('/')[1];
                                                s.CategoryValues.Add(new ChartValue("\"" + newstr + "\""));
                                                s.DataValues.Add(new ChartValue(newstr));
                                            }
                                        }
                                    }
                                }
                                else if (t is TagManager)
                                {
                                    // Each flattened tag of the manager adds its own pair to every
                                    // series.
                                    using (IEnumerator<ITag> setEnumerator = (t as TagManager).FlatTags.GetEnumerator())
                                    {
                                        while (setEnumerator.MoveNext())
                                        {
                                            ITag ts = setEnumerator.Current;
                                            foreach (Serie s in this.Series)
                                            {
                                                string newstr = ts.Name.ValueString.Split('/')[1];
                                                s.CategoryValues.Add(new ChartValue("\"" + newstr + "\""));
                                                s.DataValues.Add(new ChartValue(newstr));
                                            }
                                        }
                                    }
                                }
                            }
                            // The enumerator is disposed only after a ChartValue was processed.
                            // Tags are disposed after any resolution path.
                            tags.Dispose();
                        }
                        categoriesSynchronized = true;
                        RemovingChangingCategory = false;
                    }
                    break;
                // Replace, Move and Reset leave the series untouched.
                default:
                    break;
            }
        }
    }
}
