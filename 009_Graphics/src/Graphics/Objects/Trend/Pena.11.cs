/*
 * Holds the state of one trend pen for a plotting surface: its tag, description, styling, SPC
 * flags and cached scale limits, with some fields serialized under DataContract names. The Min and
 * Max setters pass the incoming number through a shared converter and keep Min strictly below Max.
 * They push accepted limits into the scale restriction and, once both limits exist, into
 * updateAllScales. ResetMinMaxScale clears those cached limits without these checks and marks the
 * pen uninitialized. Setters report edits through SetChanging and SetChanged, and the
 * updateAllScalesEvent handler list is changed with lock-free compare-and-swap loops.
 */
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Objects.Trend
{
    [System.Runtime.Serialization.DataContract(Name = "Pena", Namespace = "Graphics.Objects.Trend")]
    [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Pena")]
    [ConfigSuite.AttributeHelper.AttributeDescription("Description_Pena")]
    public partial class Pena : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, System.ICloneable, System.IComparable, System.IDisposable, Microsoft.Research.DynamicDataDisplay.IPena, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Backing delegate for updateAllScalesEvent; the add and remove accessors below replace it
        /// with an atomic swap rather than a plain assignment.
        /// </summary>
        Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler allScalesHandler;

        public event Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler updateAllScalesEvent
        {
            add
            {
                // Reads a snapshot, builds the combined delegate from it, and publishes it only if
                // the field still holds that snapshot. CompareExchange returns what was actually
                // stored, so when another thread subscribes in between, the loop retries with the
                // newer list and neither change overwrites the other.
                Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler handler = this.allScalesHandler;
                Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler previous;
                do
                {
                    previous = handler;
                    Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler value2 = (Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler)System.Delegate.Combine(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange<Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler>(ref this.allScalesHandler, value2, previous);
                }
                while (handler != (object)previous);
            }
            remove
            {
                // Same retry loop as add, with Delegate.Remove applied to the snapshot. Removing a
                // handler that is not subscribed leaves the list as it was, and removing the last
                // handler leaves null.
                Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler handler = this.allScalesHandler;
                Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler previous;
                do
                {
                    previous = handler;
                    Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler value2 = (Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler)System.Delegate.Remove(previous, value);
                    handler = System.Threading.Interlocked.CompareExchange<Microsoft.Research.DynamicDataDisplay.updateAllScalesHandler>(ref this.allScalesHandler, value2, previous);
                }
                while (handler != (object)previous);
            }
        }

		/// <summary>
		/// Created lazily by the Min and Max setters the first time either receives a non-null
		/// value, then reused.
		/// </summary>
		WPFHelpers.Converters.ExponentialToDoubleConverter converter;

        /// <summary>
        /// Returned by Tag instead of tagText while isConnected is true.
        /// </summary>
        string displayTag;

        bool isConnected;

        /// <summary>
        /// Backing store for OriginalTag.
        /// </summary>
        string caption;

        /// <summary>
        /// Gates the change notifications of the Tag setter; new tag values are still stored while
        /// it is false.
        /// </summary>
        public bool UpdatePreview;

        bool isActive;

        /// <summary>
        /// Tag text as set through Tag, with a leading '@' already stripped; Tag returns it while
        /// the pen is not connected.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "Tag")]
        string tagText;

        string compiledTagName;

        bool isCached;

        [System.Runtime.Serialization.DataMember(Name = "Description")]
        string description;

        /// <summary>
        /// Backs OriginalDescription; while it is null, that property falls back to description.
        /// </summary>
        string notes;

        int numberValue;

        /// <summary>
        /// Lower limit behind Min; the Min getter hides it while IsHide is true but does not clear
        /// it.
        /// </summary>
        double? cachedMin;

        double? lastMinSingle;

        double? lastMaxSingle;

        /// <summary>
        /// Cleared by ResetMinMaxScale together with the cached limits.
        /// </summary>
        bool initialized;

        double? initialMin;

        double? initialMax;

        /// <summary>
        /// Upper limit behind Max, kept strictly above cachedMin by the setters.
        /// </summary>
        double? cachedMax;

        bool isPreviewActive;

        bool hidden;

        double? averageValue;

        double devNegValue;

        double count;

        bool isFloat;

        bool isFocused;

        string cursorValueText;

        string legendText;

        [System.Runtime.Serialization.DataMember(Name = "Thickness")]
        double thickness;

        List<string> colorNames;

        [System.Runtime.Serialization.DataMember(Name = "PenColor")]
        Graphics.Objects.Properties.GPropBrush penBrush;

        int penColorIndex;

        List<string> penColorNames;

        ScottPlotValue plotValue;

        [System.Runtime.Serialization.DataMember(Name = "IsInterpol")]
        bool interpolate;

        [System.Runtime.Serialization.DataMember(Name = "ShowInLegend")]
        bool showInLegend;

        string category;

        int initialLineStyle;

        double initialThickness;

        string displayLabel;

        bool initialInterpolate;

        int initialMarker;

        bool initialShowLegend;

        bool initialSpcMin;

        bool initialSpcMax;

        bool initialSpcAvg;

        bool initialSpcDev;

        int initialSpcDevSigma;

        bool enabledFlag;

        bool initialEnabled;

        int channelIndex;

        [System.Runtime.Serialization.DataMember(Name = "ShowTagPicker")]
        System.Windows.Visibility showTagPicker;

        Microsoft.Research.DynamicDataDisplay.ScaleRestriction scaleRestriction;

        Microsoft.Research.DynamicDataDisplay.Viewport2D viewport;

        Microsoft.Research.DynamicDataDisplay.DataSources.ObservableTimeWindowedDatePointDataSource dataSource;

        List<Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional.ITimedDataPoint> dataPoints;

        List<string> labels;

        [System.Runtime.Serialization.DataMember(Name = "IndexLineStyle", IsRequired = false)]
        int indexLineStyle;

        List<string> legendItems;

        [System.Runtime.Serialization.DataMember(Name = "IndexLineMarker", IsRequired = false)]
        int indexLineMarker;

        Pena.DataSourceChangedDelegate dataSourceChanged;

        System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        System.ComponentModel.PropertyChangingEventHandler propertyChanging;

        IDocumentLogic compiledObject;

        Dictionary<string, string> properties;

        bool inUndoRedo;

        bool isVisible;

        Kernel.Tag.IEvent eventSource;

        System.Windows.Media.ScaleTransform scaleTransform;

        Kernel.Engine.IEngine engine;

        List<Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional.ITimedDataPoint> receivedPoints;

        [System.Runtime.Serialization.DataMember(Name = "HasError")]
        bool hasError;

        bool isDisposed;
        
        [System.Runtime.Serialization.DataMember(Name = "SPC_Min")]
        bool spcMinEnabled;

        [System.Runtime.Serialization.DataMember(Name = "SPC_Max")]
        bool spcMaxEnabled;

        [System.Runtime.Serialization.DataMember(Name = "SPC_Average")]
        bool spcAverageEnabled;

        [System.Runtime.Serialization.DataMember(Name = "SPC_StandardDeviation")]
        bool spcStdDevEnabled;

        [System.Runtime.Serialization.DataMember(Name = "Spc_StandardDeviationSigma")]
        int sigmaIndex;

        double lowerLimit;

        double maxValue;

        double avgValue;

        double devValue;

        double devPosValue;

        private static Pena instance;

        public System.Collections.Generic.List<System.Reflection.PropertyInfo> Colors
        {
            get
            {
                // Picks its source by plotValue: with a plot value it reads the static Colors
                // properties; without one it reads Brushes, then SystemColors. Either way, a
                // property is added only when its value is non-null and the context's match
                // predicate finds no entry already in the result.
                System.Collections.Generic.List<System.Reflection.PropertyInfo> result = new System.Collections.Generic.List<System.Reflection.PropertyInfo>();
                if (this.plotValue != null)
                {
                    // Property names excluded from the list when plotValue is set; the test is an
                    // exact name match.
                    List<string> source = new List<string>
                    {
                        "C0",
                        "C1",
                        "C2",
                        "C3",
                        "C4",
                        "C5",
                        "C6",
                        "C7",
                        "C8",
                        "C9"
                    };
                    foreach (System.Reflection.PropertyInfo item in typeof(System.Windows.Media.Colors).GetProperties().ToList<System.Reflection.PropertyInfo>())
                    {
                        Pena.ColorPropertyContext context = new Pena.ColorPropertyContext();
                        context.Owner = this;
                        // These properties are static, so GetValue ignores the target passed in
                        // and returns the color value itself.
                        context.expectedValue = item.GetValue(this, null);
                        // Besides the null and match checks, an entry is skipped when its name is
                        // empty or is one of the excluded names above.
                        if (context.expectedValue != null && result.FirstOrDefault(new System.Func<System.Reflection.PropertyInfo, bool>(context.MatchesColor)) == null && item.Name != "" && !source.Contains(item.Name))
                        {
                            result.Add(item);
                        }
                    }
                }
                else
                {
                    foreach (System.Reflection.PropertyInfo item in typeof(System.Windows.Media.Brushes).GetProperties().ToList<System.Reflection.PropertyInfo>())
                    {
                        Pena.BrushPropertyContext context = new Pena.BrushPropertyContext();
                        context.Owner = this;
                        // The as cast yields null for any Brushes property whose value is not a
                        // SolidColorBrush, and the next test drops it.
                        context.brush = item.GetValue(this, null) as System.Windows.Media.SolidColorBrush;
                        if (context.brush != null && result.FirstOrDefault(new System.Func<System.Reflection.PropertyInfo, bool>(context.MatchesBrush)) == null)
                        {
                            result.Add(item);
                        }
                    }
                    // SystemColors exposes colors, brushes and resource keys; the as cast keeps
                    // only the SolidColorBrush values, so the color and key properties fail the
                    // null test.
                    foreach (System.Reflection.PropertyInfo item2 in typeof(System.Windows.SystemColors).GetProperties())
                    {
                        Pena.FillPropertyMatcher matcher = new Pena.FillPropertyMatcher();
                        matcher.Owner = this;
                        matcher.fill = item2.GetValue(this, null) as System.Windows.Media.SolidColorBrush;
                        if (matcher.fill != null && result.FirstOrDefault(new System.Func<System.Reflection.PropertyInfo, bool>(matcher.MatchesFill)) == null)
                        {
                            result.Add(item2);
                        }
                    }
                }
                // Sorted with CompareByName after filtering, so the order does not depend on the
                // order in which GetProperties returned the entries.
                result.Sort(CompareByName);
                return result;
            }
        }

        public string CompiledTagName
        {
            get
            {
                return this.compiledTagName;
            }
            private set
            {
                // Null and unchanged values are ignored. Anything else is stored after
                // TagKey.FormatTagName, so the getter returns the formatted form, not the value
                // assigned.
                if (value != null && this.compiledTagName != value)
                {
                    this.compiledTagName = ServiceCommonTypes.Tags.TagKey.FormatTagName(value);
                }
            }
        }

        public bool IsCached
        {
            get
            {
                return this.isCached;
            }
            set
            {
                this.isCached = value;
            }
        }

        public string Tag
        {
            get
            {
                // A connected pen reports displayTag; otherwise the stored tag text is returned.
                if (this.isConnected)
                {
                    return this.displayTag;
                }
                return this.tagText;
            }
            set
            {
                // A null assignment is ignored, so this setter can't clear the tag to null.
                if (value == null)
                {
                    return;
                }
                // The comparison uses the value as assigned, before any '@' is stripped. For
                // example, assigning "@T1" while "T1" is stored passes this test and stores "T1"
                // again, raising the changing notification.
                if (this.tagText != value)
                {
                    string text = value;
                    char c = '@';
                    if (text.StartsWith(c.ToString()))
                    {
                        value = value.Substring(1);
                    }
                    // SetChanging runs for every change that gets past the checks, but the Tag and
                    // TagDescription change notifications run only when UpdatePreview is true.
                    this.SetChanging("Tag");
                    this.tagText = value;
                    if (this.UpdatePreview)
                    {
                        this.SetChanged("Tag");
                        this.SetChanged("TagDescription");
                    }
                }
            }
        }

        public string OriginalTag
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    // During undo or redo the changing notification is left out. The changed
                    // notifications below are raised in every case, including TagDescription,
                    // which depends on the description.
                    if (!this.InUndoRedo)
                    {
                        this.SetChanging("Description");
                    }
                    this.description = value;
                    this.SetChanged("Description");
                    this.SetChanged("TagDescription");
                }
            }
        }

        public string OriginalDescription
        {
            get
            {
                // Falls back to description while notes is null, so an unset original description
                // reads as the current one.
                if (this.notes != null)
                {
                    return this.notes;
                }
                return this.description;
            }
            set
            {
                this.notes = value;
            }
        }

        public int Nro
        {
            get
            {
                return this.numberValue;
            }
            set
            {
                // Notifies only when the number actually changes.
                if (this.numberValue != value)
                {
                    this.numberValue = value;
                    this.SetChanged("Nro");
                }
            }
        }

        public double? Min
        {
            get
            {
                double? result;
                // A hidden pen reports no minimum, while cachedMin itself is left untouched.
                if (this.IsHide)
                {
                    result = null;
                }
                else
                {
                    result = this.cachedMin;
                }
                return result;
            }
            set
            {
                double? num = value;
                object value2 = value;
                // A non-null input goes through the converter with NumberOfDecimals and the
                // current culture and is then parsed back with double.Parse, which also uses the
                // current culture. The cached value is whatever that round trip yields.
                if (num != null)
                {
                    if (this.converter == null)
                    {
                        this.converter = new WPFHelpers.Converters.ExponentialToDoubleConverter();
                    }
                    value2 = this.converter.Convert(value2, typeof(double), this.NumberOfDecimals, System.Threading.Thread.CurrentThread.CurrentCulture);
                    num = new double?(double.Parse(value2.ToString()));
                }
                double? num2 = this.cachedMin;
                double? num3 = num;
                // Lifted equality: two nulls count as equal and a null never equals a number, so
                // only a real change gets past this return.
                bool flag = num2.GetValueOrDefault() == num3.GetValueOrDefault() & num2.HasValue == num3.HasValue;
                if (flag)
                {
                    return;
                }
                // When a maximum is cached, the new minimum must be a number strictly below it; an
                // equal or larger value, or null, is dropped without notice. For example, with Max
                // 100, setting 100 is ignored and 99.5 is accepted.
                if (this.cachedMax != null)
                {
                    num3 = num;
                    num2 = this.cachedMax;
                    if (!(num3.GetValueOrDefault() < num2.GetValueOrDefault() & (num3 != null & num2 != null)))
                    {
                        return;
                    }
                }
                this.cachedMin = num;
                // SPC pens and null minimums skip the scale work. Otherwise the restriction
                // receives the pair, with 0.0 for a missing maximum; for example, Min 5 with no
                // Max passes (5, 0).
                if (num != null && !this.IsSpc)
                {
                    this.scaleRestriction.SetMinAndMaxScale(num.Value, (this.cachedMax == null) ? 0.0 : this.cachedMax.Value);
                    if (this.cachedMin != null && this.cachedMax != null)
                    {
                        // The combined scale update runs only once both limits exist.
                        this.updateAllScales(this, this.cachedMin.Value, this.cachedMax.Value);
                    }
                }
                // The Min notification is raised only when IsMinMaxFocused(true, this) returns
                // true; otherwise the new value is cached without one.
                if (Microsoft.Research.DynamicDataDisplay.TrendObject.AbstractTrendObject.IsMinMaxFocused(true, this))
                {
                    this.SetChanged("Min");
                }
            }
        }

        public double? LastMinSingle
        {
            get
            {
                return this.lastMinSingle;
            }
            set
            {
                this.lastMinSingle = value;
            }
        }

        public double? LastMaxSingle
        {
            get
            {
                return this.lastMaxSingle;
            }
            set
            {
                this.lastMaxSingle = value;
            }
        }

        public bool Initialized
        {
            get
            {
                return this.initialized;
            }
            set
            {
                this.initialized = value;
            }
        }

        public double? InitialMin
        {
            get
            {
                return this.initialMin;
            }
            set
            {
                this.initialMin = value;
            }
        }

        public double? InitialMax
        {
            get
            {
                return this.initialMax;
            }
            set
            {
                this.initialMax = value;
            }
        }

        public double? Max
        {
            get
            {
                double? result;
                if (this.IsHide)
                {
                    result = null;
                }
                else
                {
                    result = this.cachedMax;
                }
                return result;
            }
            set
            {
                // Mirrors the Min setter: same conversion and same equality check. When a minimum
                // is cached, the new maximum must be a number strictly above it; for example, with
                // Min 10, setting 10 is ignored and 10.5 is accepted.
                double? num = value;
                object value2 = value;
                if (num != null)
                {
                    if (this.converter == null)
                    {
                        this.converter = new WPFHelpers.Converters.ExponentialToDoubleConverter();
                    }
                    value2 = this.converter.Convert(value2, typeof(double), this.NumberOfDecimals, System.Threading.Thread.CurrentThread.CurrentCulture);
                    num = new double?(double.Parse(value2.ToString()));
                }
                double? num2 = this.cachedMax;
                double? num3 = num;
                bool flag = num2.GetValueOrDefault() == num3.GetValueOrDefault() & num2.HasValue == num3.HasValue;
                if (flag)
                {
                    return;
                }
                if (this.cachedMin != null)
                {
                    num3 = num;
                    num2 = this.cachedMin;
                    if (!(num3.GetValueOrDefault() > num2.GetValueOrDefault() & (num3 != null & num2 != null)))
                    {
                        return;
                    }
                }
                this.cachedMax = num;
                // Same rules as Min, with 0.0 passed for a missing minimum; for example, Max 50
                // with no Min passes (0, 50).
                if (num != null && !this.IsSpc)
                {
                    this.scaleRestriction.SetMinAndMaxScale((this.cachedMin != null) ? this.cachedMin.Value : 0.0, num.Value);
                    if (this.cachedMin != null && this.cachedMax != null)
                    {
                        this.updateAllScales(this, this.cachedMin.Value, this.cachedMax.Value);
                    }
                }
                // Passes false as the first argument of IsMinMaxFocused, where the Min setter
                // passes true.
                if (Microsoft.Research.DynamicDataDisplay.TrendObject.AbstractTrendObject.IsMinMaxFocused(false, this))
                {
                    this.SetChanged("Max");
                }
            }
        }

        public void ResetMinMaxScale()
        {
            // Writes the fields directly rather than through the Min and Max setters, so no
            // ordering check, no updateAllScales call and no change notification happen here.
            this.cachedMin = default(double?);
            this.cachedMax = default(double?);
            Microsoft.Research.DynamicDataDisplay.ScaleRestriction scaleRestriction = this.scaleRestriction;
            // The restriction field may be null here; Reset is called only when it is present.
            if (scaleRestriction != null)
            {
                scaleRestriction.Reset();
            }
            this.initialized = false;
        }
    }
}
