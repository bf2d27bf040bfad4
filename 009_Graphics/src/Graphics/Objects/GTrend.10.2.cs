/*
 * Readies a trend display: it finalizes online points, resets each initial pen's scale and pending
 * points, and seeds every pen that has a tag property with that tag's current real value. It then
 * matches the viewport's paused state to the StartPaused setting and starts the thread, the
 * initial fit timer and the worker.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Graphics.Objects.Trend;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_GTrend")]
    [DataContract(Name = "GTrend", Namespace = "Graphics.Objects")]
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals 
    {
        public override void InitializeCacheFunctions() {
            base.InitializeCacheFunctions();
            suiteTrendObject.FinalizeOnlinePoints();
            suiteTrendObject.trendObject.RegisterUpdateAllScalesEvent(false);
            foreach(Pena pen in TrendDefinitions.InitialPens) {
                pen.ResetMinMaxScale();
                pen.ResetPointsToAdd();
                ITagProperty tagProperty = pen.getPenaTagProperty();
                if (tagProperty != null) {
                    // The cast requires the pen's source to be an ObservableDataSource of
                    // ITimedDataPoint; any other source type throws InvalidCastException here.
                    ObservableCollection<ITimedDataPoint> collection = ((ObservableDataSource<ITimedDataPoint>)(pen.Source)).Collection;
                    DatePoint point = new DatePoint();
                    point.Value = tagProperty.ValueReal;
                    point.Timestamp = DateTime.Now;
                    collection.Add(point);
                    List<ITimedDataPoint> pointsToAdd = pen.PointsToAdd;
                    // A separate DatePoint goes into PointsToAdd, so the displayed collection and
                    // the pending list never share an instance. Each DateTime.Now call may give a
                    // slightly different timestamp.
                    DatePoint pointToAdd = new DatePoint();
                    pointToAdd.Value = tagProperty.ValueReal;
                    pointToAdd.Timestamp = DateTime.Now;
                    pointsToAdd.Add(pointToAdd);
                }
                // Runs for every pen, including those without a tag property.
                pen.Source.InitializeVirtualPoints(DateTime.Now, null);
                pen.IsCached = false;
            }
            bool isPaused = ((Plotter2D)suiteTrendObject.trendObject.Plotter).Viewport.IsPaused;
            if (TrendDefinitions.StartPaused) {
                // Pause or Play is called only when the current viewport state differs from the
                // setting, so an already matching state is left alone.
                if (!isPaused) {
                    Pause();
                }
            }
            else {
                if (isPaused) {
                    Play();
                }
            }
            suiteTrendObject.StartThread();
            suiteTrendObject.trendObject.HasInitScales = false;
            suiteTrendObject.trendObject.InitInitialFitTimer();
            StartWorker();
        }
    }
}
