using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ConfigSuite;
using Kernel;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Graphics.Objects.Trend;
using Graphics.Objects.Properties;


namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region "Update History"

        void ClearPenaData()
        {
            // Locking the pen collection keeps the clear from running while GetOnlineHistoryValues
            // is filling the same pens.
            lock (suiteTrendObject.trendObject.Penas)
            {
                // The cast assumes every pen's Source is an ObservableDataSource of
                // ITimedDataPoint; any other source type throws InvalidCastException here.
                foreach (Pena pena in suiteTrendObject.trendObject.Penas)
                    pena.Source.Collection.Clear();
            }
        }

#if false // repeat of GTrend.6.cs
        public void GetOnlineHistoryValues(DateTime start, DateTime end)
        {
            lock (suiteTrendObject.trendObject.Penas)
            {
                foreach (Pena pena in suiteTrendObject.trendObject.Penas)
                {
                    var tODPs = suiteTrendObject.GetTagOnlineValues(pena.Tag, start, end);
                    // Points are handed to the trend's own dispatcher, so this method can run off
                    // the UI thread while the pens are still filled on it.
                    pena.SetPoints(tODPs, suiteTrendObject.trendObject.Interval, suiteTrendObject.trendObject.Dispatcher);
                }
            }
        }

        void ScheduleHistoryUpdate(DateTime a, DateTime b)
        {
            TrendRefreshClosure cla = new TrendRefreshClosure();
            cla.Trend = this;
            cla.StartDate = a;
            cla.EndDate = b;

            // An empty span (start equal to end) schedules nothing, so no refresh is queued for a
            // zero-length range.
            if (cla.StartDate != cla.EndDate)
            {
                cla.IsLive = suiteTrendObject.trendObject.CanUpdateHistory;
                // Background priority lets pending input and rendering run before the history
                // reload; the closure carries the span and the live flag captured now, not at run
                // time.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(cla.RefreshTrendView));
            }
        }
#endif

        #endregion "Update History"

        #region "Events"

        void OnPreviewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only one preview is built per element: once isPreviewPending is set, later resizes
            // return here.
            if (IsSubscribed || isPreviewPending)
                return;

            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                UpdatePreview();
                isPreviewPending = true;
            }
        }
        void OnMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
            // Outside subscription mode clicks are marked handled so the chart cannot be panned or
            // zoomed.
            if (!IsSubscribed)
                e.Handled = true;
        }
        void OnMouseWheelScrolled(object sender, MouseWheelEventArgs e)
        {
            if (!IsSubscribed)
                e.Handled = true;

            if (suiteTrendObject != null)
            {
                // A wheel event within two seconds of the last interaction is always swallowed, so
                // rapid scrolling cannot pile up trend navigation.
                if (lastInteractionTime.AddSeconds(2d) > DateTime.Now)
                    e.Handled = true;
                else if (!suiteTrendObject.trendObject.CanHandleMouseAction)
                    e.Handled = true;
            }
        }

        #endregion "Events"

        #region "Overriders"

        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            // While the application is being validated no handlers are attached, but the brush
            // notification mode and expression events below still apply.
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                trendDefinitions.RegisterOnPropertyChanged(ProcessPropertyChanged);
                // Changing notifications are wired only in the editor and only when not
                // subscribed, for handlers that must see a value before it changes.
                if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
                    trendDefinitions.RegisterOnPropertyChanging(ProcessPropertyChanging);

                suiteTrendObject.trendObject.RegisterOnPropertyChanged(ProcessPropertyChanged);

                backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                plotAreaBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                plotAreaBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);

                numberOfDecimals.RegisterOnPropertyChanged(ProcessPropertyChanged);

                trendShownSettings.SetNotificationChanges(true);
                trendShownSettings.RegisterOnPropertyChanged(ProcessPropertyChanged);

                if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
                {
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);

                    plotAreaBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    plotAreaBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);

                    numberOfDecimals.RegisterOnPropertyChanging(ProcessPropertyChanging);

                    trendShownSettings.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }
            }

            backgroundBrush.SetNotificationChanges(IsSubscribed);
            plotAreaBrush.SetNotificationChanges(IsSubscribed);

            // The accept-expression handlers are added in the editor and removed otherwise, so the
            // same method also switches them off when the mode changes.
            if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
            {
                backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                plotAreaBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else
            {
                backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                plotAreaBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            return true;
        }
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            System.Windows.Threading.Dispatcher dispatcher;

            PropertyChangedRaiser raiser = new PropertyChangedRaiser();
            raiser.Owner = this;
            raiser.Sender = obj;
            raiser.ChangeArgs = e;

            // At runtime the change is raised later on the element's dispatcher; if that
            // dispatcher is null the change is dropped. In the editor it is handled at once on the
            // calling thread.
            if (RuntimeConfiguration.Program.IsRuntime)
            {
                if ((dispatcher = DispatcherObject) != null)
                    dispatcher.BeginInvoke(new Action(raiser.RaisePropertyChanged));
            }
            else
                OnSubPropertyChanged(raiser.Sender, raiser.ChangeArgs);
        }

        #endregion
    }
}
