/*
 * Resets a chart graph to its configured initial appearance and connects its dynamic brushes to
 * the runtime engine. SetObjectInitValues restores the background, plot area, title, grid, title
 * style and legend from their InitialValue settings, redraws only the parts whose values had
 * changed, and then calls the FinalizeReloadChart hook. Subscribe stores the engine, subscribes
 * the config, writes out queued log entries and force-subscribes each dynamic brush. When
 * activating at runtime it calls UpdateDynamicColors, which resolves each dynamic brush's tag
 * through UpdateDynamicExpression and applies the result to the legend, plot area or chart
 * background.
 */
using ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System.Runtime.Serialization;

namespace Graphics.Objects.ChartObjects
{
    [DataContract(Name = "GAbstractGraph", Namespace = "Graphics.Objects.ChartObjects")]
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Logic
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            // The background brush is reset and applied every time, with no check for whether it
            // changed, unlike the grid, title and legend settings below.
            Config.BackgroundColor.SelectedBrush = Config.BackgroundColor.InitialValue;
            _chart.Background = Config.BackgroundColor.SelectedBrush;

            Config.PlotAreaBrush.SelectedBrush = Config.PlotAreaBrush.InitialValue;
            Config.PlotAreaColor.SelectedBrush = Config.PlotAreaColor.InitialValue;

            // A title driven by a tag expression keeps its value. A null LogicalExpr gives null,
            // which is not true, so such a title is reset.
            if (titleExpression != null && titleExpression.LogicalExpr?.HasTagExpression != true)
            {
                titleExpression.Expression = titleExpression.InitialValue;
                UpdateTitle();
            }

            if (Config.ShowGridBorder.Value != Config.ShowGridBorder.InitialValue)
            {
                Config.ShowGridBorder.Value = Config.ShowGridBorder.InitialValue;
                updateGridBorder(Config.ShowGridBorder.Value);
            }

            if (Config.ShowVerticalLines.Value != Config.ShowVerticalLines.InitialValue
                || Config.ShowHorizontalLines.Value != Config.ShowHorizontalLines.InitialValue)
            {
                Config.ShowVerticalLines.Value = Config.ShowVerticalLines.InitialValue;
                Config.ShowHorizontalLines.Value = Config.ShowHorizontalLines.InitialValue;
                updateGridLinesVisibility();
            }

            // Alignment and format changes share one flag, so updateTitleStyle runs at most once
            // even when both differ from their initial values.
            bool needsUpdateTitleStyle = false;

            if (TitleHorizontalAlignment.SelectedIndex !=
                TitleHorizontalAlignment.InitialValue)
            {
                TitleHorizontalAlignment.SelectedIndex =
                    TitleHorizontalAlignment.InitialValue;
                needsUpdateTitleStyle = true;
            }

            // A true result from UpdateInitialValues is treated as a change that needs a title
            // style redraw.
            if (TitleFormat.UpdateInitialValues())
            {
                needsUpdateTitleStyle = true;
            }

            if (needsUpdateTitleStyle)
            {
                updateTitleStyle();
            }

            // Width, height and legend format each set this flag, so the legend is rebuilt with a
            // single updateLegend(null) call however many of them changed.
            bool chartNeedsReload = false;

            if (LegendSize.Width.Value != LegendSize.Width.InitialValue)
            {
                LegendSize.Width.Value = LegendSize.Width.InitialValue;
                chartNeedsReload = true;
            }

            if (LegendSize.Height.Value != LegendSize.Height.InitialValue)
            {
                LegendSize.Height.Value = LegendSize.Height.InitialValue;
                chartNeedsReload = true;
            }

            if (LegendFormat.UpdateInitialValues())
            {
                chartNeedsReload = true;
            }

            if (chartNeedsReload)
            {
                updateLegend(null);
            }

            // This runs on every reset, even when nothing above changed.
            FinalizeReloadChart();
        }

        /// <summary>
        /// Empty hooks that derived graph classes can override. Only FinalizeReloadChart is called
        /// in this code.
        /// </summary>
        protected virtual void InitReloadChart()
        {

        }

        protected virtual void FinalizeReloadChart()
        {

        }
        #endregion Logic

        #region Client Dynamic Logic
        public override void Subscribe(IEngine eng, bool activate)
        {
            // The engine is stored before the base and config subscriptions run.
            engine = eng;
            base.Subscribe(eng, activate);
            Config.Subscribe(eng, activate, this);

            if (Config.ToLog != null)
            {
                if (Config.ToLog.Count > 0)
                {
                    // Each queued entry is an object array holding the severity at index 0 and the
                    // message text at index 1.
                    foreach (object[] triple in Config.ToLog)
                    {
                        RuntimeLogger.Log((MessageSeverity)triple[0], RuntimeSource.Library, (string)triple[1]);
                    }

                    // Clearing the queue stops the same messages from being logged again on a
                    // later Subscribe.
                    Config.ToLog.Clear();
                }
            }

            if (Config.AxisBrush != null && Config.AxisBrush.IsDynamic)
            {
                Config.AxisBrush.ForceSubscribeDynamic(eng, activate, this, ParentDocument, CompiledObject);
            }

            if (Config.PlotAreaBrush != null && Config.PlotAreaBrush.IsDynamic)
            {
                Config.PlotAreaBrush.ForceSubscribeDynamic(eng, activate, this, ParentDocument, CompiledObject);
            }

            if (Config.BackgroundBrush != null && Config.BackgroundBrush.IsDynamic)
            {
                Config.BackgroundBrush.ForceSubscribeDynamic(eng, activate, this, ParentDocument, CompiledObject);
            }

            // Colors are resolved only when activating inside the runtime. UpdateDynamicColors
            // also checks IsRuntime itself.
            if (activate && Program.IsRuntime)
            {
                UpdateDynamicColors();
            }

            titleExpression.SubscribeQualities(eng, activate);
        }

        public void UpdateDynamicColors()
        {
            if (!Program.IsRuntime)
                return;

            if (Config != null)
            {
                if (Config.AxisColor != null && Config.AxisBrush != null)
                {
                    if (Config.AxisBrush.IsDynamic)
                    {
                        UpdateDynamicExpression(Config.AxisColor.Expression, Config.AxisBrush);
                        // The axis brush is also passed to updateLegend, which uses it when
                        // drawing the legend.
                        updateLegend(Config.AxisBrush.ConvertToBrush(true));
                    }
                }

                if (Config.PlotAreaColor != null && Config.PlotAreaBrush != null)
                {
                    if (Config.PlotAreaBrush.IsDynamic)
                    {
                        UpdateDynamicExpression(Config.PlotAreaColor.Expression, Config.PlotAreaBrush);
                        createPlotAreaStyle(Config.PlotAreaBrush.ConvertToBrush(true));
                    }
                }

                if (Config.BackgroundColor != null && Config.BackgroundBrush != null)
                {
                    if (Config.BackgroundBrush.IsDynamic)
                    {
                        UpdateDynamicExpression(Config.BackgroundColor.Expression, Config.BackgroundBrush);
                        _chart.Background = Config.BackgroundBrush.ConvertToBrush(true);
                    }
                }
            }

        }

        public void UpdateDynamicExpression(string tagName, GPropBrush gPropBrush)
        {
            // Nothing is resolved when the brush has no expression object or the tag name is null
            // or empty.
            if (gPropBrush.Expression == null || string.IsNullOrEmpty(tagName))
                return;
            ITagProperty tp;
            if (tagName.StartsWith('@'.ToString()))
            {
                tagName = tagName[1..];

            }
            else if (tagName.StartsWith('#'.ToString()))
            {
                tagName = gPropBrush.GetScreenTagName(tagName, ParentDocument, CompiledObject);
            }

            tagName = TagKey.FormatTagName(tagName);
            tp = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(tagName + ".Value"), false);
            gPropBrush.Expression.Expression = tp.Value.ToString();
        }
        #endregion Client Dynamic Logic
    }
}
