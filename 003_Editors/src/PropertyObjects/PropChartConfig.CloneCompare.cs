/*
 * Compares and merges chart configurations, and reports a validation error for WPF binding. Clone
 * makes a new instance of this object's runtime type and copies in only the settings that this
 * object and the argument share, so every setting that differs keeps the new instance's default.
 * CompareTo is an equality test only: it returns 0 when IsCompatible accepts both chart types and
 * the categories, series, text categories, display flags and colours all match, and 1 otherwise.
 * Error and the string indexer implement IDataErrorInfo and attach the one stored error text to
 * StrCategories alone.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Kernel;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo,
                                   IScreenTagProperty
    {
        /// <summary>
        /// The argument is the config to intersect with, not a source to copy. The result is null
        /// when obj is not a PropChartConfig; otherwise it is a fresh object holding clones of the
        /// values both sides share.
        /// </summary>
        public virtual object Clone(object obj)
        {
            PropChartConfig propChartConfig = obj as PropChartConfig;
            if (propChartConfig == null)
                return null;
            // Creating the instance from GetType() makes a derived config yield a derived result.
            // Activator.CreateInstance needs that type to have a public parameterless constructor.
            var propChartConfig2 = Activator.CreateInstance(GetType()) as PropChartConfig;

            // ChartType is copied only on an exact CompareTo match. Unlike CompareTo below, this
            // does not use IsCompatible, so chart type indices 3 and 4 leave the result's
            // ChartType at its default.
            if (this.ChartType.CompareTo(propChartConfig.ChartType) == 0)
            {
                propChartConfig2.ChartType = this.ChartType.Clone() as PropCombo;
            }

            if (this.IsCategoriesEquals(propChartConfig.Categories))
            {
                propChartConfig2.Categories = this.Categories.Clone() as PHIObservableCollectionWpf<ChartValue>;
            }

            if (this.IsSeriesEquals(propChartConfig.Series))
            {
                propChartConfig2.Series = this.Series.Clone() as PHIObservableCollectionWpf<Serie>;
            }

            // The selected series is merged only when both sides have one; if either is null, the
            // result keeps its default.
            if (this.SelectedSerie != null && propChartConfig.SelectedSerie != null)
            {
                    if (this.SelectedSerie.CompareTo(propChartConfig.SelectedSerie) == 0)
                    {
                        propChartConfig2.SelectedSerie = this.SelectedSerie.Clone() as Serie;
                    }
            }
         
            // This compares values, not references, so two separately built InitialPointsCount
            // objects holding the same setting are merged here.
            if (this.InitialPointsCount.CompareTo(propChartConfig.InitialPointsCount) == 0)
            {
                propChartConfig2.InitialPointsCount = this.InitialPointsCount.Clone() as PropEditInt;
            }
        
            // These two settings are compared with == and assigned directly rather than cloned.
            if (this.SeriesIndex == propChartConfig.SeriesIndex)
                propChartConfig2.SeriesIndex = this.SeriesIndex;

            if (this.ShowChartType == propChartConfig.ShowChartType)
                propChartConfig2.ShowChartType = this.ShowChartType;

            if (this.StrCategories.CompareTo(propChartConfig.StrCategories) == 0)
            {
                propChartConfig2.StrCategories = this.StrCategories.Clone() as string;
            }

            if (this.ShowMarkers.CompareTo(propChartConfig.ShowMarkers) == 0)
            {
                propChartConfig2.ShowMarkers = this.ShowMarkers.Clone() as PropBool;
            }   

            if (this.ShowGridBorder.CompareTo(propChartConfig.ShowGridBorder) == 0)
            {
                propChartConfig2.ShowGridBorder = this.ShowGridBorder.Clone() as PropBool;
            }

            if (this.ShowVerticalLines.CompareTo(propChartConfig.ShowVerticalLines) == 0)
            {
                propChartConfig2.ShowVerticalLines = this.ShowVerticalLines.Clone() as PropBool;
            }

            if (this.ShowHorizontalLines.CompareTo(propChartConfig.ShowHorizontalLines) == 0)
            {
                propChartConfig2.ShowHorizontalLines = this.ShowHorizontalLines.Clone() as PropBool;
            }

            if (this.AxisColor.CompareTo(propChartConfig.AxisColor) == 0)
            {
                propChartConfig2.AxisColor = this.AxisColor.Clone() as PropBrush;
            }

            if (this.BackgroundColor.CompareTo(propChartConfig.BackgroundColor) == 0)
            {
                propChartConfig2.BackgroundColor = this.BackgroundColor.Clone() as PropBrush;
            }

            if (this.PlotAreaColor.CompareTo(propChartConfig.PlotAreaColor) == 0)
            {
                propChartConfig2.PlotAreaColor = this.PlotAreaColor.Clone() as PropBrush;
            }

            if (this.TitleColor.CompareTo(propChartConfig.TitleColor) == 0)
            {
                propChartConfig2.TitleColor = this.TitleColor.Clone() as PropBrush;
            }

            if (this.LegendColor.CompareTo(propChartConfig.LegendColor) == 0)
            {
                propChartConfig2.LegendColor = this.LegendColor.Clone() as PropBrush;
            }

            // ShowLine and HistoricalData are not merged, so the result holds its own defaults for
            // them even when both sides agree.
            return propChartConfig2;
        }

        /// <summary>
        /// Two configs are compatible when their chart type indices are equal, or when one is 3 and
        /// the other is 4. For example, 3 with 4 gives true, 2 with 2 gives true, and 2 with 5
        /// gives false.
        /// </summary>
        public bool IsCompatible(object obj)
        {
            PropChartConfig conf = obj as PropChartConfig;

            if (conf.ChartType.SelectedIndex == 3 && this.ChartType.SelectedIndex == 4)
                return true;

            if (this.ChartType.SelectedIndex == 3 && conf.ChartType.SelectedIndex == 4)
                return true;

            if (conf.ChartType.SelectedIndex != this.ChartType.SelectedIndex)
                return false;

            return true;
        }

        /// <summary>
        /// This method never returns a negative value, so it cannot order configs and only answers
        /// whether they match. The first check that differs returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            PropChartConfig propChartConfig = obj as PropChartConfig;
            if (propChartConfig == null)
                return 1;
            if (!this.IsCompatible(propChartConfig))
                return 1;
            if (!this.IsCategoriesEquals(propChartConfig.Categories))
                return 1;

            if (!this.IsSeriesEquals(propChartConfig.Series))
                return 1;

            // This side is read through its backing fields and the other side through its
            // properties. InitialPointsCount, SeriesIndex, ShowChartType and SelectedSerie are not
            // checked, so configs that differ only in those compare as 0.
            if (this.showMarkers.CompareTo(propChartConfig.ShowMarkers) != 0)
                return 1;

            if (this.StrCategories.CompareTo(propChartConfig.StrCategories) != 0)
                return 1;

            if (this.m_bShowLine.CompareTo(propChartConfig.ShowLine) != 0)
                return 1;

            if (this.m_bHistoricalData.CompareTo(propChartConfig.HistoricalData) != 0)
                return 1;

            if (this.plotAreaColor.CompareTo(propChartConfig.PlotAreaColor) != 0)
                return 1;

            if (this.axisColor.CompareTo(propChartConfig.AxisColor) != 0)
                return 1;

            if (this.backgroundColor.CompareTo(propChartConfig.BackgroundColor) != 0)
                return 1;

            if (this.titleColor.CompareTo(propChartConfig.TitleColor) != 0)
                return 1;

            if (this.legendColor.CompareTo(propChartConfig.LegendColor) != 0)
                return 1;

            if (this.m_bShowGridBorder.CompareTo(propChartConfig.ShowGridBorder) != 0)
                return 1;

            if (this.m_bShowVerticalLines.CompareTo(propChartConfig.ShowVerticalLines) != 0)
                return 1;

            if (this.m_bShowHorizontalLines.CompareTo(propChartConfig.ShowHorizontalLines) != 0)
                return 1;
            return 0;
        }



        public string Error
        {
            get
            {
                return this.error;
            }
            set
            {
                // SetChanged raises the change notification for Error, so bindings that show the
                // error refresh when it is set.
                this.error = value;
                this.SetChanged("Error");
            }
        }

        /// <summary>
        /// Only the StrCategories column reports the stored error. Every other column gets an empty
        /// string, which WPF treats as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "StrCategories")
                {
                    return this.Error;
                }
                return string.Empty;
            }
        }
    }
}
