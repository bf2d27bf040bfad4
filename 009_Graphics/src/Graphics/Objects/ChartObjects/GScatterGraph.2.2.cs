/*
 * Wires a scatter or line chart's series to its axes and to change tracking. ConfigureSeriesAxes
 * handles a series event, forcing a linear dependent axis to include zero and then refreshing
 * rounding, grid lines and series min/max values. SetNotificationChanges subscribes change
 * handlers on the chart type, size, name, config and series collection, and any series collection
 * change marks "Series" as changed.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics;
using Editors;

namespace Graphics.Objects.ChartObjects
{
    public partial class GScatterGraph : GAbstractGraph
    {
        private void ConfigureSeriesAxes(object sender, RoutedEventArgs e)
        {
            // Language text is refreshed before any axis handling, for every sender.
            UpdateLanguageChanged();

            // Only line and scatter series get the origin extension, and only when their dependent
            // axis is a LinearAxis; other senders skip straight to the refresh calls below.
            if (sender is LineSeries)
            {
                // Wenn es sich um einen LineGraph handelt
                if ((((LineSeries)sender).ActualDependentRangeAxis) is LinearAxis)
                {
                    // Wenn die LinearAchse gewählt worden ist aktiviere ExtendToOrigin
                    ((LinearAxis)((LineSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;
                }
            }
            else if (sender is ScatterSeries)
            {
                // Wenn es sich um einen ScatterGraph handelt
                if ((((ScatterSeries)sender).ActualDependentRangeAxis) is LinearAxis)
                {
                    // Wenn die LinearAchse gewählt worden ist aktiviere ExtendToOrigin
                    ((LinearAxis)((ScatterSeries)sender).ActualDependentRangeAxis).ExtendRangeToOrigin = true;
                }
            }

            updateRoundValues();
            updateGridLinesVisibility();
            UpdateSeriesMinMaxValues();
        }

        /// <summary>
        /// Register all Notification changes
        /// </summary>
        public void SetNotificationChanges()
        {
            // Changing handlers are skipped when already subscribed or at runtime, but the changed
            // handlers below register on every call; IsSubscribed is not set here.
            if( IsSubscribed == false && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime )
            {
                Config.ChartType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                Size.RegisterOnPropertyChanging( ProcessPropertyChanging );
                Name.RegisterOnPropertyChanging( ProcessPropertyChanging );
                Config.RegisterOnPropertyChanging(ProcessPropertyChanging);
                Config.Series.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            Config.ChartType.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Size.RegisterOnPropertyChanged( ProcessPropertyChanged );
            Name.RegisterOnPropertyChanged( ProcessPropertyChanged );
            Config.RegisterOnPropertyChanged(ProcessPropertyChanged);
            // Series additions and removals go to Series_CollectionChanged instead of
            // ProcessPropertyChanged.
            Config.Series.RegisterOnCollectionChanged(Series_CollectionChanged);
        }

        public void Series_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Every collection action, whatever its kind, flags the same "Series" property.
            this.SetChanged( "Series" );
        }

        /// <summary>
        /// add the series to the chart
        /// </summary>
        /// <param name="serie"></param>
        private void AddSeriesToChart( DataPointSeries serie )
        {
            _chart.Series.Add( serie );
        }

        #region ICloneable Members

        public override object Clone()
        {
            // Adds nothing specific to this graph.
            return base.Clone();
        }
        #endregion
    }
}
