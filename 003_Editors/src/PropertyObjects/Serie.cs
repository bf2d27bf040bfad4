/*
 * Holds one chart series, with a name, a brush, category entries and data entries, and saves it
 * through DataContract serialization. Assigning Values splits semicolon-separated text into
 * ChartValue entries and checks each token: "@" tokens as tag names, "#" tokens against screen
 * tags from a registered callback, and the rest as numbers. The messages go to Error, which the
 * IDataErrorInfo indexer returns for "Values". Setters raise PropertyChanging before a change and
 * PropertyChanged after it, but skip PropertyChanging while InUndoRedo or RemovingChangingCategory
 * is set. Dispose detaches the handlers from both collections and their entries and disposes each
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects;

[DataContract(Name = "Serie")]
public partial class Serie : INotifyPropertyChanged, INotifyPropertyChanging, IComparable, ICloneable, IDisposable, IDataErrorInfo
{
    /// <summary>
    /// Serialized as "NameSerie". The getter turns null into "", and Dispose sets it back to null.
    /// </summary>
    [DataMember(Name = "NameSerie")] private string _SerieName = "";
    
    /// <summary>
    /// DataContractSerializer runs no field initializers, so after loading this can be null; the
    /// Color getter puts black back.
    /// </summary>
    [DataMember(Name = "Color")] private Brush _Color = Brushes.Black;

    /// <summary>
    /// Category entries. OnDeserialized creates an empty collection when none was stored.
    /// </summary>
    [DataMember(Name = "CategoryValues")] private PHIObservableCollectionWpf<ChartValue> _CategoriesValues = new PHIObservableCollectionWpf<ChartValue>();

    /// <summary>
    /// Entries parsed from Values, one per semicolon-separated token, including tokens that failed
    /// their check.
    /// </summary>
    [DataMember(Name = "DataValues")] private PHIObservableCollectionWpf<ChartValue> _DatavaluesCollection = new PHIObservableCollectionWpf<ChartValue>();

    /// <summary>
    /// Raw text last given to Values, stored untrimmed. OnDeserialized rebuilds it from the entry
    /// headers when it is missing.
    /// </summary>
    [DataMember(Name = "Values")] private string _DataValues = "";

    /// <summary>
    /// Messages from the Values check, one per line with no trailing newline. This field is
    /// serialized, unlike _errorSerie.
    /// </summary>
    [DataMember(Name = "Error")] protected string error = string.Empty;

    /// <summary>
    /// Set by the NameSerie check. It holds at most one message, because that loop stops at the
    /// first failing token.
    /// </summary>
    private string _errorSerie = "";

    /// <summary>
    /// Set by callers. While it is true, the setters of NameSerie, Color, DataValues and
    /// CategoryValues, and the entry listeners, raise no PropertyChanging.
    /// </summary>
    private bool _removingChangingCategory;

    private bool _inDoundoRedo;

    private bool _disposed;

    /// <summary>
    /// Called by GetScreenTags to get the screen tag names that "#" tokens are checked against.
    /// </summary>
    private event GetScreenTagsHandler GetScreenTagsHandlerEvent;

    /// <summary>
    /// Raw semicolon-separated series values. Assigning it rebuilds DataValues and recomputes
    /// Error.
    /// </summary>
    public string Values
    {
        get => _DataValues;
        set
        {
            // Compares the trimmed new text with the stored raw text. With "1;2" stored, assigning
            // "1;2 " returns at once, and the stored text stays "1;2".
            if (value.Trim().CompareTo(_DataValues) == 0)
            {
                return;
            }

            if (!InUndoRedo)
            {
                SetChanging("Values");
            }

            // Tokens are not trimmed. "5;;@T" gives "5", "" and "@T", and the empty token gets an
            // entry without any error.
            string[] valuesTemp = value.Trim().Split(';');
            // The entry list is rebuilt from scratch on every assignment, not merged with the old
            // one.
            DataValues.Clear();
            Error = "";
            System.Text.StringBuilder SerieError = new System.Text.StringBuilder();
            string CurrentError = "";
            double number = 0;

            foreach (string t in valuesTemp)
            {
                string bb = t;
                CurrentError = "";

                // During undo/redo all three checks are skipped, so every token is added and Error
                // ends up empty.
                if (!InUndoRedo && bb.Trim().StartsWith("@"))
                {
                    if (!TagManager.IsValidTagPickerTagName(bb, true))
                    {
                        CurrentError = string.Format(StringTable.Graphics_Chart_InvalidTagInSerie, bb, _SerieName);
                        SerieError.AppendLine(CurrentError);
                    }
                }
                else if (!InUndoRedo && bb.Trim().StartsWith("#"))
                {
                    // The screen tags are fetched once per "#" token. The key is the trimmed token
                    // without its "#", so "#Speed" looks up "Speed". With no callback registered
                    // the dictionary is empty, and every "#" token fails.
                    Dictionary<string, string> ScreenTags = GetScreenTags();
                    if (ScreenTags == null || !ScreenTags.ContainsKey(bb.Trim().Substring(1)))
                    {
                        CurrentError = "Screen tag '" + bb.Trim() + "' does not exists";
                        SerieError.AppendLine(CurrentError);
                    }
                }
                else if (!InUndoRedo && !string.IsNullOrEmpty(bb) && !ParserHelper.TryToConvertStringToDouble(bb, out number))
                {
                    // A non-empty token that is neither a tag nor a number gets the same message
                    // format as an invalid tag.
                    CurrentError = string.Format(StringTable.Graphics_Chart_InvalidTagInSerie, bb, _SerieName);
                    SerieError.AppendLine(CurrentError);
                }

                // Every token is added whether or not it passed its check, so DataValues.Count
                // always equals the token count.
                DataValues.Add(new ChartValue(bb));
            }

            Error = SerieError.ToString();

            // AppendLine leaves a trailing line break. This loop strips "\r" and "\n" one
            // character at a time, so "\r\n" takes two passes.
            while (Error.EndsWith("\n") || Error.EndsWith("\r"))
            {
                Error = Error.Substring(0, Error.Length - 1);
            }

            // All messages from this assignment are logged together as a single entry.
            if (!string.IsNullOrEmpty(Error))
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Error);
            }

            // The untrimmed value is stored, and PropertyChanged is raised even during undo/redo.
            _DataValues = value;
            SetChanged("Values");
        }
    }

    public string NameSerie
    {
        get
        {
            // Gives "" instead of null, for example after deserialization or Dispose.
            _SerieName ??= "";

            return _SerieName;
        }
        set
        {
            if (_SerieName != value)
            {
                if (!InUndoRedo && !RemovingChangingCategory)
                {
                    SetChanging("NameSerie");
                }

                if (!InUndoRedo)
                {
                    // The check runs only when the name contains "@" or "#". Otherwise ErrorSerie
                    // is cleared. During undo/redo, ErrorSerie keeps its old value.
                    if (value.Contains("@") || value.Contains("#"))
                    {
                        string[] valuesTemp = value.Split(';');

                        ErrorSerie = "";

                        foreach (string t in valuesTemp)
                        {
                            string bb = t;
                            if (!string.IsNullOrEmpty(ErrorSerie))
                            {
                                break;
                            }

                            // A token with "@" anywhere in it is checked as a tag name. Any other
                            // token is treated as a screen tag: its first trimmed character is
                            // dropped, and the rest must be a key.
                            if (bb.Contains("@"))
                            {
                                if (TagManager.IsValidTagPickerTagName(bb, true))
                                {
                                    continue;
                                }

                                ErrorSerie = StringTable.tpErrorSintax;
                            }
                            else
                            {
                                Dictionary<string, string> ScreenTags = GetScreenTags();
                                if (ScreenTags != null &&
                                    ScreenTags.ContainsKey(bb.Trim().Substring(1))) continue;
                                ErrorSerie = "Screen tag '" + bb.Trim() + "' does not exists";
                            }
                        }
                    }
                    else
                    {
                        ErrorSerie = "";
                    }
                }

                // The name is stored even when the check failed. The message reaches the UI
                // through the indexer.
                _SerieName = value;
                SetChanged("NameSerie");
            }
        }
    }

    public bool RemovingChangingCategory
    {
        get => _removingChangingCategory;
        set => _removingChangingCategory = value;
    }

    public bool InUndoRedo
    {
        get => _inDoundoRedo;
        // Returns early when the value is unchanged, so both collections are walked only when the
        // mode really switches.
        set
        {
            if (_inDoundoRedo == value)
            {
                return;
            }

            _inDoundoRedo = value;

            // Each entry gets the same mode, so the entries follow the series' suppression rules
            // for their own notifications.
            foreach (ChartValue chartValue in CategoryValues)
            {
                chartValue.InUndoRedo = _inDoundoRedo;
            }

            foreach (ChartValue chartValue in DataValues)
            {
                chartValue.InUndoRedo = _inDoundoRedo;
            }
        }
    }

    public Brush Color
    {
        get
        {
            // Black is restored lazily when the field is null, after deserialization or Dispose.
            if (_Color == null)
            {
                _Color = Brushes.Black;
            }

            return _Color;
        }
        set
        {
            // Brushes are compared by reference. A different instance with the same colour still
            // counts as a change.
            if (_Color != value)
            {
                if (!InUndoRedo && !RemovingChangingCategory)
                {
                    SetChanging("Color");
                }

                _Color = value;
                SetChanged("Color");
            }
        }
    }

    public PHIObservableCollectionWpf<ChartValue> DataValues
    {
        get => _DatavaluesCollection;
        // There is no equality check, so assigning the same collection again still raises both
        // notifications.
        set
        {
            if (!InUndoRedo && !RemovingChangingCategory)
            {
                SetChanging("DataValues");
            }

            _DatavaluesCollection = value;
            SetChanged("DataValues");
        }
    }

    public PHIObservableCollectionWpf<ChartValue> CategoryValues
    {
        get => _CategoriesValues;
        set
        {
            if (!InUndoRedo && !RemovingChangingCategory)
            {
                SetChanging("CategoryValues");
            }

            _CategoriesValues = value;
            SetChanged("CategoryValues");
        }
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext c)
    {
        // Rebuilds the text from the entry headers. For headers "1" and "2" the loop gives "1;2;",
        // and the slice drops the last ";" to give "1;2".
        if (_DataValues == null && _DatavaluesCollection != null)
        {
            foreach (ChartValue t in _DatavaluesCollection)
            {
                _DataValues = _DataValues + t.Header + ";";
            }

            _DataValues = string.IsNullOrEmpty(_DataValues) ? "" : _DataValues[..^1];
        }

        // These go through the property setters, so PropertyChanging and PropertyChanged are
        // raised for any collection that is recreated.
        CategoryValues ??= new PHIObservableCollectionWpf<ChartValue>();
        DataValues ??= new PHIObservableCollectionWpf<ChartValue>();
    }

    /// <summary>
    /// Builds a XAML Rectangle fragment for this series' fill. A linear or radial gradient with at
    /// least two stops keeps its first two stops, and any other brush is written through its
    /// ToString, for example "#FF000000" for black.
    /// </summary>
    public string GetXamlFill()
    {
        string result;
        if (Color is LinearGradientBrush && ((LinearGradientBrush)Color).GradientStops.Count > 1)
        {
            LinearGradientBrush linearGradientBrush = Color as LinearGradientBrush;

            
            // Points are printed with the invariant culture, giving the "0.5,1" form that XAML
            // expects, and offsets get a comma-to-dot change.
            result = "<Rectangle><Rectangle.Fill><LinearGradientBrush StartPoint='" + linearGradientBrush!.StartPoint.ToString(System.Globalization.CultureInfo.InvariantCulture) + "' EndPoint='" + linearGradientBrush.EndPoint.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'><GradientStop Color='" + linearGradientBrush.GradientStops[0].Color.ToString() + "' Offset='" + linearGradientBrush.GradientStops[0].Offset.ToString().Replace(",", ".") + "'/><GradientStop Color='" + linearGradientBrush.GradientStops[1].Color.ToString() + "' Offset='" + linearGradientBrush.GradientStops[1].Offset.ToString().Replace(",", ".") + "'/></LinearGradientBrush></Rectangle.Fill></Rectangle>";
        }
        else
        {
            // The radial branch writes a fixed origin, centre and radii, so only the colours and
            // offsets of the first two stops come from the brush. The comma-to-dot change turns an
            // offset such as "0,5" into "0.5".
            if (Color is RadialGradientBrush && ((RadialGradientBrush)Color).GradientStops.Count > 1)
            {
                RadialGradientBrush radialGradientBrush = Color as RadialGradientBrush;
                result = "<Rectangle><Rectangle.Fill><RadialGradientBrush GradientOrigin='0.5,0.5' Center='0.5,0.5' RadiusX='0.5' RadiusY='0.5'><GradientStop Color='" + radialGradientBrush!.GradientStops[0].Color.ToString() + "' Offset='" + radialGradientBrush.GradientStops[0].Offset.ToString().Replace(",", ".") + "'/><GradientStop Color='" + radialGradientBrush.GradientStops[1].Color.ToString() + "' Offset='" + radialGradientBrush.GradientStops[1].Offset.ToString().Replace(",", ".") + "'/></RadialGradientBrush></Rectangle.Fill></Rectangle>";
            }
            else
            {
                result = "<Rectangle Fill = '" + Color.ToString() + "' ></Rectangle>";
            }
        }

        return result;
    }

    /// <summary>
    /// Reports every change to the category collection. On an Add it also subscribes each new
    /// ChartValue, so edits inside an entry are reported as CategoryValues changes.
    /// </summary>
    private void _Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SetChanged("CategoryValues");
        if (e.NewItems == null || e.NewItems.Count <= 0 || e.Action != NotifyCollectionChangedAction.Add)
        {
            return;
        }

        foreach (ChartValue o in e.NewItems)
        {
            ChartValue chartvalue = o;
            chartvalue?.RegisterOnPropertyChanged(ChartValuePropertyChanged);
            chartvalue?.RegisterOnPropertyChanging(ChartValuePropertyChanging);
        }
    }

    /// <summary>
    /// Handler for the category collection's own PropertyChanging. It forwards it as a
    /// CategoryValues change unless notifications are suppressed.
    /// </summary>
    private void PropertyChangingListener(object sender, PropertyChangingEventArgs e)
    {
        if (InUndoRedo || RemovingChangingCategory)
        {
            return;
        }

        SetChanging("CategoryValues");
    }

    /// <summary>
    /// Data-side counterpart of _Values_CollectionChanged. New entries are subscribed to the
    /// DataValues listeners.
    /// </summary>
    private void DatavaluesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SetChanged("DataValues");

        if (e.NewItems is { Count: > 0 } && e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (ChartValue o in e.NewItems)
            {
                ChartValue chartvalue = o;
                chartvalue?.RegisterOnPropertyChanged(DatavaluesCollectionChanged);
                chartvalue?.RegisterOnPropertyChanging(DatavaluesCollectionChanging);
            }
        }
    }

    private void DatavaluesPropertyChanging(object sender, PropertyChangingEventArgs e)
    {
        if (!InUndoRedo && !RemovingChangingCategory)
        {
            SetChanging("DataValues");
        }
    }

    /// <summary>
    /// ShowTagPicker changes on an entry are ignored, so opening the tag picker does not count as
    /// an edit of the series.
    /// </summary>
    private void DatavaluesCollectionChanging(object sender, PropertyChangingEventArgs e)
    {
        if (e.PropertyName == "ShowTagPicker")
        {
            return;
        }

        if (!InUndoRedo && !RemovingChangingCategory)
        {
            SetChanging("DataValues");
            return;
        }

        return;
    }

    private void DatavaluesCollectionChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != "ShowTagPicker")
        {
            SetChanged("DataValues");
        }
    }

    private void ChartValuePropertyChanging(object sender, PropertyChangingEventArgs e)
    {
        if (e.PropertyName == "ShowTagPicker")
        {
            return;
        }

        if (!InUndoRedo && !RemovingChangingCategory)
        {
            SetChanging("CategoryValues");
            return;
        }

        return;
    }

    private void ChartValuePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != "ShowTagPicker")
        {
            SetChanged("CategoryValues");
        }
    }

    /// <summary>
    /// Produces a copy without running validation or raising PropertyChanging.
    /// </summary>
    public object Clone()
    {
        Serie clone = new Serie();
        // While this flag is set, the setters below skip PropertyChanging and the NameSerie check.
        clone.InUndoRedo = true;
        clone.NameSerie = NameSerie;
        clone.Color = Color.Clone();
        // The collections are shared, not copied, so the clone and the original edit the same
        // entries. Only the brush is cloned.
        clone.CategoryValues = CategoryValues;
        clone.DataValues = DataValues;
        // Writes the field directly, so the text is not parsed again and the copied Error stays as
        // it is.
        clone._DataValues = Values;
        clone.Error = Error;
        // This walk covers the shared collections, so the original's entries also end with
        // InUndoRedo set to false.
        clone.InUndoRedo = false;

        return clone;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised in every mode, including undo/redo, unlike SetChanging.
    /// </summary>
    public void SetChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Does nothing while the application is being validated. Otherwise it first removes every
    /// subscriber with the same Method and then adds the handler. Two instances that register the
    /// same method therefore end up with only the last one subscribed, because targets are not
    /// compared.
    /// </summary>
    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        if (LogicalCompiler.ValidatingApplication)
        {
            return;
        }

        if (PropertyChanged != null)
        {
            Delegate[] delegates = PropertyChanged.GetInvocationList();
            Delegate[] array = delegates;
            foreach (Delegate t in array)
            {
                Delegate d = t;
                if (d.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)d;
                }
            }

            PropertyChanged += handler;
            return;
        }

        PropertyChanged += handler;
    }

    /// <summary>
    /// Removes every subscriber whose Method matches, whatever its target instance.
    /// </summary>
    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        if (PropertyChanged == null)
        {
            return;
        }

        Delegate[] delegates = PropertyChanged.GetInvocationList();
        for (int i = 0; i < delegates.Length; i++)
        {
            if (delegates[i].Method == handler.Method)
            {
                PropertyChanged -= (PropertyChangedEventHandler)delegates[i];
            }
        }
    }

    public event PropertyChangingEventHandler PropertyChanging;

    /// <summary>
    /// Callers decide whether to call this. The setters and listeners skip it during undo/redo or
    /// while RemovingChangingCategory is set.
    /// </summary>
    protected void SetChanging(string name)
    {
        if (PropertyChanging == null)
        {
            return;
        }

        PropertyChanging(this, new PropertyChangingEventArgs(name));
    }

    /// <summary>
    /// Same replace-by-method rule as RegisterOnPropertyChanged, here applied to PropertyChanging.
    /// </summary>
    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (LogicalCompiler.ValidatingApplication)
        {
            return;
        }

        if (PropertyChanging != null)
        {
            Delegate[] delegates = PropertyChanging.GetInvocationList();

            Delegate[] array = delegates;
            foreach (Delegate t in array)
            {
                Delegate d = t;
                if (!(d.Method == handler.Method))
                {
                    continue;
                }

                PropertyChanging -= (PropertyChangingEventHandler)d;
            }

            PropertyChanging += handler;
            return;
        }

        PropertyChanging += handler;
    }

    public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (PropertyChanging == null)
        {
            return;
        }

        Delegate[] delegates = PropertyChanging.GetInvocationList();

        for (int i = 0; i < delegates.Length; i++)
        {
            if (delegates[i].Method == handler.Method)
            {
                PropertyChanging -=
                    (PropertyChangingEventHandler)delegates[i];
            }
        }
    }

    public Dictionary<string, string> GetScreenTags()
    {
        // The event is read into a local before the check. With no handler an empty dictionary is
        // returned. With several handlers, the multicast call returns only the last handler's
        // result.
        GetScreenTagsHandler getScreenTagsHandler = GetScreenTagsHandlerEvent;
        return getScreenTagsHandler != null ? getScreenTagsHandler() : new Dictionary<string, string>();
    }

    /// <summary>
    /// Removes a matching registration before adding, so repeated calls with the same handler leave
    /// it subscribed only once.
    /// </summary>
    public void RegisterGetScreenTags(GetScreenTagsHandler handler)
    {
        if (GetScreenTagsHandlerEvent != null)
        {
            UnregisterRegisterGetScreenTags(handler);
            GetScreenTagsHandlerEvent += handler;
        }
        else
        {
            GetScreenTagsHandlerEvent += handler;
        }
    }

    public void UnregisterRegisterGetScreenTags(GetScreenTagsHandler handler)
    {
        if (GetScreenTagsHandlerEvent == null)
        {
            return;
        }

        Delegate[] delegates = GetScreenTagsHandlerEvent.GetInvocationList();

        for (int i = 0; i < delegates.Length; i++)
        {
            // The passed delegate is what gets removed. A subscription whose method matches but
            // whose target differs is left in place.
            if (delegates[i].Method == handler.Method)
            {
                GetScreenTagsHandlerEvent -= handler;
            }
        }
    }

    /// <summary>
    /// Returns 0 only when the fill text, name, category entries, data entries and Values text all
    /// match, and 1 otherwise. It never returns a negative number, so it serves as an equality test
    /// rather than an ordering.
    /// </summary>
    public int CompareTo(object obj)
    {
        // A null argument also takes this branch, because the "is not" pattern does not match
        // null.
        if (obj is not Serie objEV)
        {
            return 1;
        }

        // Brushes are compared by their XAML fill text, so only the first two gradient stops are
        // taken into account.
        if (GetXamlFill().Equals(objEV.GetXamlFill()) && NameSerie.Equals(objEV.NameSerie))
        {
            if (CompareToCategory(objEV.CategoryValues))
            {
                if (CompareToData(objEV.DataValues))
                {
                    if (Values.Equals(objEV.Values))
                    {
                        return 0;
                    }

                    return 1;
                }
                
                return 1;
            }
            
            return 1;
        }

        return 1;
    }

    /// <summary>
    /// True only when both collections have the same count and each pair at the same index compares
    /// to 0, so order matters.
    /// </summary>
    private bool CompareToCategory(PHIObservableCollectionWpf<ChartValue> a)
    {
        if (CategoryValues.Count != a.Count)
        {
            return false;
        }

        for (int i = 0; i < CategoryValues.Count; i++)
        {
            if (CategoryValues[i].CompareTo(a[i]) != 0)
            {
                return false;
            }
        }

        return true;
    }

    private bool CompareToData(PHIObservableCollectionWpf<ChartValue> a)
    {
        if (DataValues.Count != a.Count)
        {
            return false;
        }

        for (int i = 0; i < DataValues.Count; i++)
        {
            if (DataValues[i].CompareTo(a[i]) != 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The setter notifies on every assignment, even when the value is unchanged.
    /// </summary>
    public string Error
    {
        get => error;
        set
        {
            error = value;
            SetChanged("Error");
        }
    }

    public string ErrorSerie
    {
        get => _errorSerie;
        set
        {
            _errorSerie = value;
            SetChanged("ErrorSerie");
        }
    }

    /// <summary>
    /// IDataErrorInfo lookup. "Values" gives Error, "NameSerie" gives ErrorSerie, and any other
    /// name gives no error.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            switch (columnName)
            {
                case "Values":
                    return Error;
                case "NameSerie":
                    return ErrorSerie;
                default:
                    return string.Empty;
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Guarded by _disposed, so a second call returns at once.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        // When called without disposing, the object is only marked as disposed and its collections
        // are left untouched.
        if (!disposing)
        {
            _disposed = true;
            return;
        }

        if (_CategoriesValues != null)
        {
            _CategoriesValues.UnregisterOnCollectionChanged(_Values_CollectionChanged);
            _CategoriesValues.UnregisterOnPropertyChanging(PropertyChangingListener);

            // Each entry is unsubscribed from this series' listeners before it is disposed, and
            // its slot is set to null before the collection is cleared.
            for (int i = 0; i < _CategoriesValues.Count; ++i)
            {
                _CategoriesValues[i].UnregisterOnPropertyChanged(ChartValuePropertyChanged);
                _CategoriesValues[i].UnregisterOnPropertyChanging(ChartValuePropertyChanging);
                _CategoriesValues[i].Dispose();
                _CategoriesValues[i] = null;
            }

            _CategoriesValues.Clear();
            _CategoriesValues = null;
        }

        if (_DatavaluesCollection != null)
        {
            _DatavaluesCollection.UnregisterOnCollectionChanged(DatavaluesCollectionChanged);
            _DatavaluesCollection.UnregisterOnPropertyChanging(DatavaluesPropertyChanging);

            for (int i = 0; i < _DatavaluesCollection.Count; ++i)
            {
                _DatavaluesCollection[i]
                    .UnregisterOnPropertyChanged(
                        DatavaluesCollectionChanged);
                _DatavaluesCollection[i]
                    .UnregisterOnPropertyChanging(
                        DatavaluesCollectionChanging);
                _DatavaluesCollection[i]
                    .Dispose();
                _DatavaluesCollection[i] = null;
            }

            _DatavaluesCollection.Clear();
            _DatavaluesCollection = null;
        }

        // After this, NameSerie returns "" and Color returns black through their getters, while
        // both collection fields stay null.
        _SerieName = null;
        _Color = null;
        _disposed = true;
    }
}
