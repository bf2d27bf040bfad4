using Graphics.Objects.Properties;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using WPFHelpers.Converters;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// A Pena represents a pen line
    /// </summary>
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable,
        IEventHandler
    {
        /// <summary>
        /// Gets or sets a value indicating whether this Pen is hidden. If it is not visible, its value will be null.
        /// </summary>
        public bool IsHide
        {
            get
            {
                return isHidden;
            }
            set
            {
                // Every property below whose getter reads IsHide must be re-announced here,
                // because hiding changes what those getters return without touching their own
                // fields.
                if (isHidden == value) return;
                isHidden = value;
                SetChanged("IsHide");
                SetChanged("PenColor");
                SetChanged("ShowInLegend");
                SetChanged("MarkerType");
                SetChanged("Min");
                SetChanged("Max");
                SetChanged("CursorValue");
            }
        }

        /// <summary>
        /// Gets or sets the current value of this Pen.
        /// </summary>
        public double? CursorValue
        {
            get
            {
                // While hidden the getter reports null, but the stored value is kept and comes
                // back when the pen is shown again.
                if (IsHide == true)
                    return null;
                return cursorValue;
            }
            set
            {
                // NaN is stored as null, so "no value" has only one form.
                if (value.HasValue)
                    if(double.IsNaN(value.Value))
                        value = null;
                    else
                    {
                        if (valueConverter == null)
                            valueConverter = new ExponentialToDoubleConverter();
                        // The value is formatted with NumberOfDecimals and the current culture,
                        // then parsed back with that same culture. The stored value is therefore
                        // the formatted one, and the equality check below runs on it.
                        var converted = valueConverter.Convert(value, typeof(double), NumberOfDecimals, Thread.CurrentThread.CurrentCulture);
                        value = double.Parse(converted.ToString());
                    }
                if (cursorValue == value)
                    return;
                cursorValue = value;
                SetChanged("CursorValue");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is float.
        /// </summary>
        public bool IsFloat
        {
            get
            {
                return isEnabled;
            }
        }

        /// <summary>
        /// Gets or sets the string value of the cursor value
        /// </summary>
        public string CursorValueString
        {
            get
            {
                return cursorValueString ?? "";
            }
            set
            {
                // Change is raised only on a real change; the getter turns null into an empty
                // string.
                if (cursorValueString != value)
                {
                    cursorValueString = value;
                    SetChanged("CursorValueString");
                }
            }
        }

        /// <summary>
        /// Gets or sets the CursorValue of tag as string for popup showing
        /// </summary>
        public string TagValue
        {
            get { return tagValue; }
            set
            {
                // Unlike the other setters, this one raises a change even when the value is the
                // same.
                tagValue = value;
                SetChanged("TagValue");
            }
        }

        #region Thickness
        /// <summary>
        /// Gets or sets the Thickness of this pen
        /// </summary>
        public double Thickness
        {
            get { return thickness; }
            set
            {
                if (thickness == value)
                        return;
                // No pre-change notice is raised while InUndoRedo is set. Outside undo/redo the
                // notice comes before the assignment, so listeners still see the old value.
                if (InUndoRedo == false)
                    SetChanging("Thickness");
                thickness = value;
                SetChanged("Thickness");
            }
        }
        #endregion Thickness

        #region PenColor
        /// <summary>
        /// Gets or sets the pencolor
        /// </summary>
        public GPropBrush GPenColor
        {
            get { return penBrush; }
            set
            {
                // penBrush must be non-null here, since CompareTo is called on it.
                if (penBrush.CompareTo(value) != 0)
                {
                    if (InUndoRedo == false)
                        SetChanging("GPenColor");
                    penBrush = value;
                    SetChanged("GPenColor");
                    SetChanged("PenColor");
                    SetChanged("PenColorValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pencolor
        /// </summary>
        public SolidColorBrush PenColor
        {
            // A hidden pen draws transparent. If the selected brush is not a SolidColorBrush, this
            // returns null.
            get { return IsHide == false ? penBrush.SelectedBrush as SolidColorBrush : Brushes.Transparent; }
            set
            {
                if (penBrush.SelectedBrush != value)
                {
                    if (InUndoRedo == false)
                        SetChanging("GPenColor");

                    // The existing GPenColor is changed in place rather than replaced. The
                    // pre-change notice above uses the GPenColor name for that reason.
                    GPenColor.SelectedBrush = value;

                    foreach (var item in Colors)
                    {
                        var result = item.GetValue(this) as SolidColorBrush;
                        if (result != null)
                        {
                            // Brushes are matched by their text, ignoring case. The first match
                            // sets colorIndex; with no match the old index is kept.
                            if (result.ToString().ToUpper().CompareTo(value.ToString().ToUpper()) == 0)
                            {
                                colorIndex = Colors.IndexOf(item);
                                SetChanged("PenColorValue");
                                break;
                            }
                        }
                    }

                    SetChanged("GPenColor");
                    SetChanged("PenColor");
                }
            }
        }

        public SolidColorBrush ConvertStringToSolidColorBrush(string colorString)
        {
            SolidColorBrush solidColorBrush = null;
            
            try
            {
                // Any text the converter rejects as a format error falls back to black.
                solidColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorString));
            }
            catch (FormatException) // not a valid color string
            {
                solidColorBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
            }

            return solidColorBrush;
        }

        /// <summary>
        /// Manage the index of list of colors in case of change color to sync with color seleted
        /// </summary>
        public int PenColorValue
        {
            get
            {
                try
                {
                    // This getter can update colorIndex. If the stored index no longer names the
                    // current brush, it moves to the first entry that does. A negative index is
                    // left as is.
                    if (colorIndex >= 0 && !Colors[colorIndex].GetValue(this).ToString().Equals(penBrush.ToString()))
                    {
                        var index = Colors.ToList().FindIndex(property =>
                        {
                            return property.GetValue(this).ToString().Equals(penBrush.ToString());
                        });
                        if (index != -1)
                            colorIndex = index;
                    }
                }
                catch
                {
                }
                return colorIndex;
            }
            set
            {
                if (colorIndex == value)
                    return;
                try
                {
                    var color = new SolidColorBrush((Color)ColorConverter.ConvertFromString(PenColors[value]));
                    // The brush and the ScottPlot colour change only when the chosen entry differs
                    // from the current brush. This keeps the secondary plot in step with the same
                    // RGBA.
                    if (penBrush.SelectedBrush == null || penBrush.SelectedBrush.ToString().Equals(color.ToString()) == false)
                    {
                        GPenColor.SelectedBrush = color;
                        if (ScottPlotSource != null)
                            ScottPlotSource.PenColor = new ScottPlot.Color(color.Color.R, color.Color.G, color.Color.B, color.Color.A);
                        SetChanged("PenColor");
                    }
                }
                catch { }
                colorIndex = value;
                SetChanged("PenColorValue");
            }
        }

        public List<string> PenColors
        {
            get
            {
                // Created on first read, so the getter never returns null, even after null is
                // assigned.
                if (availableTags == null)
                    availableTags = new List<string>();
                return availableTags;
            }
            set
            {
                availableTags = value;
                SetChanged("PenColors");
            }
        }
        #endregion PenColor

        #region IsInterpol
        /// <summary>
        /// Gets or sets a value indicating whether the pen is interpolated.
        /// </summary>
        public bool IsInterpol
        {
            get { return interpolate; }
            set
            {
                if (interpolate == value) 
                    return;
                if (InUndoRedo == false)
                    SetChanging("IsInterpol");
                interpolate = value;
                SetChanged("IsInterpol");
                // Sample is announced too, since it follows the interpolation setting.
                SetChanged("Sample");
            }
        }
        #endregion IsInterpol

        #region ShowInLegend
#if false // repeat of Pena.3.2.cs
        /// <summary>
        /// Gets or sets a value indicating whether show pen to legend or not.
        /// </summary>
        public bool ShowInLegend
        {
            // Hiding forces this to false without losing the stored choice.
            get { return IsHide == true ? false : showInLegend; }
            set
            {
                if (showInLegend == value)
                    return;
                if(InUndoRedo == false)
                    SetChanging("ShowInLegend");
                showInLegend = value;
                SetChanged("ShowInLegend");
            }
        }
#endif
        #endregion ShowInLegend

        #region Initials

#if false // repeat of Pena.3.2.cs
        /// <summary>
        /// Gets the InitialDescription.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string InitialDescription
        {
            get { return description; }
        }

        /// <summary>
        /// Gets the InitialLineStyle.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int InitialLineStyle
        {
            get { return indexLineStyle; }
        }

        /// <summary>
        /// Gets the InitialThickness.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public double InitialThickness
        {
            get { return initialThickness; }
        }

        /// <summary>
        /// Gets the InitialColor.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string InitialColor
        {
            get { return initialColor; }
        }

        /// <summary>
        /// Gets a value indicating whether the pen is InitialInterpolate.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool InitialInterpolate
        {
            get { return initialInterpolate; }
        }

        /// <summary>
        /// Gets the InitialMarker.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int InitialMarker
        {
            get { return indexLineMarker2; }
        }
#endif
        #endregion Initials
    }
}
