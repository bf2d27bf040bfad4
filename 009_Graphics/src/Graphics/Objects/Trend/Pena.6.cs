/*
 * This part of the Pena class sets up a pen's default styling, compares pens field by field, and
 * passes plotting work to a ScottPlotValue held in plotValue. The point-adding methods do nothing,
 * and the length checks return false, while plotValue is null, so InitScottPlotSource or
 * ResetScottPlotSource must run before any points are stored. GetOnlinePoints turns the stored
 * online points back into HistoryItem records for the pen's tag. The tag properties resolve the
 * tag through ResolveTag, and SetNotificationChanges makes PenColor follow changes to the
 * GPenColor brush property.
 */
using System;
using System.Windows.Media;
using ConfigSuite;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using System.Xml.Schema;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Graphics.Objects.Properties;
using Kernel.History;

namespace Graphics.Objects.Trend
{
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// With no brush property given, PenColor is set straight to black; otherwise GPenColor
        /// takes the given object. Either way the pen starts with thickness 1, interpolation on and
        /// SPC off.
        /// </summary>
        public Pena(GPropBrush gp = null)
        {
            Thickness = 1d;
            if(gp == null)
            {
                PenColor = Brushes.Black;
            }
            else
            {
                GPenColor = gp;
            }
            IsInterpol = true;
            IsSpc = false;
        }

        #region Propiedades

        [BrowsableAttribute(false)]
        public ScottPlotValue ScottPlotSource
        {
            get { return plotValue; }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Returns 0 only when every listed field matches. It returns 1 for a null or non-Pena
        /// argument or at the first field that differs, and never a negative value, so it works as
        /// an equality test rather than an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            Pena p = obj as Pena;
            if(p == null)
                return 1;
            if(p.Tag != this.Tag)
            {
                return 1;
            }
            else if(p.Description != this.Description)
            {
                return 1;
            }
            else if(p.GPenColor.CompareTo(GPenColor)!=0)
            {
                return 1;
            }
            else if(p.Thickness != Thickness)
            {
                return 1;
            }
            else if(p.IndexLineStyle != IndexLineStyle)
            {
                    return 1;
            }
            else if(p.Min != Min)
            {
                return 1;
            }
            else if(p.Max != Max)
            {
                return 1;
            }
            else if(p.OrderNumber != this.OrderNumber)
            {
                return 1;
            }
            else if(p.IsInterpol != IsInterpol)
            {
                    return 1;
            }
            else if(p.SPC_Min != SPC_Min)
            {
                return 1;
            }
            else if (p.SPC_Max != SPC_Max)
            {
                return 1;
            }
            else if (p.SPC_Average != SPC_Average)
            {
                return 1;
            }
            else if (p.SPC_StandardDeviation != SPC_StandardDeviation)
            {
                return 1;
            }
            else if (p.Spc_StandardDeviationSigmaIndex != Spc_StandardDeviationSigmaIndex)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Replaces labels on every call with four text drawings of line styles, running from solid
        /// to dotted.
        /// </summary>
        public void InitLinceStyleSourceForScottPlot()
        {            
            labels = new List<string>()
            {
                "_______",
                "_  _  _  _",
                "_ _ _ _ _",
                ".............."
            };
        }

        /// <summary>
        /// Creates plotValue only when it is absent, so points already stored are kept, but labels
        /// are rebuilt every time.
        /// </summary>
        public void InitScottPlotSource()
        {
            if(plotValue == null)
            {
                plotValue = new ScottPlotValue();
            }
            InitLinceStyleSourceForScottPlot();
        }

        /// <summary>
        /// Unlike InitScottPlotSource, an existing source is reset in place rather than replaced,
        /// and labels are left unchanged.
        /// </summary>
        public void ResetScottPlotSource()
        {
            if(plotValue == null)
            {
                plotValue = new ScottPlotValue();
            }
            else
            {
                plotValue.ResetScottPlotSource();
            }
        }

        /// <summary>
        /// Returns false when there is no source; otherwise the answer comes from
        /// ScottPlotValue.CheckValuesLength with the given length.
        /// </summary>
        public bool CheckScottPlotValuesLength(int newLenght)
        {
            if(plotValue == null)
            {
                return false;
            }
            else
            {
                return plotValue.CheckValuesLength(newLenght);
            }
        }

        public bool CheckScottPlotValuesLength()
        {
            if(plotValue == null)
            {
                return false;
            }
            else
            {
                return plotValue.CheckValuesLength();
            }
        }

        /// <summary>
        /// Ignored without error when plotValue is null, as are AddRealPoint and AddRealPoints.
        /// </summary>
        public void AddFakePoint()
        {
            if(plotValue != null)
            {
                plotValue.AddFakePoint();
            }
        }

        public void AddRealPoint(double xValue, double yValue)
        {
            if(plotValue == null)
            {
                return;
            }
            plotValue.AddRealPoint(xValue,yValue);
        }

        public void AddRealPoints(double[] xValues, double[] yValues)
        {
            if(plotValue != null)
            {
                plotValue.AddRealPoints(xValues,yValues);
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when there is no plot source. Each key is an OLE
        /// Automation date whose fraction is the time of day, so a fraction of .25 becomes 06:00.
        /// Each value is stored as text through ToString, which uses the current culture.
        /// </summary>
        public Kernel.History.HistoryItem[] GetOnlinePoints()
        {
            Kernel.History.HistoryItem[] Ret = null;
            int Nro = 0;
            if(plotValue != null)
            {
                Dictionary<double,double> D = plotValue.GetOnlinePoints();
                Ret = new HistoryItem[D.Count];
                Nro = 0;
                foreach(KeyValuePair<double,double> par in D)
                {
                    HistoryItem itm = new HistoryItem();
                    itm.TagName = this.Tag;
                    itm.Value = par.Value.ToString();
                    itm.Timestamp = DateTime.FromOADate(par.Key);
                    Ret[Nro] = itm;
                    Nro++;
                }
            }
            return Ret;
        }
        /// <summary>
        /// Returns the resolved tag's name, or the raw Tag string when ResolveTag(true) finds
        /// nothing.
        /// </summary>
        public string OTag
        {
            get
            {
                ITag OTag = this.ResolveTag(true);
                if(OTag != null)
                {
                    return OTag.Name.ValueString;
                }
                return this.Tag;
            }
        }


        /// <summary>
        /// The text comes entirely from this class's ToString.
        /// </summary>
        public string TagDescription
        {
            get
            {
                return ToString();
            }
        }
        /// <summary>
        /// PenColor follows later changes to GPenColor only after this has been called.
        /// </summary>
        public void SetNotificationChanges()
        {
            GPenColor.RegisterOnPropertyChanged(OnPenColorPropertyChanged);
        }
        
        void OnPenColorPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            // Events from a brush object that is no longer GPenColor are ignored. The as cast
            // gives null when the selected brush is not a SolidColorBrush.
            if(s == this.GPenColor)
            {
                this.PenColor = GPenColor.SelectedBrush as SolidColorBrush;
            }
        }


        public Visibility ShowTagPicker
        {
            get { return tagPickerVisibility; }
            set
            {
                // Returns early when the value is unchanged, so no notification is raised.
                if(tagPickerVisibility == value)
                    return;
                tagPickerVisibility = value;
                SetChanged("ShowTagPicker");
            }
        }
        [BrowsableAttribute(false)]
        public IDocumentLogic CompiledObject
        {
            get { return compiledDocument; }
            set
            {
                compiledDocument = value;
            }
        }
        public Dictionary<string,string> ScreenTags
        {
            get { return metadata; }
            set { metadata = value; }
        }
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set { inUndoRedo = value; }
        }

        public bool IsValidPena
        {
            // The getter calls ResolveTag(true) before reading isUpdating, which the setter writes
            // directly.
            get
            {
                ResolveTag(true);
                return isUpdating;
            }
            set
            {
                isUpdating = value;
            }
        }
        public ScaleTransform RescaleScaleTransform
        {
            // When no transform has been set, each read returns a new identity transform (scale 1,
            // 1) that is not stored, so changes made to it are lost.
            get
            {
                ScaleTransform transform = rescaleTransform;
                if(transform == null)
                {
                    transform = new ScaleTransform();
                    transform.ScaleX = 1d;
                    transform.ScaleY = 1d;
                }
                return transform;
            }
            set
            {
                rescaleTransform = value;
                SetChanged("RescaleScaleTransform");
            }
        }

        #endregion

    }
}
