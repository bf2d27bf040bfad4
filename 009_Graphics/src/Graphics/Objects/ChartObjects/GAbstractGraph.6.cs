/*
 * Resets a chart graph to its initial settings and connects it to the runtime engine.
 * SetObjectInitValues copies initial values back into the chart, title, grid, title style and
 * legend settings. For the grid, title style and legend it calls the matching update routine only
 * when a value differed, then calls the FinalizeReloadChart hook. Subscribe stores the engine,
 * subscribes the config and dynamic brushes, flushes queued log messages, and on activation at
 * runtime refreshes dynamic colors. UpdateDynamicColors resolves each dynamic brush's tag through
 * UpdateDynamicExpression, which stores the tag's current value as the brush expression before the
 * brush is applied.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Graphics.Objects.ChartObjects;

public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
{
    public override void SetObjectInitValues()
    {
        base.SetObjectInitValues();

        #region Chart Config

        Config.BackgroundColor.SelectedBrush = Config.BackgroundColor.InitialValue;
        // The background brush is reapplied unconditionally, while the plot area brushes are only
        // reset in Config here.
        _chart.Background = Config.BackgroundColor.SelectedBrush;

        Config.PlotAreaBrush.SelectedBrush = Config.PlotAreaBrush.InitialValue;
        Config.PlotAreaColor.SelectedBrush = Config.PlotAreaColor.InitialValue;

        #endregion

        #region Title

        // A title driven by a tag expression is left alone so its live text is not replaced by the
        // static initial value.
        if (titleExpression != null
            && (titleExpression.LogicalExpr == null || !titleExpression.LogicalExpr.HasTagExpression))
        {
            titleExpression.Expression = titleExpression.InitialValue;
            UpdateTitle();
        }

        #endregion

        #region Grid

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

        #endregion

        #region Title Style

        // Changes are collected in a flag so updateTitleStyle runs at most once, however many
        // title settings changed.
        var titleStyleChanged = false;

        if (TitleHorizontalAlignment.SelectedIndex != TitleHorizontalAlignment.InitialValue)
        {
            TitleHorizontalAlignment.SelectedIndex = TitleHorizontalAlignment.InitialValue;
            titleStyleChanged = true;
        }

        // The result of UpdateInitialValues is treated as whether the format changed.
        if (TitleFormat.UpdateInitialValues())
            titleStyleChanged = true;

        if (titleStyleChanged)
            updateTitleStyle();

        #endregion

        var changedLegend = false;

        #region Legend

        if (LegendSize.Width.Value != LegendSize.Width.InitialValue)
        {
            LegendSize.Width.Value = LegendSize.Width.InitialValue;
            changedLegend = true;
        }

        if (LegendSize.Height.Value != LegendSize.Height.InitialValue)
        {
            LegendSize.Height.Value = LegendSize.Height.InitialValue;
            changedLegend = true;
        }

        if (LegendFormat.UpdateInitialValues())
        {
            changedLegend = true;
        }

        #endregion

        // One legend rebuild covers any mix of width, height and format changes; null is passed
        // here, whereas UpdateDynamicColors passes the axis brush.
        if (changedLegend)
            updateLegend(null);

        FinalizeReloadChart();
    }

    protected virtual void InitReloadChart()
    {
    }

    /// <summary>
    /// Empty hook for derived graphs; SetObjectInitValues calls it as its last step.
    /// </summary>
    protected virtual void FinalizeReloadChart()
    {
    }
    
    public override void Subscribe(IEngine eng, bool activate)
    {
        engine = eng;
        base.Subscribe(eng, activate);
            
        Config.Subscribe(eng, activate, this);

        if (Config.ToLog != null && Config.ToLog.Count > 0)
        {
            foreach (var item in Config.ToLog)
            {
                // Each queued entry is an object array holding the severity at index 0 and the
                // message text at index 1; the list is cleared afterwards so the same messages are
                // not logged on a later subscribe.
                var msg = (object[])item;
                RuntimeLogger.Log((LogLevel.MessageSeverity)msg[0], RuntimeSource.Scripting, (string)msg[1]);
            }
            
            Config.ToLog.Clear();
        }

        // Only brushes marked dynamic are subscribed, with the same activate flag used for both
        // subscribing and unsubscribing.
        if (Config.AxisBrush != null && Config.AxisBrush.IsDynamic)
            Config.AxisBrush.ForceSubscribeDynamic(eng, activate, this, ParentDocument, CompiledObject);

        if (Config.PlotAreaBrush != null && Config.PlotAreaBrush.IsDynamic)
            Config.PlotAreaBrush.ForceSubscribeDynamic(eng, activate, this, ParentDocument, CompiledObject);

        if (Config.BackgroundBrush != null && Config.BackgroundBrush.IsDynamic)
            Config.BackgroundBrush.ForceSubscribeDynamic(eng, activate, this, ParentDocument, CompiledObject);
        
        if (activate)
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                UpdateDynamicColors();
        }

        titleExpression.SubscribeQualities(eng, activate);
    }

    public void UpdateDynamicColors()
    {
        if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            return;

        if (Config != null)
        {
            if (Config.AxisColor != null && Config.AxisBrush != null && Config.AxisBrush.IsDynamic)
            {
                // The axis color also feeds the legend, so the legend is rebuilt with the freshly
                // resolved axis brush.
                UpdateDynamicExpression(Config.AxisColor.Expression, Config.AxisBrush);
                updateLegend(Config.AxisBrush.ConvertToBrush(true));
            }

            if (Config.PlotAreaColor != null && Config.PlotAreaBrush != null && Config.PlotAreaBrush.IsDynamic)
            {
                UpdateDynamicExpression(Config.PlotAreaColor.Expression, Config.PlotAreaBrush);
                createPlotAreaStyle(Config.PlotAreaBrush.ConvertToBrush(true));
            }
            
            if (Config.BackgroundColor != null && Config.BackgroundBrush != null && Config.BackgroundBrush.IsDynamic)
            {
                UpdateDynamicExpression(Config.BackgroundColor.Expression, Config.BackgroundBrush);
                _chart.Background = Config.BackgroundBrush.ConvertToBrush(true);
            }
        }
    }

    /// <summary>
    /// Returns early when the brush has no expression or the tag name is null or empty. Example:
    /// "@#Level" loses the '@', is resolved as a screen tag because it starts with '#', is
    /// formatted, and the value of its ".Value" property is written as the brush expression text.
    /// </summary>
    public void UpdateDynamicExpression(string tagName, GPropBrush gPropBrush)
    {
        if (gPropBrush.Expression == null)
            return;

        if (string.IsNullOrEmpty(tagName))
            return;

        if (tagName.StartsWith('@'.ToString()))
            tagName = tagName.Substring(1);

        if (tagName.StartsWith('#'.ToString()))
            tagName = gPropBrush.GetScreenTagName(tagName, ParentDocument, CompiledObject);

        tagName = TagKey.FormatTagName(tagName);

        var prop = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(tagName + ".Value"), false);
        gPropBrush.Expression.Expression = prop.Value.ToString();
    }
    
    /// <summary>
    /// Walks a tag's members recursively and unsubscribes only leaf tags, those with no members; a
    /// structure tag with two members unsubscribes those two members but not the structure tag
    /// itself.
    /// </summary>
    private void ProcessTagMembers(string tagName)
    {
        var source = Kernel.Tag.ViewerTagManager.GetTagMembers(tagName);
        if (source.Length != 0)
        {
            foreach (var member in source)
                ProcessTagMembers(member);
            return;
        }

        unSubscribeRunTimeTags(tagName);
    }
}
