/*
 * Shows or hides the columns of the pens grid, and then the grid itself, from a set of boolean
 * flags. Each column is matched by comparing its header with a localized string from StringTable,
 * and the matching flag sets that column to Visible or Hidden. If every column flag is false, the
 * grid is hidden at once and no column is touched. Otherwise, after the column loop, showGrid
 * alone decides whether the grid is shown.
 */
using ConfigSuite.Internationalization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Private methods
        /// <summary>
        /// Aggiorna la visibilità delle colonne della griglia delle penne
        /// </summary>
        private void UpdateGridColumnVisibility(bool showGrid, bool showTag, bool showDescription, bool showSample, bool showLineStyle, bool showThickness, bool showPenColor, bool showInterpolated, bool showMin, bool showCursorValue, bool showMax, bool showReset, bool showMarkerType, bool showLegend, bool showHide, bool showSpcName, bool showUntitled, bool showTagValue)
        {
            // showGrid is left out of this test on purpose. If no column would be shown, the grid
            // is hidden even when showGrid is true. For example, with showGrid true and all
            // seventeen column flags false, the method ends here with the grid Hidden.
            if (!(showTag || showDescription || showSample || showLineStyle || showThickness || showPenColor || showInterpolated || showMin || showCursorValue || showMax || showReset || showMarkerType || showLegend || showHide || showSpcName || showUntitled || showTagValue))
            {
                // Because of the early return, the columns keep whatever visibility they had
                // before. A later call with at least one column flag set will refresh them all.
                this.gridPens.Visibility = Visibility.Hidden;
                return;
            }
            // A column whose header matches none of the strings below falls through every branch,
            // so its visibility is never changed by this method.
            foreach (DataGridColumn col in gridPens.Columns)
            {
                // A column with no header is treated as untitled and follows showUntitled. This
                // check comes first so that the Equals calls below never run on a null header.
                if (col.Header == null)
                {
                    if (showUntitled)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Tag))
                {
                    // Matching uses Equals between the header object and the current StringTable
                    // text. The header must therefore hold exactly that localized value. A header
                    // built from a different culture's string, or set to a non-string object, will
                    // not match and is skipped.
                    if (showTag)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Description))
                {
                    if (showDescription)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Sample))
                {
                    // Each branch follows the same pattern: the flag chosen by the header decides
                    // Visible or Hidden for that one column. A column is never set to Collapsed
                    // here.
                    if (showSample)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_LineStyle))
                {
                    if (showLineStyle)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Thickness))
                {
                    if (showThickness)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_PenColor))
                {
                    if (showPenColor)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Interpolated))
                {
                    if (showInterpolated)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Min))
                {
                    if (showMin)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_CursorValue))
                {
                    if (showCursorValue)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_TagValue))
                {
                    // The chain stops at the first header that matches. If two StringTable entries
                    // ever held the same text, only the earlier branch (for example TagValue
                    // before Max) would take effect.
                    if (showTagValue)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Max))
                {
                    if (showMax)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Reset))
                {
                    if (showReset)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_MarkerType))
                {
                    if (showMarkerType)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_ShowLegend))
                {
                    if (showLegend)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.Trend_Grid_Hide))
                {
                    if (showHide)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
                else if (col.Header.Equals(StringTable.SPC_Name))
                {
                    // The SPC name column is matched against StringTable.SPC_Name instead of a
                    // Trend_Grid entry. It is still controlled by showSpcName in the same way as
                    // the other columns.
                    if (showSpcName)
                    {
                        col.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        col.Visibility = Visibility.Hidden;
                    }
                }
            }
            // This point is reached only when at least one column flag is true, so showGrid
            // decides the final grid visibility only in that case.
            if (showGrid)
            {
                this.gridPens.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden, rather than Collapsed, keeps the space the grid takes up in its parent's
                // layout while it is invisible.
                this.gridPens.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
