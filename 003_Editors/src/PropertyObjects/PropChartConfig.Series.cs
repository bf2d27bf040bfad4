/*
 * Keeps a chart configuration's change tracking in step with its series collection and pie colors.
 * When series are added, the collection handler hooks each series' property-changed,
 * property-changing and screen-tag callbacks into this object, and unhooks them on removal, so
 * edits inside a series surface as changes to "Series". SetSeries replaces the collection contents
 * only when they differ item by item. Several handlers ignore notifications during undo/redo,
 * category removal, or for ShowTagPicker.
 */
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {
        #region events
        private void series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change is recorded for every collection action, including Replace, Move and Reset,
            // though only Add and Remove alter the registrations below.
            SetChanged("Series");

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                #region REGISTERS
                // Added items may be single Serie objects or a List<Serie> handled below; items of
                // any other type get no hooks.
                if (e.NewItems.Count > 0)
                {
                    System.Collections.IEnumerator myEnumerator = e.NewItems.GetEnumerator();
                    while (myEnumerator.MoveNext())
                    {
                        object o = myEnumerator.Current;
                        if (o is Serie)
                        {
                            (o as Serie).RegisterOnPropertyChanged(serie_PropertyChanged);
                            (o as Serie).RegisterOnPropertyChanging(serie_PropertyChanging);
                            (o as Serie).RegisterGetScreenTags(serie_GetScreenTags);
                        }
                        else if (o is System.Collections.Generic.List<Serie>)
                        {
                            // A list added as one item has each of its series hooked individually.
                            foreach (Serie el in o as System.Collections.Generic.List<Serie>)
                            {
                                el.RegisterOnPropertyChanged(serie_PropertyChanged);
                                el.RegisterOnPropertyChanging(serie_PropertyChanging);
                                el.RegisterGetScreenTags(serie_GetScreenTags);
                            }
                        }

                    }
                }
                #endregion
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                #region UNREGISTERS
                // Each old item is cast to Serie before unhooking, and null entries are skipped.
                if (e.OldItems.Count > 0)
                {
                    System.Collections.IEnumerator myEnumerator = e.OldItems.GetEnumerator();
                    while (myEnumerator.MoveNext())
                    {
                        Serie s = (Serie)myEnumerator.Current;
                        if (s == null) continue;
                        s.UnregisterOnPropertyChanged(serie_PropertyChanged);
                        s.UnregisterOnPropertyChanging(serie_PropertyChanging);
                        s.UnregisterRegisterGetScreenTags(serie_GetScreenTags);
                    }
                }
                #endregion
            }
        }

        private void series_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Changing is signalled only outside undo/redo and while isGood holds.
            if (!InUndoRedo)
            {
                if (isGood)
                    SetChanging("Series");
            }
        }
        public void SetSeries(PHIObservableCollectionWpf<Serie> collection)
        {
            // Equal contents mean no notifications and no copy; two collections of three series
            // whose pairs each compare to 0 leave Series untouched.
            if (!IsSeriesEquals(collection))
            {
               
                // SetChanging is skipped during category removal or undo/redo, but SetChanged
                // below still runs.
                if (!RemovingChangingCategory && !InUndoRedo)
                {
                    SetChanging("Series");
                }
                Series.SetCollection(collection);
                SetChanged("Series");
            }
        }
        public bool IsSeriesEquals(PHIObservableCollectionWpf<Serie> oFiels)
        {
            // A null on either side counts as unequal, so SetSeries then goes ahead with
            // SetCollection.
            if (oFiels == null || Series == null)
                return false;
            if (oFiels.Count != Series.Count)
                return false;
            for (int i = 0; i < oFiels.Count; i++)
            {
                // Comparison is positional, so the same series in a different order count as
                // unequal.
                if (oFiels[i].CompareTo(Series[i]) != 0)
                    return false;
            }
            return true;
        }
 private void serie_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (RemovingChangingCategory)
                return;
            if (InUndoRedo)
                return;
            // Toggling the tag picker does not mark the configuration as changed.
            if (e.PropertyName == "ShowTagPicker") return;
            SetChanged("Series");
        }

        private void serie_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Unlike serie_PropertyChanged, this does not check undo/redo or category removal.
            if (e.PropertyName == "ShowTagPicker") return;
            SetChanging("Series");
        }

        private Dictionary<string, string> serie_GetScreenTags()
        {
            // Every registered series gets its screen tag map from this container's
            // item_getScreenTag.
            return item_getScreenTag();
        }

        private void pieColors_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The same ShowTagPicker filter applies to pie colors, reported under "PieColors".
            if (e.PropertyName == "ShowTagPicker") return;
            SetChanged("PieColors");
        }
        private void pieColors_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "ShowTagPicker") return;
            SetChanging("PieColors");
        }
        #endregion //events
    }
}
