using Graphics.Objects.Properties;
using ICSharpCode.AvalonEdit.Editing;
using Kernel;
using Kernel.History;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Graphics.Objects.Trend
{
    #region Pluma Trending
    /// <summary>
    /// Clase que representa una pluma de trending
    /// </summary>
    public partial class Pena : IPena
    {
        #region Cloneable Members

        /// <summary>
        /// Metodo que realiza un clon del objeto
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The brush is cloned rather than shared, so editing the clone's color leaves this pen
            // unchanged. Data sources and the ScottPlot value are not copied.
            return new Pena(GPenColor.Clone() as GPropBrush)
            {
                Tag = Tag,
                Description = Description,
                Nro = Nro,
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
                Spc_StandardDeviationSigmaIndex = Spc_StandardDeviationSigmaIndex,
            };
        }

        #endregion

        #region IComparable Members

#if false // repeat of Pena.6.cs
        /// <summary>
        /// Metodo que realiza la comparacion con otro objeto para saber si es identico
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            var other = obj as Pena;
            if (other == null) return 1;
            // Any differing field returns 1, never -1, so the result only tells equal from not
            // equal and cannot be used for ordering.
            if (other.Tag != Tag || other.Description != Description || other.Nro != Nro) return 1;
            // Color equality is delegated to GPenColor.CompareTo, so it follows that brush's own
            // rules.
            if (other.GPenColor.CompareTo(GPenColor) != 0 || other.IsInterpol != IsInterpol || other.SPC_Min != SPC_Min) return 1;
            if (other.SPC_Max != SPC_Max || other.SPC_Average != SPC_Average) return 1;
            if (other.SPC_StandardDeviation != SPC_StandardDeviation || other.Spc_StandardDeviationSigmaIndex != Spc_StandardDeviationSigmaIndex) return 1;
            // ShowInLegend and IndexMarkerType are copied by Clone but not compared, so pens that
            // differ only there compare as equal.
            if (other.Thickness != Thickness || other.IndexLineStyle != IndexLineStyle) return 1;

            double? otherMin = other.Min;
            double? otherMax = other.Max;
            double? thisMin = Min;
            double? thisMax = Max;
            // Min and Max are compared as nullable doubles, so two unset limits are equal and an
            // unset limit never equals a set one.
            if (otherMin != thisMin || otherMax != thisMax) return 1;
            return 0;
        }
#endif

        #endregion

        #region SPC

        /// <summary>
        /// Assumes Source is an ObservableDataSource of ITimedDataPoint; any other source type
        /// makes the cast throw.
        /// </summary>
        public void UpdateSpcFromUpdateOnDuration(DateTime startDate, DateTime endDate, System.Windows.Threading.Dispatcher dispatcher)
        {
            var firstSettedPoint = true;
            foreach (var item in Source.Collection)
            {
                // Virtual points are skipped, so only real DatePoints are restamped; the cast
                // below assumes every non-virtual item is a DatePoint and throws otherwise.
                if (item is VirtualDatePoint)
                    continue;
                // The first real point takes startDate and every later one takes endDate, so an
                // SPC line spans the range. With three real points, the timestamps become start,
                // end, end.
                if (firstSettedPoint)
                {
                    ((DatePoint)item).Timestamp = startDate;
                    firstSettedPoint = false;
                }
                else
                {
                    ((DatePoint)item).Timestamp = endDate;
                }
            }
            // Runs after the restamping so the leading virtual point is rebuilt from the new
            // timestamps.
            Source.UpdateFirstVirtualPoint(dispatcher);
        }

        #endregion

        #region ScottPlot

#if false // repeat of Pena.6.cs
        /// <summary>
        /// Inicializa la lista de estilos de linea de las plumas para scottplot
        /// </summary>
        public void InitLinceStyleSourceForScottPlot()
        {
            labels = new List<string>{
                "_______",
                "_  _  _  _",
                "_ _ _ _ _",
                "..............",
            };
        }

        /// <summary>
        /// Fuente de datos para el ScottPlot a usar en la pluma
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ScottPlotValue ScottPlotSource
        {
            get { return plotValue; }
        }

        /// <summary>
        /// Inicializa las fuentes de datos para el ScottPlot de la pluma
        /// </summary>
        public void InitScottPlotSource()
        {
            // Keeps an existing plot value, so calling this again does not drop plotted data; the
            // line style labels are rebuilt every time.
            if (plotValue is null)
                plotValue = new ScottPlotValue();
            InitLinceStyleSourceForScottPlot();
        }

        /// <summary>
        /// Reinicia las fuentes de datos para el ScottPlot de la pluma
        /// </summary>
        public void ResetScottPlotSource()
        {
            // Clears the existing plot value in place instead of replacing it, so holders of
            // ScottPlotSource keep a valid reference.
            if (plotValue is not null)
                plotValue.ResetScottPlotSource();
            else
                plotValue = new ScottPlotValue();
        }

        /// <summary>
        /// Comprueba que el largo de los valores e instantes coincidan para el ScottPlot de la pluma 
        /// y si no intenta actualizar sus datos
        /// </summary>
        /// <param name="newLenght">Largo de instantes esperado</param>
        /// <returns></returns>
        public bool CheckScottPlotValuesLength(int newLenght)
        {
            if (plotValue is not null)
                return plotValue.CheckValuesLength(newLenght);
            // Returns false when no plot value exists, the same result as a length mismatch.
            return false;
        }

        /// <summary>
        /// Comprueba que el largo de los valores e instantes coincidan para el ScottPlot de la pluma 
        /// y si no intenta actualizar sus datos
        /// </summary>
        /// <returns></returns>
        public bool CheckScottPlotValuesLength()
        {
            if (plotValue is not null)
                return plotValue.CheckValuesLength();
            return false;
        }

        /// <summary>
        /// Agrega un dato para darle un fin a la grafica
        /// </summary>
        public void AddFakePoint()
        {
            // Adding points is a silent no-op until InitScottPlotSource or ResetScottPlotSource
            // has created the plot value.
            if (plotValue is null) return;
            plotValue.AddFakePoint();
        }

        /// <summary>
        /// Agrega un punto real a la pluma
        /// </summary>
        /// <param name="xValue">instante</param>
        /// <param name="yValue">valor</param>
        public void AddRealPoint(double xValue, double yValue)
        {
            if (plotValue is null) return;
            plotValue.AddRealPoint(xValue, yValue);
        }

        /// <summary>
        /// Agrega un conjunto de puntos reales a la pluma
        /// </summary>
        /// <param name="xValues"></param>
        /// <param name="yValues"></param>
        public void AddRealPoints(double[] xValues, double[] yValues)
        {
            if (plotValue is null) return;
            plotValue.AddRealPoints(xValues, yValues);
        }
#endif

        #endregion

        #region Undo/Redo

#if false // repeat of Pena.6.cs
        /// <summary>
        /// Returns null rather than an empty array when the plot source was never initialized, so
        /// callers must check for null.
        /// </summary>
        public HistoryItem[] GetOnlinePoints()
        {
            if (plotValue is null) return null;
            // Point keys are OLE Automation dates, and FromOADate turns them back into DateTime. A
            // key of 0 becomes 30 Dec 1899.
            var points = plotValue.GetOnlinePoints();
            HistoryItem[] newPoints = new HistoryItem[points.Count];
            var i = 0;
            foreach (var p in points)
            {
                var item = new HistoryItem
                {
                    Timestamp = DateTime.FromOADate(p.Key),
                    TagName = Tag,
                    Value = p.Value.ToString()
                };

                newPoints[i] = item;
                i++;
            }

            return newPoints;
        }
#endif

        #endregion

        #region IPena

#if false // repeat of Pena.6.cs
        public string OTag
        {
            get
            {
                // Falls back to the raw Tag when the tag cannot be resolved, so the result is
                // non-null whenever Tag is.
                var tag = ResolveTag(true);
                if (tag != null)
                    return tag.Name.ValueString;
                else
                    return Tag;
            }
        }
#endif
        #endregion

#if false // repeat of Pena.6.cs
        /// <summary>
        /// Metodo que notifica los cambios en las propiedades
        /// </summary>
        public void SetNotificationChanges()
        {
            // Registers the handler each time it is called, so repeated calls may deliver one
            // change more than once.
            GPenColor.RegisterOnPropertyChanged(OnGPenColorChanged);
        }
#endif

        /// <summary>
        /// Metodo que realiza las acciones cuando la propiedad de GPenColor cambia
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGPenColorChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignores notifications from any brush other than the current GPenColor, such as one
            // that has since been replaced.
            if (sender != GPenColor) return;
            // A non-solid selected brush makes PenColor null.
            PenColor = GPenColor.SelectedBrush as SolidColorBrush;
        }



#if false // repeat of Pena.6.cs
        public string TagDescription
        {
            get
            {
                return ToString();
            }
        }

        public Visibility ShowTagPicker
        {
            get
            {
                return showTagPicker;
            }
            set
            {
                // Raises the change notification only on a real change, which avoids redundant UI
                // refreshes.
                if (showTagPicker == value) return;
                showTagPicker = value;
                SetChanged(nameof(ShowTagPicker));
            }
        }

        [System.ComponentModel.Browsable(false)]
        public IDocumentLogic CompiledObject
        {
            get
            {
                return compiledObject;
            }
            set
            {
                if (compiledObject == value) return;
                compiledObject = value;
            }
        }

        public Dictionary<string, string> ScreenTags
        {
            get
            {
                return properties;
            }
            set
            {
                properties = value;
            }
        }

        public bool InUndoRedo
        {
            get
            {
                return inUndoRedo;
            }
            set
            {
                if (Equals(inUndoRedo, value))
                    return;
                inUndoRedo = value;
            }
        }
#endif
    }
    #endregion
}
