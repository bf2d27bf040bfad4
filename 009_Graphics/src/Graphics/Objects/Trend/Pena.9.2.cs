using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;

namespace Graphics.Objects.Trend;

public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler {
  #region IDisposable

  /// <summary>
  /// Runs at most once: a second call returns at once. With disposing false, only the flag is set
  /// and no other field is touched.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if(isDisposed) return;
    if(!disposing) {
      isDisposed = true;
      return;
    }

    // Each owned field is disposed or dropped, then nulled, so a later Dispose skips it.
    if(penBrush != null) {
      penBrush.Dispose();
      penBrush = null;
    }
    if(scaleRestriction != null) {
      scaleRestriction.Dispose();
      scaleRestriction = null;
    }
    if(dataSource != null) {
      dataSource = null;
    }
    if(labels != null) {
      // Slots are nulled before Clear and the list is then dropped.
      for(int i = 0; i < labels.Count; i++) labels[i] = null;
      labels.Clear();
      labels = null;
    }
    if(legendItems != null) {
      for(int i = 0; i < legendItems.Count; i++) legendItems[i] = null;
      legendItems.Clear();
      legendItems = null;
    }
    if(eventSource != null) {
      eventSource = null;
    }
    if(plotValue != null) {
      plotValue.Dispose();
      plotValue = null;
    }

    displayTag   = null;
    caption      = null;
    tagText      = null;
    description  = null;
    cachedMin    = null;
    cachedMax    = null;
    averageValue = null;
    viewport     = null;
    notes        = null;
    isDisposed   = true;
  }

  #endregion

  /// <summary>
  /// Shared comparer that orders properties by name.
  /// </summary>
  public static readonly IComparer<PropertyInfo> CompareByName = new PropertyNameComparer();

  private bool MatchesPenColor(PropertyInfo a) {
    // Compares the property value's text with the brush's text; this throws if either is null.
    return a.GetValue(this, null).ToString().Equals(penBrush.ToString());
  }

  private class PropertyNameComparer : IComparer<PropertyInfo> {
    public int Compare(PropertyInfo a, PropertyInfo b) {
      // A null on either side counts as equal.
      if(a == null || b == null) return 0;
      if(a == b) return 0;
      return a.Name.CompareTo(b.Name);
    }
  }

  public delegate void DataSourceChangedDelegate(DataSourceChangedArgs args);
}
#if false // repeat of DataSourceChangedArgs.cs
public class DataSourceChangedArgs
{
  public IPena                   pen;
  public LineGraph               graph;
  public bool                    isStarting;
}
#endif
