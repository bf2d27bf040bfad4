/*
 * Exposes a trend pen's display state as bindable properties: visibility, cursor value and text,
 * tag value, line thickness, color and interpolation. Undoable setters call SetChanging before the
 * field changes, unless InUndoRedo is set, and call SetChanged afterwards. Color lives in penBrush
 * and is tracked by penColorIndex, which the PenColor, PenColorValue and GPenColor paths keep in
 * step. PenColorValue also pushes the chosen color to ScottPlotSource when one exists.
 */
using Graphics.Objects.Collections;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Newtonsoft.Json;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using WPFHelpers.Commands;
using WPFHelpers.Converters;
using Colors = System.Windows.Media.Colors;
using ConfigSuite.AttributeHelper;
using System.Windows.Controls;
using static ScottPlot.Plot;

namespace Graphics.Objects.Trend
{
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
    {
        /// <summary>
        /// Backed by isPreviewActive, and it notifies on every set, even when the value is
        /// unchanged.
        /// </summary>
        public bool CanChangeScalerestrictions
        {
            get { return isPreviewActive; }
            set
            {
                isPreviewActive = value;
                SetChanged("CanChangeScalerestrictions");
            }
        }
        public bool IsHide {
            get { return hidden; }
            set {
                // Hiding changes what dependent getters return: CursorValue becomes null and
                // PenColor becomes Transparent, so their bindings are refreshed along with the
                // other listed names.
                if (hidden != value) {
                    hidden = value;
                    SetChanged("IsHide");
                    SetChanged("ShowInLegend");
                    SetChanged("Min");
                    SetChanged("Max");
                    SetChanged("PenColor");
                    SetChanged("CursorValue");
                    SetChanged("MarkerType");
                }
            }
        }
        public double? CursorValue {
            get { return (IsHide) ? null : averageValue; }
            set {
                // NaN is stored as null, so bindings see the same "no value" state as a hidden
                // pen.
                if (value != null) {
                    if (double.IsNaN((double)value)) {
                        value = null;
                    } else {
                        // The converter is created on first use and reused. The value is formatted
                        // to NumberOfDecimals and parsed back, both in the current culture, so the
                        // stored value is already rounded.
                        converter ??= new ExponentialToDoubleConverter();
                        var obj = converter.Convert(value, typeof(double), NumberOfDecimals, Thread.CurrentThread.CurrentCulture);
                        value = double.Parse(obj.ToString());
                    }
                }

                // Compared after rounding, so a new reading that rounds to the same value raises
                // no notification.
                if (averageValue != value) {
                    averageValue = value;
                    SetChanged("CursorValue");
                }
            }
        }
        public bool IsFloat { get { return isFloat; } }
        public string CursorValueString { 
            // A null text is shown as an empty string.
            get {  return cursorValueText == null ? "" : cursorValueText; }
            set { 
                if (cursorValueText != value) {
                    cursorValueText = value;
                    SetChanged("CursorValueString");
                }
            }
        }
        public String TagValue { 
            get { return tagValue; }
            set 
            {
                tagValue = value;
                SetChanged("TagValue");
            }
        }

        public double Thickness
        {
            get { return thickness; }
            set
            {
                if (thickness != value)
                {
                    // SetChanging runs before the field is overwritten so the old value can still
                    // be read. It is skipped while replaying undo or redo.
                    if (!InUndoRedo)
                        SetChanging("Thickness");
                    thickness = value;
                    SetChanged("Thickness");
                }
            }
        }
        public GPropBrush GPenColor
        {
            get { return penBrush; }
            set
            {
                // Change is detected through GPropBrush.CompareTo rather than by reference.
                if (penBrush.CompareTo(value) != 0)
                {
                    if (!InUndoRedo)
                        SetChanging("GPenColor");
                    penBrush = value;
                    SetChanged("GPenColor");
                    SetChanged("PenColor");
                    SetChanged("PenColorValue");
                }
            }
        }
        public SolidColorBrush PenColor
        {
            get
            {
                // Returns null when the selected brush is not a SolidColorBrush.
                if (!IsHide)
                    return penBrush.SelectedBrush as SolidColorBrush;
                return Brushes.Transparent;
            }
            set
            {
                if (penBrush.SelectedBrush != value)
                {
                    if (!InUndoRedo)
                        SetChanging("GPenColor");
                    // Mutates the existing GPenColor's brush in place, which is why the undo step
                    // is registered under "GPenColor".
                    GPenColor.SelectedBrush = value;
                    foreach (var item in Colors)
                    {
                        // Matches by the brushes' uppercased string forms. If nothing matches,
                        // penColorIndex keeps its old value and PenColorValue is not raised.
                        if (item.GetValue(this, null) is SolidColorBrush brush && brush.ToString().ToUpper().CompareTo(value.ToString().ToUpper()) == 0)
                        {
                            penColorIndex = Colors.IndexOf(item);
                            SetChanged("PenColorValue");
                            break;
                        }
                    }
                    SetChanged("GPenColor");
                    SetChanged("PenColor");
                }
            }
        }
        public SolidColorBrush ConvertStringToSolidColorBrush(string colorString) {
            SolidColorBrush brush;
            try
            {
                // An unrecognised color string throws FormatException, and the method falls back
                // to black.
                brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorString));
            }
            catch (FormatException)
            {
                brush = new SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            return brush;
        }
        public int PenColorValue {
            get {
                try {
                    // If the entry at the stored index no longer matches penBrush's string form,
                    // the index is searched again. Any exception, such as an index out of range,
                    // is swallowed and the stored index is returned.
                    if (penColorIndex >= 0 && !Colors[penColorIndex].GetValue(this, null).ToString().Equals(penBrush.ToString())) {
                        int index = Colors.ToList().FindIndex(MatchesPenColor);
                        if (index != -1) {
                            penColorIndex = index;
                        }
                    }
                } catch {}

                return penColorIndex;
            }
            set {
                // Returns early when the index is unchanged, so the brush is not rebuilt.
                if (penColorIndex == value) {
                    return;
                }

                try {
                    // If the index is out of range or the name cannot be parsed, the exception is
                    // caught. The index is still stored and notified below, even though the brush
                    // stays unchanged.
                    SolidColorBrush solidColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(PenColors[value]));
                    if (penBrush.SelectedBrush == null || !penBrush.SelectedBrush.ToString().Equals(solidColorBrush.ToString())) {
                        GPenColor.SelectedBrush = solidColorBrush;
                        if (ScottPlotSource != null)
                        {
                            // The color is copied channel by channel as R, G, B, A.
                            ScottPlotSource.PenColor = new Nullable<ScottPlot.Color>(new ScottPlot.Color(solidColorBrush.Color.R, solidColorBrush.Color.G, solidColorBrush.Color.B, solidColorBrush.Color.A));
                        }
                        SetChanged("PenColor");
                    }
                } catch {}

                penColorIndex = value;
                SetChanged("PenColorValue");
            }
        }

        public List<string> PenColors {
            get {
                // Created lazily, so the getter never returns null even after null has been
                // assigned.
                if (penColorNames == null) {
                    penColorNames = new List<string>();
                }

                return penColorNames;
            }
            set {
                penColorNames = value;
                SetChanged("PenColors");
            }
        }

        public bool IsInterpol { 
            get {
                return interpolate;
            } 
            set {
                if (interpolate != value) {
                    if (!InUndoRedo) {
                        SetChanging("IsInterpol");
                    }
                    // MarkerType and Sample are raised as well, so bindings on them re-read after
                    // the interpolation flag changes.
                    interpolate = value;
                    SetChanged("IsInterpol");
                    SetChanged("MarkerType");
                    SetChanged("Sample");
                }
            } 
        }
    }
}
