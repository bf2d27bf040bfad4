/*
 * Maps a numeric legend-position code onto the control's alignment field and shows or hides
 * toolbar buttons from a set of flags. SetLegendAlignment only stores the chosen Alignment in the
 * shared alignment field, which other code of the class reads. UpdateControlVisibility shows each
 * toolbar only when at least one of its buttons is requested, then sets each of those buttons
 * visible or collapsed on its own.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ScottPlot;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Logica di interazione per TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Codes 0 to 3 pick upper left, upper center, lower left and lower center. Any other
        /// number, including a negative one, falls back to lower center, so 7 gives the same result
        /// as 3.
        /// </summary>
        private void SetLegendAlignment(int value)
        {
            switch (value)
            {
                case 0:
                    {
                        alignment = Alignment.UpperLeft;
                        break;
                    }

                case 1:
                    {
                        alignment = Alignment.UpperCenter;
                        break;
                    }

                case 2:
                    {
                        alignment = Alignment.LowerLeft;
                        break;
                    }

                case 3:
                    {
                        alignment = Alignment.LowerCenter;
                        break;
                    }

                default:
                    {
                        alignment = Alignment.LowerCenter;
                        break;
                    }
            }
        }

        /// <summary>
        /// Each flag stands for one button, and the buttons are grouped into toolbars. A toolbar
        /// whose flags are all false is collapsed as a whole, so it takes no space in the layout.
        /// </summary>
        private void UpdateControlVisibility(bool playButton, bool pauseButton, bool addPenButton, bool scaleButton, bool autoScaleButton, bool dataGridButton,
            bool zoomInButton, bool zoomOutButon, bool cursorsButton, bool tooltipButton, bool yLockButton, bool fitToNowButton, bool exportButton)
        {
            // Only these six flags decide the main toolbar. A call with just cursorsButton true
            // leaves this toolbar collapsed.
            if (playButton || pauseButton || addPenButton || scaleButton || autoScaleButton || fitToNowButton)
            {
                toolbarMain.Visibility = Visibility.Visible;

                btnPlay.Visibility = playButton == true ? Visibility.Visible : Visibility.Collapsed;
                btnPause.Visibility = pauseButton == true ? Visibility.Visible : Visibility.Collapsed;
                btnAddPen.Visibility = addPenButton == true ? Visibility.Visible : Visibility.Collapsed;
                btnScale.Visibility = scaleButton == true ? Visibility.Visible : Visibility.Collapsed;
                btnAutoScale.Visibility = autoScaleButton == true ? Visibility.Visible : Visibility.Collapsed;

                btnFitToNow.Visibility = fitToNowButton == true ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                // The buttons of a collapsed toolbar keep whatever visibility they had before.
                // They are set again only when a later call shows the toolbar.
                toolbarMain.Visibility = Visibility.Collapsed;
            }

            // The data grid, Y-axis lock and tooltip buttons share one toolbar, which stays
            // visible while any of them is requested.
            if (dataGridButton || yLockButton || tooltipButton)
            {
                toolbarMostraDatagrid.Visibility = Visibility.Visible;

                btMostraDataGrid.Visibility = dataGridButton == true ? Visibility.Visible : Visibility.Collapsed;

                btLockYAxis.Visibility = yLockButton == true ? Visibility.Visible : Visibility.Collapsed;
                btTooltip.Visibility = tooltipButton == true ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                toolbarMostraDatagrid.Visibility = Visibility.Collapsed;
            }

            if (zoomInButton || zoomOutButon)
            {
                toolarZoom.Visibility = Visibility.Visible;

                btZoomIn.Visibility = zoomInButton == true ? Visibility.Visible : Visibility.Collapsed;
                btZoomOut.Visibility = zoomOutButon == true ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                toolarZoom.Visibility = Visibility.Collapsed;
            }

            if (exportButton)
            {
                toolbarHandleFile.Visibility = Visibility.Visible;

                btnExportToCsv.Visibility = exportButton == true ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                toolbarHandleFile.Visibility = Visibility.Collapsed;
            }

            // This toolbar has no per-button handling here, so its single flag shows or hides the
            // whole toolbar directly.
            toolbarCursorColor.Visibility = cursorsButton == true ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
