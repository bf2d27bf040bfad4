/*
 * Holds the SPC figures of a trend pen (minimum, maximum, average, deviation and count), the flags
 * that switch each figure on, and the text shown for each. Numeric setters store a value and raise
 * a change notice for the matching string property, so bound views redraw the text. The string
 * getters return "-" while the count is zero or the figure's flag is off. Flag setters raise
 * SetChanging only when InUndoRedo is false, then SetChanged for the flag, its string and the
 * count string. CreateSpcPen builds a separate pen with this pen's color and a suffixed tag, and
 * one overload also binds it to a plotter.
 */
using ConfigSuite;
using Microsoft.Research.DynamicDataDisplay;
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.Serialization.Json;
namespace Graphics.Objects.Trend
{
    public partial class Pena : Microsoft.Research.DynamicDataDisplay.IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Tag.IEventHandler
    {

        /// <summary>
        /// Reads and writes lowerLimit. The setter notifies only SpcMinValueString, because views
        /// show the formatted text rather than the raw number.
        /// </summary>
        public double SpcMinValue
        {
            get
            {
                return lowerLimit;
            }

            set
            {
                // The exact double comparison means assigning the same value raises no
                // notification.
                if (lowerLimit != value)
                {
                    lowerLimit = value;
                    this.SetChanged(nameof(SpcMinValueString));
                }
            }
        }

        public double SpcMaxValue
        {
            get
            {
                return maxValue;
            }

            set
            {
                if (maxValue != value)
                {
                    maxValue = value;
                    this.SetChanged(nameof(SpcMaxValueString));
                }
            }
        }

        public double SpcAvgValue
        {
            get
            {
                return avgValue;
            }

            set
            {
                if (avgValue != value)
                {
                    avgValue = value;
                    this.SetChanged(nameof(SpcAvgValueString));
                }
            }
        }

        public double SpcDevValue
        {
            get
            {
                return devValue;
            }

            set
            {
                if (devValue != value)
                {
                    devValue = value;
                    this.SetChanged(nameof(SpcDevValueString));
                }
            }
        }

        /// <summary>
        /// Unlike the other figures, this setter always stores the value and raises no
        /// notification, so bound views do not refresh when it is set.
        /// </summary>
        public double SpcDevPosValue
        {
            get
            {
                return devPosValue;
            }

            set
            {
                devPosValue = value;
            }
        }

        public double SpcDevNegValue
        {
            get
            {
                return devNegValue;
            }

            set
            {
                devNegValue = value;
            }
        }

        public double SpcCount
        {
            get
            {
                return count;
            }

            set
            {
                // A count change re-raises all four value strings, because each of their getters
                // checks count. For example, going from 0 to 5 switches them from "-" to formatted
                // numbers.
                if (count != value)
                {
                    count = value;
                    this.SetChanged(nameof(SpcCountString));
                    this.SetChanged(nameof(SpcMinValueString));
                    this.SetChanged(nameof(SpcMaxValueString));
                    this.SetChanged(nameof(SpcAvgValueString));
                    this.SetChanged(nameof(SpcDevValueString));
                }
            }
        }

        public string SpcMinValueString
        {
            get
            {
                // With count 3, SPC_Min true and lowerLimit 1.236, the result is "1.24". With
                // count 0 the result is "-", whatever the limit holds.
                if (count != 0d && SPC_Min)
                {
                    return lowerLimit.ToString("0.00");
                }
                else
                {
                    return "-";
                }
            }
        }

        public string SpcMaxValueString
        {
            get
            {
                if (count != 0d && SPC_Max)
                {
                    return maxValue.ToString("0.00");
                }
                else
                {
                    return "-";
                }
            }
        }

        public string SpcAvgValueString
        {
            get
            {
                if (count != 0d && SPC_Average)
                {
                    return avgValue.ToString("0.00");
                }
                else
                {
                    return "-";
                }
            }
        }

        public string SpcDevValueString
        {
            get
            {
                if (count != 0d && SPC_StandardDeviation)
                {
                    return devValue.ToString("0.00");
                }
                else
                {
                    return "-";
                }
            }
        }

        public string SpcCountString
        {
            get
            {
                // The count is shown whenever any figure is enabled, even when it is zero, which
                // gives "0". Only when every flag is off does it fall back to "-".
                if (HasSpc)
                {
                    return count.ToString("0");
                }
                else
                {
                    return "-";
                }
            }
        }

        public bool HasSpc
        {
            get
            {
                // True when at least one of the four flags is set. SpcCountString relies on this.
                if (SPC_Min || SPC_Max || SPC_Average || SPC_StandardDeviation)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Backed by isFocused. CreateSpcPen sets it to true on each pen it builds.
        /// </summary>
        public bool IsSpc
        {
            get
            {
                return isFocused;
            }

            set
            {
                isFocused = value;
            }
        }

        /// <summary>
        /// Minima
        /// </summary>
        public bool SPC_Min
        {
            get
            {
                return spcMinEnabled;
            }
            set
            {
                if (spcMinEnabled != value)
                {
                    // SetChanging is skipped while InUndoRedo is true, but SetChanged below is
                    // raised in both cases.
                    if (!InUndoRedo)
                    {
                        this.SetChanging(nameof(SPC_Min));
                    }
                    spcMinEnabled = value;
                    this.SetChanged(nameof(SPC_Min));
                    // The value string and the count string both read this flag, so they must be
                    // refreshed after it changes.
                    SetChanged("SpcMinValueString");
                    SetChanged("SpcCountString");
                }
            }
        }

        /// <summary>
        /// Maxima
        /// </summary>
        public bool SPC_Max
        {
            get
            {
                return spcMaxEnabled;
            }
            set
            {
                if (spcMaxEnabled != value)
                {
                    if (!InUndoRedo)
                    {
                        this.SetChanging(nameof(SPC_Max));
                    }
                    spcMaxEnabled = value;
                    this.SetChanged(nameof(SPC_Max));
                    SetChanged("SpcMaxValueString");
                    SetChanged("SpcCountString");
                }
            }
        }

        /// <summary>
        /// Medgiva
        /// </summary>
        public bool SPC_Average
        {
            get
            {
                return spcAverageEnabled;
            }
            set
            {
                if (spcAverageEnabled != value)
                {
                    if (!InUndoRedo)
                    {
                        this.SetChanging(nameof(SPC_Average));
                    }
                    spcAverageEnabled = value;
                    this.SetChanged(nameof(SPC_Average));
                    SetChanged("SpcAvgValueString");
                    SetChanged("SpcCountString");
                }
            }
        }

        /// <summary>
        /// Standard deviation
        /// </summary>
        public bool SPC_StandardDeviation
        {
            get
            {
                return spcStdDevEnabled;
            }
            set
            {
                if (spcStdDevEnabled != value)
                {
                    if (!InUndoRedo)
                    {
                        this.SetChanging(nameof(SPC_StandardDeviation));
                    }
                    spcStdDevEnabled = value;
                    this.SetChanged(nameof(SPC_StandardDeviation));
                    SetChanged("SpcDevValueString");
                    SetChanged("SpcCountString");
                }
            }
        }

        /// <summary>
        /// Stores the zero-based index. Spc_StandardDeviationSigma derives the multiplier from it.
        /// </summary>
        public int Spc_StandardDeviationSigmaIndex
        {
            get
            {
                return sigmaIndex;
            }
            set
            {
                if (sigmaIndex != value)
                {
                    if (!InUndoRedo)
                    {
                        this.SetChanging(nameof(Spc_StandardDeviationSigmaIndex));
                    }
                    sigmaIndex = value;
                    this.SetChanged(nameof(Spc_StandardDeviationSigmaIndex));
                }
            }
        }

        public int Spc_StandardDeviationSigma
        {
            get
            {
                // Adds one to the index. For example, index 2 gives 3.
                return sigmaIndex + 1;
            }
        }

        /// <summary>
        /// Builds the pen through the three-argument overload, then calls InitializeSource with the
        /// plotter, initial duration and end date before returning it as IPena.
        /// </summary>
        public Microsoft.Research.DynamicDataDisplay.IPena CreateSpcPen(string type, double thickness, int indexLineStyle, ChartPlotter plotter, TimeSpan initialDuration, DateTime endDate)
        {
            var s = CreateSpcPen(type, thickness, indexLineStyle);
            s.InitializeSource(plotter, initialDuration, endDate);
            return s;
        }

        public Pena CreateSpcPen(string type, double thickness, int indexLineStyle)
        {
            // The new pen takes GPenColor, so it matches this pen's color. Its tag joins this
            // pen's Tag and the type with an underscore, so "T1" and "Max" give "T1_Max". It is
            // kept out of the legend and marked with IsSpc.
            var p = new Pena(GPenColor)
            {
                Tag = Tag + "_" + type,
                ShowInLegend = false,
                IsSpc = true,
                Thickness = thickness,
                IndexLineStyle = indexLineStyle,
            };

            return p;
        }
    }
}
