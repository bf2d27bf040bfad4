using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite;
using ScottPlot;
using ServiceCommonTypes;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Security.Cryptography;
using ScottPlot.Plottables;
using WPFHelpers.Controls;
using AlarmsEditor.Objects;
using static System.Collections.Specialized.BitVector32;

namespace Graphics.Objects.Trend
{
    /// <summary>
    ///     Trend component implementation
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {

        #region Properties

#if false // repeat of TrendScottPlotObject.xaml.cs
        public bool IsYAxisUnlocked
        {
            get
            {
                return isPenAreaVisible;
            }
            set
            {
                // Returning on an unchanged value leaves both icon visibilities as they are.
                if (isPenAreaVisible == value)
                {
                    return;
                }

                isPenAreaVisible = value;

                // The two lock icons always take opposite states. Unlocked shows the forbidden
                // icon and collapses the lock icon.
                YAxisLockForbiddenIconVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                YAxisLockIconVisibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }
#endif


        public Visibility YAxisLockForbiddenIconVisibility
        {
            set
            {
                // Skipping equal values stops redundant PropertyChanged notifications to the bound
                // icon.
                if (value == toolbarVisibility)
                {
                    return;
                }
                toolbarVisibility = value;
                RaisePropertyChanged("YAxisLockForbiddenIconVisibility");
            }
            get
            {
                return toolbarVisibility;
            }
        }


        public Visibility YAxisLockIconVisibility
        {
            set
            {
                // Skipping equal values stops redundant PropertyChanged notifications to the bound
                // icon.
                if (value == yAxisLockIconVisibility)
                {
                    return;
                }
                yAxisLockIconVisibility = value;
                RaisePropertyChanged("YAxisLockIconVisibility");
            }
            get
            {
                return yAxisLockIconVisibility;
            }
        }


        private void ApplyAxisLimits()
        {
            // This applies the limits captured by CollectVisibleAxes. If that has not run, or
            // found no qualifying axis, nothing changes.
            foreach (var values in axisRanges)
            {
                double Min = values.Item1;
                double Max = values.Item2;
                var axis = values.Item3;
                // Assegna il valore già calcolato
                axis.Min = Min;
                axis.Max = Max;
            }
        }
        void CollectVisibleAxes()
        {
            // Clearing first means each call replaces the previous snapshot, so repeated calls
            // never pile up duplicate entries for the same axis.
            axisRanges.Clear();

            // When scaling is disabled, only the left axis is recorded, whatever its label or
            // limits, so a later restore touches that axis alone.
            if (!IsScaleEnabled)
            {
                axisRanges.Add((Trend.Plot.Axes.Left.Min, Trend.Plot.Axes.Left.Max, Trend.Plot.Axes.Left));
                return;
            }

            // Crea l'elenco degli assi da processare
            foreach (var axis in Trend.Plot.Axes.GetAxes())
            {
                // Only labelled axes are recorded; unlabelled axes keep whatever limits they have
                // when the ranges are applied again.
                if (string.IsNullOrWhiteSpace(axis.Label.Text))
                {
                    // Asse senza etichetta, ignora
                    continue;  
                }
                else
                {
                    // Asse con etichetta, verifica se aggiungerlo agli assi rilevanti
                    if (double.IsNaN(axis.Min))
                    {
                        continue;
                    }
                    if (double.IsNaN(axis.Max))
                    {
                        continue;
                    }
                }
                axisRanges.Add((axis.Min, axis.Max, axis));
            }
        }




        public bool ShowTooltipInfo
        {
            get
            {
                return isMenuLoaded;
            }
            set
            {
                if (isMenuLoaded == value)
                {
                    return;
                }

                isMenuLoaded = value;
                RaisePropertyChanged("ShowTooltipInfo");
            }
        }

        #endregion
        #region Event handlers

        private void OnLockYAxisClick(object sender, RoutedEventArgs e)
        {
            // Each click flips the lock state, and the setter updates both icons.
            IsYAxisUnlocked = !IsYAxisUnlocked;
        }

        #endregion

        #region Private methods

        public void SetMenuDefaultSaveImageFilename(string trendName)
        {
            // This is a no-op when Trend is null or its menu is not a WpfPlotMenu.
            if (this.Trend?.Menu is not ScottPlot.WPF.WpfPlotMenu menu)
                return;

            menu.DefaultSaveImageFilename = trendName;
        }

        #endregion

    }
}
