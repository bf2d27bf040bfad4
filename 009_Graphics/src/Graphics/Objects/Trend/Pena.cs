using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Engine;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Microsoft.Research.DynamicDataDisplay.TrendObject;
using Memento;
using Newtonsoft.Json;
using ServiceCommonTypes.Tags;
using WPFHelpers;
using WPFHelpers.Converters;
using WPFHelpers.Properties;
using Binding = System.Windows.Data.Binding;
using Color = System.Windows.Media.Color;
using DataObject = System.Windows.DataObject;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Timer = System.Timers.Timer;

namespace Graphics.Objects.Trend
{
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
    {
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private updateAllScalesHandler scalesUpdatedHandler;
        private ExponentialToDoubleConverter valueConverter;
        private string name;
        private bool isResolved;
#endif
#if false // Pena.11.cs declares notes for the original description; this version's notes (the original tag) is caption there
        private string notes;
        public bool UpdatePreview;
#endif
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private bool isSubscribed;
        private double? minValue;
#endif
#if false // repeat of Pena.11.cs; this version's maxValue (the scale's maximum) is cachedMax there (maxValue there is the statistic maximum)
        private double? lastMinSingle;
        private double? lastMaxSingle;
        private bool initialized;
        private double? initialMin;
        private double? initialMax;
        private double? maxValue;
#endif
        private bool canChangeScaleRestrictions;
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private bool isHidden;
#endif
        private double? cursorValue;
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private bool isEnabled;
        private string cursorValueString;
        private string tagValue;
#endif
#if false // repeat of Pena.11.cs
        [DataMember(Name = "Thickness")] private double thickness;
        [DataMember(Name = "PenColor")] private GPropBrush penBrush;
#endif
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private int colorIndex;
        private List<string> availableTags;
#endif
#if false // repeat of Pena.11.cs
        [DataMember(Name = "IsInterpol")] private bool interpolate;
        [DataMember(Name = "ShowInLegend")] private bool showInLegend;
        private string description;
        private int indexLineStyle;
        private double initialThickness;
#endif
        private string initialColor;
#if false // repeat of Pena.11.cs
        private bool initialInterpolate;
#endif
        private int indexLineMarker2;
        private bool isLocked;
        private bool isSelectedForEdit;
        private bool autoScale2;
        private bool isRecording;
        private bool isRealtime;
        private int historyLength;
        private bool showMarkers;
        private bool autoScale;
        private int pointCount;
#if false // repeat of Pena.11.cs
        private ScaleRestriction scaleRestriction;
        private Viewport2D viewport;
        private ObservableTimeWindowedDatePointDataSource dataSource;
        private List<ITimedDataPoint> dataPoints;
        private List<string> labels;
#endif
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        [DataMember(Name = "IndexLineStyle", IsRequired = false)] private int indexLineStyle2;
#endif
        private List<string> markerOptions;
#if false // repeat of Pena.11.cs
        [DataMember(Name = "IndexLineMarker", IsRequired = false)] private int indexLineMarker;
        private DataSourceChangedDelegate dataSourceChanged;
        private PropertyChangedEventHandler propertyChanged;
        private PropertyChangingEventHandler propertyChanging;
        [DataMember(Name = "SPC_Min")] private bool spcMinEnabled;
        [DataMember(Name = "SPC_Max")] private bool spcMaxEnabled;
        [DataMember(Name = "SPC_Average")] private bool spcAverageEnabled;
#endif
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        [DataMember(Name = "SPC_StandardDeviation")] private bool serializedSpcStandardDeviation;
        [DataMember(Name = "Spc_StandardDeviationSigma")] private int standardDeviationSigma;
#endif
#if false // repeat of Pena.11.cs
        private double lowerLimit;
#endif
        private double maxValue2;
        private double averageLimit;
#if false // repeat of Pena.11.cs
        private double devValue;
#endif
        private double sigmaValue;
#if false // repeat of Pena.11.cs
        private double devNegValue;
#endif
        private double scaleFactor;
        private bool hasSpcData;
        private List<string> spcLabels;
#if false // repeat of Pena.11.cs
        private ScottPlotValue plotValue;
#endif
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        [DataMember(Name = "ShowTagPicker")] private Visibility tagPickerVisibility;
        private IDocumentLogic compiledDocument;
        private Dictionary<string, string> metadata;
#endif
#if false // repeat of Pena.11.cs
        private bool inUndoRedo;
#endif
        private bool isUpdating;
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private IEvent tagEvent;
        private ScaleTransform rescaleTransform;
#endif
#if false // repeat of Pena.11.cs
        private IEngine engine;
#endif
#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private List<ITimedDataPoint> pendingDataPoints;
#endif
#if false // repeat of Pena.11.cs
        [DataMember(Name = "HasError")] private bool hasError;
        private bool isDisposed;

        /// <summary>
        /// Subscribing and unsubscribing swap the delegate without a lock. Each loop retries until
        /// no other thread replaced scalesUpdatedHandler between the read and the exchange, so
        /// concurrent calls never lose a handler.
        /// </summary>
        public event updateAllScalesHandler updateAllScalesEvent
        {
            add
            {
                updateAllScalesHandler current = scalesUpdatedHandler;
                updateAllScalesHandler previous;
                do
                {
                    previous = current;
                    var combined = (updateAllScalesHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref scalesUpdatedHandler, combined, previous);
                } while (current != previous);
            }
            remove
            {
                updateAllScalesHandler current = scalesUpdatedHandler;
                updateAllScalesHandler previous;
                do
                {
                    previous = current;
                    var reduced = (updateAllScalesHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref scalesUpdatedHandler, reduced, previous);
                } while (current != previous);
            }
        }
#endif

        #region Properties

#if false // repeat of Pena.11.cs
        public List<PropertyInfo> Colors
        {
            get
            {
                var brushProperties = new List<PropertyInfo>();
                if (plotValue != null)
                {
                    // These names are left out of the offered colors.
                    List<string> blackList = new List<string> { "C0", "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8", "C9" };
                    foreach (var info in typeof(System.Windows.Media.Colors).GetProperties().ToList())
                    {
                        // The Colors properties are static, so the instance argument is ignored.
                        var value = info.GetValue(this, null);
                        // A color whose value is already in the list is skipped, so each color
                        // appears once under the first name reflection returns.
                        if ((value == null) ||
                            (brushProperties.FirstOrDefault(pi => ((System.Windows.Media.Color)value == System.Windows.Media.Colors.Transparent) || (((System.Windows.Media.Color)value == (System.Windows.Media.Color)pi.GetValue(this, null)))) != null) ||
                            (info.Name == "") ||
                            (blackList.Contains(info.Name)))
                            continue;
                        brushProperties.Add(info);
                    }
                }
                else
                {
                    foreach (var info in typeof(Brushes).GetProperties())
                    {
                        // Only properties that return a SolidColorBrush are offered. Any other
                        // property type is skipped.
                        var value = info.GetValue(this, null) as SolidColorBrush;
                        if (value == null) continue;
                        if (
                            brushProperties.FirstOrDefault(
                                pi => value.Color == ((SolidColorBrush)pi.GetValue(this, null)).Color) != null) continue;
                        brushProperties.Add(info);
                    }
                    foreach (var info in typeof(SystemColors).GetProperties())
                    {
                        var value = info.GetValue(this, null) as SolidColorBrush;
                        if (value == null) continue;
                        if (
                            brushProperties.FirstOrDefault(
                                pi => value.Color == ((SolidColorBrush)pi.GetValue(this, null)).Color) != null) continue;
                        brushProperties.Add(info);
                    }
                }
                // Names are sorted only after all sources are merged, so the order does not depend
                // on reflection order.
                brushProperties.Sort(CompareByName);
                return brushProperties;
            }
        }
#endif

#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        [DataMember(Name = "Tag")] private string tagName;
#endif

#if false // repeat of Pena.11.cs
        public string CompiledTagName
        {
            get { return compiledTag; }
            private set
            {
                // A null tag name is ignored. Other values are stored after TagKey.FormatTagName.
                if (value == null) return;
                if (compiledTag != value) {
                    compiledTag = ServiceCommonTypes.Tags.TagKey.FormatTagName(value);
                }
            }
        }
#endif

#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private string compiledTag;
#endif

#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private bool cached;
#endif
#if false // repeat of Pena.11.cs
        public bool IsCached
        {
            get { return cached; }
            set { cached = value; }
        }

        public string Tag
        {
            get
            {
                // Once the tag is resolved, Tag returns name instead of the stored tagName.
                if (isResolved) return name;
                return tagName;
            }
            set
            {
                if (value == null) return;
                // The comparison runs before the leading '@' is stripped. Assigning "@X" when
                // tagName is already "X" still raises the changing events.
                if (tagName == value) return;
                if (value.StartsWith('@'.ToString())) value = value.Substring(1);
                SetChanging("Tag");
                tagName = value;
                // The Tag change event fires only with UpdatePreview set, while TagDescription is
                // always notified.
                if (UpdatePreview) SetChanged("Tag");
                SetChanged("TagDescription");
            }
        }

        public string OriginalTag
        {
            get { return notes; }
            set { notes = value; }
        }
#endif

#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        [DataMember(Name = "Description")] private string descriptionText;
#endif

#if false // repeat of Pena.11.cs
        public string Description
        {
            get { return descriptionText; }
            set
            {
                // During undo or redo the text is written without changing or changed events.
                if (InUndoRedo)
                {
                    descriptionText = value;
                    return;
                }
                if (descriptionText == value) return;
                SetChanging("Description");
                descriptionText = value;
                SetChanged("Description");
                // TagDescription also depends on the description, so it is notified too.
                SetChanged("TagDescription");
            }
        }
#endif

#if false // the fields of Pena.11.cs under this version's names (Pena.Members.cs binds the names to them)
        private string originalDescription;
#endif

#if false // repeat of Pena.11.cs
        public string OriginalDescription
        {
            get
            {
                // Until an original is recorded, the current description is reported as the
                // original.
                if (originalDescription == null) return descriptionText;
                return originalDescription;
            }
            set
            {
                // Only the first non-null assignment is kept. Later values are ignored.
                if (originalDescription == null)
                    originalDescription = value;
            }
        }
#endif

        private int orderNumber;

        public int OrderNumber
        {
            get { return orderNumber; }
            set
            {
                // Only a changed event is raised, never a changing event.
                if (orderNumber == value) return;
                orderNumber = value;
                SetChanged("OrderNumber");
            }
        }

        #endregion

        #region ScaleSettings

#if false // repeat of Pena.11.cs
        public double? Min
        {
            get
            {
                // A hidden pen reports no limits. The stored value is kept and comes back once the
                // pen is shown.
                if (IsHide)
                {
                    return null;
                }

                return minValue;
            }

            set
            {
                if (value != null)
                {
                    if (valueConverter == null)
                    {
                        valueConverter = new ExponentialToDoubleConverter();
                    }
                    // The limit is rounded to NumberOfDecimals before it is compared or stored.
                    // With 2 decimals, 1.23456 is kept as 1.23. Parsing the result back uses the
                    // current culture, the same culture passed to the converter, so the decimal
                    // separator matches.
                    var newValueRounded = valueConverter.Convert(value, typeof(double), NumberOfDecimals, Thread.CurrentThread.CurrentCulture);
                    value = double.Parse(newValueRounded.ToString());
                }

                if (minValue != value)
                {
                    // Min must stay strictly below Max, so a value equal to Max is dropped without
                    // notice. A null value also fails the comparison, so Min cannot be cleared
                    // while Max is set. Only ResetMinMaxScale clears both.
                    if (maxValue != null && !(value < maxValue))
                    {
                        return;
                    }
                    minValue = value;
                    // Pens with IsSpc set keep the stored limit but leave the scale restriction
                    // and shared scales untouched.
                    if (value != null && !IsSpc)
                    {
                        // When no Max is stored yet, the restriction gets 0 as its max.
                        scaleRestriction.SetMinAndMaxScale((double)value, maxValue != null ? (double)maxValue : default(double));
                        // Shared scales are updated only once both limits exist. A single limit
                        // changes only this pen's restriction.
                        if (minValue != null && maxValue != null)
                        {
                            updateAllScales(this, (double)minValue, (double)maxValue);
                        }
                    }
                    // The change event for Min is raised only when
                    // AbstractTrendObject.IsMinMaxFocused returns true for the min side.
                    if (AbstractTrendObject.IsMinMaxFocused(true, this)) SetChanged("Min");
                    
                }
            }
        }

        public double? LastMinSingle
        {
            get { return lastMinSingle; }
            set { lastMinSingle = value; }
        }

        public double? LastMaxSingle
        {
            get { return lastMaxSingle; }
            set { lastMaxSingle = value; }
        }

        public bool Initialized
        {
            get { return initialized; }
            set { initialized = value; }
        }

        public double? InitialMin
        {
            get { return initialMin; }
            set { initialMin = value; }
        }

        public double? InitialMax
        {
            get { return initialMax; }
            set { initialMax = value; }
        }

        public double? Max
        {
            get
            {
                if (IsHide)
                {
                    return null;
                }
                return maxValue;
            }
            set
            {
                if (value != null)
                {
                    if (valueConverter == null)
                    {
                        valueConverter = new ExponentialToDoubleConverter();
                    }
                    // Same rounding as Min, so both limits use the same precision.
                    var newValueRounded = valueConverter.Convert(value, typeof(double), NumberOfDecimals, Thread.CurrentThread.CurrentCulture);
                    value = double.Parse(newValueRounded.ToString());
                }

                if (maxValue != value)
                {
                    // Mirrors the Min check: Max must stay strictly above Min, and a null Max is
                    // rejected while Min is set.
                    if (minValue != null && !(value > minValue))
                    {
                        return;
                    }
                    maxValue = value;
                    if (value != null && !IsSpc)
                    {
                        // When no Min is stored yet, the restriction gets 0 as its min.
                        scaleRestriction.SetMinAndMaxScale(minValue != null ? (double)minValue : default(double), (double)value);
                        if (minValue != null && maxValue != null)
                        {
                            updateAllScales(this, (double)minValue, (double)maxValue);
                        }
                    }
                    // Same gate for Max, with false selecting the max side.
                    if (AbstractTrendObject.IsMinMaxFocused(false, this)) SetChanged("Max");
                }
            }
        }

        /// <summary>
        /// Clears the limits directly, bypassing the setters: no rounding, no ordering check, no
        /// shared-scale update and no change events. Initialized is set back to false.
        /// </summary>
        public void ResetMinMaxScale()
        {
            minValue = null;
            maxValue = null;
            if (scaleRestriction != null)
            {
                scaleRestriction.Reset();
            }

            initialized = false;
        }
#endif

        public bool CanChangeScalerestrictions
        {
            get { return canChangeScaleRestrictions; }
            set
            {
                if (canChangeScaleRestrictions != value)
                {
                    canChangeScaleRestrictions = value;
                }
            }
        }
        #endregion
    }
}
