using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ConfigSuite;
using Kernel;
using Kernel.History;
using ScottPlot;
using Graphics.Objects.Properties;
using DynamicExpresso;
using System.Reflection;
using Newtonsoft.Json;

namespace Graphics.Objects.Trend
{
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
    {
        #region Pen changing related stuff
#if false // repeat of Pena.9.2.cs
        /// <summary>
        /// Handlers get the pen, its graph and a starting flag bundled in one argument object.
        /// </summary>
        public delegate void DataSourceChangedDelegate(DataSourceChangedArgs args);
#endif
        #endregion Pen changing related stuff

#if false // repeat of Pena.9.2.cs
        /// <summary>
        /// One shared instance serves every caller, since the comparer keeps no state.
        /// </summary>
        public static readonly IComparer<PropertyInfo> CompareByName = new PropertyNameComparer();
        private class PropertyNameComparer : IComparer<PropertyInfo>
        {
            public int Compare(PropertyInfo? a, PropertyInfo? b)
            {
                // A null on either side counts as equal, so nulls get no fixed place in a sort.
                if (a == null || b == null)
                {
                    return 0;
                }
                if (a == b)
                {
                    return 0;
                }
                else
                {
                    // string.CompareTo uses the current culture, so the order can differ between
                    // locales.
                    return a.Name.CompareTo(b.Name);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Once isDisposed is set, further calls do nothing.
            if (!this.isDisposed)
            {
                // With disposing false, only the flag is set and managed fields are left
                // untouched.
                if (disposing)
                {
                    if (this.penBrush != null)
                    {
                        this.penBrush.Dispose();
                        this.penBrush = null;
                    }
                    if (this.scaleRestriction != null)
                    {
                        this.scaleRestriction.Dispose();
                        this.scaleRestriction = null;
                    }
                    if (this.dataSource != null)
                    {
                        this.dataSource = null;
                    }
                    if (this.labels != null)
                    {
                        int i;
                        for (i = 0; i < this.labels.Count; i++)
                        {
                            // Each element is nulled, then the list is cleared and the field
                            // itself nulled, so later code must check labels for null.
                            this.labels[i] = null;
                        }
                        this.labels.Clear();
                        this.labels = null;
                    }
                    if (this.markerOptions != null)
                    {
                        int i;
                        for (i = 0; i < this.markerOptions.Count; i++)
                        {
                            this.markerOptions[i] = null;
                        }
                        this.markerOptions.Clear();
                        this.markerOptions = null;
                    }
                    if (this.tagEvent != null)
                    {
                        this.tagEvent = null;
                    }
                    if (this.plotValue != null)
                    {
                        this.plotValue.Dispose();
                        this.plotValue = null;
                    }
                    this.name = null;
                    this.notes = null;
                    this.tagName = null;
                    this.descriptionText = null;
                    this.minValue = null;
                    this.maxValue = null;
                    this.cursorValue = null;
                    this.viewport = null;
                    this.originalDescription = null;
                }
                // Set on both paths so that any later call returns at once.
                this.isDisposed = true;
            }
        }
#endif
    }
}
