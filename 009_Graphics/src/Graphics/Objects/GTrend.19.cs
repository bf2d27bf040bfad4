using System.Collections.Generic;
using System.Windows.Input;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler,
                                  INumberOfDecimals
    {
        #region Methods

#if false // repeat of GTrend.19.2.cs
        public override void UpdateLanguageChanged()
        {
            // Descriptions are replaced with their looked-up values only when language support is
            // enabled; base.UpdateLanguageChanged runs in either case.
            if (LanguageHelper.IsLanguageEnabled)
            {
                foreach (Pena pena in TrendDefinitions.InitialPens)
                {
                    pena.Description = LanguageHelper.GetLanguageValue(pena.Description);
                }
            }

            base.UpdateLanguageChanged();
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // Single & rather than && so every validator runs and adds its errors to the list even
            // after an earlier one fails; the result is true only if all four pass.
            return base.Validate(ref errors, fileName)
                  & trendDefinitions.Validate("", ref errors,
                                              "Trend Configuration",
                                              Name.Text, fileName)
                  & backgroundBrush.Validate("", ref errors, "Background",
                                             Name.Text, fileName)
                  & plotAreaBrush.Validate("", ref errors,
                                           "PlotAreaBrush", Name.Text, fileName);
        }
#endif

        protected override void Dispose(bool disposing)
        {
            // Guards against a second call, which would otherwise work on fields already set to
            // null.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (numberOfDecimals is not null)
                {
                    // Handlers are removed before each child is disposed, so anything the child
                    // raises while it tears down does not call back into this object.
                    numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.Dispose();
                    numberOfDecimals = null;
                }

                if (trendDefinitions != null)
                {
                    trendDefinitions.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    trendDefinitions.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    trendDefinitions.UnregisterOnGetScreenTag(GetScreenTags);
                    trendDefinitions.Dispose();
                    trendDefinitions = null;
                }

                if (suiteTrend != null)
                {
                    if (suiteTrend.trendObject != null)
                    {
                        if (suiteTrend.trendObject.Penas != null)
                        {
                            for (int i = 0; i < suiteTrend.trendObject.Penas.Count; i++)
                            {
                                // Entries that are not Pena are skipped; only Pena items carry the
                                // DataSourceChanged subscription.
                                Pena pena = suiteTrend.trendObject.Penas[i] as Pena;
                                if (pena != null)
                                {
                                    pena.DataSourceChanged -= OnDataSourceChanged;
                                }
                            }
                        }

                        suiteTrend.trendObject.Plotter.MouseNavigation.Loaded -= AttachMouseHandlers;
                        suiteTrend.trendObject.UnregisterGetHistoryEvent(ScheduleHistoryUpdate);
                        // The mouse handlers hang on the navigation's parent, which can be null,
                        // so they are removed only when a parent exists.
                        if (suiteTrend.trendObject.Plotter.MouseNavigation.Parent is not null)
                        {
                            Mouse.RemoveMouseMoveHandler(suiteTrend.trendObject.Plotter.MouseNavigation.Parent, OnPlotMouseMove);
                            Mouse.RemovePreviewMouseDownHandler(suiteTrend.trendObject.Plotter.MouseNavigation.Parent, OnPreviewMouseDown);
                        }
                        suiteTrend.trendObject.Dispose();
                    }

                    suiteTrend.PreviewMouseWheel -= HandleMouseWheel;
                    suiteTrend.PreviewMouseRightButtonDown -= HandleMouseDown;
                    suiteTrend.UnregisterOnGetScreenTag(GetScreenTags);
                    suiteTrend.SizeChanged -= HandleSizeChanged;

                    // Cancels pending work tied to the token source. This runs only when
                    // suiteTrend is set.
                    cancellationSource?.Cancel();

                    if (trendShownSettings != null)
                    {
                        trendShownSettings.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        trendShownSettings.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        // Turns off change notifications on the shown settings. This object drops
                        // the reference but does not dispose them.
                        trendShownSettings.SetNotificationChanges(false);
                        trendShownSettings = null;
                    }

                    if (converter != null)
                    {
                        converter.Dispose();
                        converter = null;
                    }

                    suiteTrend.Loaded -= OnLoadedApplyPenSettings;
                    suiteTrend.Dispose();
                    // Cleared after suiteTrend.Dispose so nothing keeps reaching the disposed
                    // trend object through this field.
                    suiteTrend.trendObject = null;
                    suiteTrend = null;

                    scrollViewer = null;
                    containerGrid = null;
                }

                if (backgroundBrush != null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        // Also removes the AcceptExpression callback, so a value computed by the
                        // expression no longer reaches this object.
                        backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        backgroundBrush.Expression.Dispose();
                        backgroundBrush.Expression = null;
                    }

                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }

                if (plotAreaBrush != null)
                {
                    plotAreaBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    plotAreaBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    if (plotAreaBrush.Expression != null)
                    {
                        plotAreaBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        plotAreaBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        plotAreaBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        plotAreaBrush.Expression.Dispose();
                        plotAreaBrush.Expression = null;
                    }

                    plotAreaBrush.Dispose();
                    plotAreaBrush = null;
                }

                if (toolbarBrush != null)
                {
                    toolbarBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    toolbarBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    if (toolbarBrush.Expression != null)
                    {
                        toolbarBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        toolbarBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        toolbarBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        toolbarBrush.Expression.Dispose();
                        toolbarBrush.Expression = null;
                    }

                    toolbarBrush.Dispose();
                    toolbarBrush = null;
                }

                legendText = "";
            }

            // Runs whether or not disposing is true, so the base class always releases its own
            // state; disposed is set only after it returns.
            base.Dispose(disposing);
            disposed = true;
        }
        #endregion
    }
}
