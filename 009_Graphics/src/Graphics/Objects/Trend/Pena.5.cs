/*
 * Manages the statistical (SPC) display settings of a trend pen: which SPC lines are enabled, how
 * their values appear as text, how companion SPC pens are made and kept in time, and how a pen is
 * cloned. The flag setters raise SetChanged for their own property and for each display string
 * that depends on the flag. They also call SetChanging for the flag unless InUndoRedo is set. The
 * value strings all read scaleFactor through SpcCount, so changing the count refreshes every
 * string.
 */
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.MultiDimensional;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;

using System;
using System.ComponentModel;
using System.Windows.Threading;


using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;

using Graphics;
using Kernel;
using Kernel.Tag;


namespace Graphics.Objects.Trend
{
    public partial class Pena : Microsoft.Research.DynamicDataDisplay.IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
    {
        #region SPC
        public double SpcDevNegValue { get { return devNegValue; } set { devNegValue = value; } }
        /// <summary>
        /// The setter notifies all five display strings because each string's condition reads
        /// scaleFactor. Unlike the SPC flags, it never calls SetChanging.
        /// </summary>
        public double SpcCount
        {
            get { return scaleFactor; }

            set
            {
                if (scaleFactor != value)
                {
                    scaleFactor = value;
                    SetChanged("SpcCountString");
                    SetChanged("SpcMinValueString");
                    SetChanged("SpcAvgValueString");
                    SetChanged("SpcDevValueString");
                    SetChanged("SpcMaxValueString");
                }
            }
        }
        public string SpcMinValueString
        {
            get {

                // Returns "-" when the flag is off or the count is zero. For example, SPC_Min
                // true, scaleFactor 12 and lowerLimit 3.456 give "3.46", while scaleFactor 0 gives
                // "-". The three value strings below follow the same rule, each with its own flag
                // and field.
                if (SPC_Min && scaleFactor != 0.0)
                    return lowerLimit.ToString("0.00");
                else
                    return "-";
            }
        }
        public string SpcMaxValueString
        {
            get
            {
                if (SPC_Max && scaleFactor != 0.0)
                    return maxValue2.ToString("0.00");
                else
                    return "-";
            }
        }
        public string SpcAvgValueString
        {
            get
            {
                if (SPC_Average && scaleFactor != 0.0)
                    return averageLimit.ToString("0.00");
                else
                    return "-";

            }
        }
        public string SpcDevValueString
        {
            get
            {

                if (SPC_StandardDeviation && scaleFactor != 0.0)
                    return devValue.ToString("0.00");
                else
                    return "-";
            }
        }
        public string SpcCountString
        {
            get
            {
                // Depends only on HasSpc, not on scaleFactor, so a zero count shows "0" rather
                // than "-". The "0" format rounds, so 12.6 shows as "13".
                if (HasSpc)
                    return scaleFactor.ToString("0");
                else
                    return "-";
            }
        }
        public bool HasSpc
        { get { return SPC_Min || SPC_Max || SPC_Average || SPC_StandardDeviation; } }

        /// <summary>
        /// CreateSpcPen sets this to true on the pens it builds.
        /// </summary>
        public bool IsSpc
        {
            get { return hasSpcData;  }
            set {hasSpcData = value;  }
        }
        #endregion

        #region SPC min max
        public bool SPC_Min
        {
            get { return spcMinEnabled; }
            set
            {
                if (spcMinEnabled != value)
                {
                    spcMinEnabled = value;
                    SetChanged("SPC_Min");
                    SetChanged("SpcCountString");
                    SetChanged("SpcMinValueString");
                    // The flag's own SetChanged goes out first, then the dependent strings, and
                    // SetChanging comes last. SPC_Average and SPC_StandardDeviation call
                    // SetChanging before their value string is notified.
                    if (!InUndoRedo) SetChanging("SPC_Min");
                }
            }
        }
        public bool SPC_Max
        {
            get { return spcMaxEnabled; }
            set
            {
                if (spcMaxEnabled != value)
                {
                    spcMaxEnabled = value;
                    SetChanged("SPC_Max");
                    SetChanged("SpcCountString");
                    SetChanged("SpcMaxValueString");
                    if (!InUndoRedo) SetChanging("SPC_Max");
                }
            }
        }
        public bool SPC_Average
        {
            get { return spcAverageEnabled; }
            set
            {
                if (spcAverageEnabled != value)
                {
                    spcAverageEnabled = value;
                    SetChanged("SPC_Average");
                    SetChanged("SpcCountString");
                    if (!InUndoRedo) SetChanging("SPC_Average");
                    SetChanged("SpcAvgValueString");
                }
            }
        }
        public bool SPC_StandardDeviation
        {
            get { return serializedSpcStandardDeviation; }
            set
            {
                if (serializedSpcStandardDeviation != value)
                {
                    serializedSpcStandardDeviation = value;
                    SetChanged("SPC_StandardDeviation");
                    if (!InUndoRedo) SetChanging("SPC_StandardDeviation");
                    SetChanged("SpcDevValueString");
                    SetChanged("SpcCountString");
                }
            }
        }
        public int Spc_StandardDeviationSigmaIndex
        {
            get { return sigmaIndex; }
            set
            {
                if (sigmaIndex != value)
                {
                    sigmaIndex = value;
                    SetChanged("Spc_StandardDeviationSigmaIndex");
                    if (!InUndoRedo) SetChanging("Spc_StandardDeviationSigmaIndex");
                }
            }
        }
        /// <summary>
        /// Converts the zero-based index to a sigma multiple: index 0 gives 1, index 2 gives 3.
        /// </summary>
        public int Spc_StandardDeviationSigma { get { return  sigmaIndex+1; } }

        #endregion

        /// <summary>
        /// Builds the pen with the three-argument overload, then initializes its source on the
        /// given plotter and time window, so the returned pen is ready to draw.
        /// </summary>
        public Microsoft.Research.DynamicDataDisplay.IPena CreateSpcPen(string type, double thickness, int indexLineStyle,ChartPlotter plotter,TimeSpan initialDuration,DateTime endDate)
        {
           
            var penSpc = CreateSpcPen(type, thickness, indexLineStyle);
            penSpc.InitializeSource(plotter, initialDuration, endDate);

            return penSpc;
        }
        public Pena CreateSpcPen(string type, double thickness, int indexLineStyle)
        {
         
            // Passes this pen's GPenColor object itself, whereas Clone passes a clone of it. The
            // tag joins the parent tag and the type, so "T1" and "Avg" give "T1_Avg". The pen is
            // kept out of the legend.
            return new Pena(this.GPenColor)
            {
                Tag = this.Tag +"_"+type,
                ShowInLegend = false,
                IsSpc = true,
                Thickness= thickness,
                IndexLineStyle= indexLineStyle
            };

        }

        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="dispatcher"></param>
        public void UpdateSpcFromUpdateOnDuration(DateTime startDate, DateTime endDate, Dispatcher dispatcher)
        {
            // Every item before the first VirtualDatePoint gets startDate. That virtual point gets
            // endDate, and the loop stops there. For [P, P, V, P], both P entries get startDate, V
            // gets endDate, and the last P is untouched. If there is no virtual point, every item
            // gets startDate. Each item is cast to DatePoint.
            bool virtualpoint = true;

            foreach (var item in Source.Collection)
            {
                if (item is VirtualDatePoint)
                {
                    virtualpoint = false;
                }
                if (virtualpoint)
                {
                    ((DatePoint)item).Timestamp = startDate;
                }
                else
                {
                    ((DatePoint)item).Timestamp = endDate;
                    break;
                }
            }

            // Runs only after the timestamps are set, so the source's update uses the new dates.
            this.Source.UpdateFirstVirtualPoint(dispatcher);

        }
        /// <summary>
        /// Copies display and SPC settings into a new pen with a cloned brush. IsSpc is not in the
        /// list, so the copy keeps whatever value the constructor gives. The SPC properties are set
        /// through their setters, so each one raises SetChanged, and SetChanging unless InUndoRedo
        /// is set, on the new pen.
        /// </summary>
        public object Clone()
        {
            return new Pena(this.GPenColor.Clone() as GPropBrush)
            {
                Tag = Tag,
                Description = Description,
                OrderNumber = OrderNumber,
                Max = Max,
                Min = Min,
                Thickness = Thickness,
                IsInterpol = IsInterpol,
                ShowInLegend = ShowInLegend,    
                IndexLineStyle = IndexLineStyle,
                IndexMarkerType = IndexMarkerType,
                SPC_Min = SPC_Min,
                SPC_Max = SPC_Max,
                SPC_Average = SPC_Average,
                SPC_StandardDeviation = SPC_StandardDeviation,
                Spc_StandardDeviationSigmaIndex = Spc_StandardDeviationSigmaIndex
            };
        }
    }
}
