/*
 * Connects a trend object to the scripting layer and to its plot control. Property-change
 * notifications from nested definitions, settings, brushes, decimals and refresh time are mapped
 * to named change groups, and anything unmatched goes to the base class. Script calls for play
 * control and pens are forwarded to plotObject and do nothing while it is null. Pens are looked up
 * by exact, case-sensitive Description, even where the parameter is called tagName. Getters log a
 * message and return a default when no pen matches, while setters return silently.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects;

public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
{
    /// <summary>
    /// The branches are identity checks tested in order, so the first matching source decides which
    /// change group is raised.
    /// </summary>
    protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
    {
        if (obj == trendDefinitions)
        {
            // Selection, group-box visibility and column-config changes on the definitions are UI
            // state, so they do not raise TrendScottPlotDefinitions.
            if (e.PropertyName != "SelectedItem" && e.PropertyName != "SelectedIndex" &&
                e.PropertyName != "GroupBoxVisibility" && e.PropertyName != "AllowColumnConfig")
            {
                SetChanging("TrendScottPlotDefinitions");
            }
        }
        else if (obj == TrendShownSettings2)
        {
            SetChanging("TrendScottPlotShownSettings");
        }
        else if (ReferenceEquals(obj, backgroundBrush) || ReferenceEquals(obj, backgroundBrush.Expression))
        {
            SetChanging("TRScottPlotBackground");
        }
        else if (ReferenceEquals(obj, plotAreaBrush) || ReferenceEquals(obj, plotAreaBrush.Expression))
        {
            SetChanging("TRScottPlotPlotAreaBrush");
        }
        else if (ReferenceEquals(obj, fontColorBrush) || ReferenceEquals(obj, fontColorBrush.Expression))
        {
            SetChanging("TRScottPlotFontColor");
        }
        else if (ReferenceEquals(obj, gridColorBrush) || ReferenceEquals(obj, gridColorBrush.Expression))
        {
            SetChanging("TRScottPlotGridColor");
        }
        else if (obj == DecimalPlaces)
        {
            SetChanging("INumberOfDecimals");
        }
        else if (ReferenceEquals(obj, refreshTime))
        {
            SetChanging("TRRefreshTime");
        }
        else base.ProcessPropertyChanging(obj, e);
    }

    /// <summary>
    /// The Component value is discarded: the getter runs, and then plotObject is returned, which
    /// may be null.
    /// </summary>
    public FrameworkElement GetPreviewObject()
    {
        var dummy = Component;
        return plotObject;
    }

    public override Type getScriptWrapper()
    {
        return typeof(IGTrendScottPlot);
    }

    public override IAbstractGObject getScriptWrapperObject()
    {
        return new ScriptGTrendScottPlot(this);
    }

    #region Methods for IGTrendScottPlot

    /// <summary>
    /// Each play-control and pen method uses a null-conditional call, so it does nothing while no
    /// plot exists.
    /// </summary>
    public void Pause()
    {
        plotObject?.Pause();
    }

    public void Play()
    {
        plotObject?.Play();
    }

    public void PlayNow()
    {
        plotObject?.PlayNow();
    }

    public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor,
        bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg,
        bool showSpcDev, int spcDevSigma)
    {
        // The script's arguments are passed with this object's current NumberOfDecimals value and
        // CompiledObject.
        plotObject?.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker,
            showLegend, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma, NumberOfDecimals.Value,
            CompiledObject);
    }

    public void RemovePen(string tagName)
    {
        plotObject?.RemovePen(tagName);
    }

    public void RemoveAllPens()
    {
        plotObject?.RemoveAllPens();
    }

    public void HidePen(string tagName, bool isHide)
    {
        plotObject?.HidePen(tagName, isHide);
    }

    #endregion

    #region GlobalAssemblyTags

    /// <summary>
    /// Returns null when there is no plot, when the description is null or whitespace, or when no
    /// pen's Description equals it exactly. The last two cases also log a message under
    /// RuntimeSource.TREND.
    /// </summary>
    private Pena FindPen(string description)
    {
        if (plotObject == null) return null;

        if (string.IsNullOrWhiteSpace(description))
        {
            var emptyLog = string.Format(StringTable.Trend_EmptyPenParameter, description, plotObject.Name);
            RuntimeLogger.Log(LogLevel.MessageSeverity.MESSAGE, RuntimeSource.TREND, emptyLog);
            return null;
        }

        var pen = plotObject.Pens.FirstOrDefault(p => p.Description.Equals(description));
        if (pen == null)
        {
            var log = string.Format(StringTable.Trend_InvalidParameter, description, plotObject.Name);
            RuntimeLogger.Log(LogLevel.MessageSeverity.MESSAGE, RuntimeSource.TREND, log);
        }

        return pen;
    }

    /// <summary>
    /// Gives an empty string both when no pen matches and when the pen's Description is null.
    /// </summary>
    public string GetPenDescription(string tagName)
    {
        Pena pen = FindPen(tagName);
        if (pen == null)
            return string.Empty;

        return pen.Description ?? string.Empty;
    }

    public void SetPenDescription(string tagName, string description)
    {
        if (plotObject == null || string.IsNullOrEmpty(tagName))
        {
            return;
        }

        // This lookup does not log. Because Description is the lookup key, later calls must use
        // the new description once it is set.
        Pena pen = plotObject.Pens.FirstOrDefault(p => p.Description.Equals(tagName));
        if (pen != null)
        {
            pen.Description = description;
        }
    }

    public int GetPenLineStyle(string tagName)
    {
        Pena pen = FindPen(tagName);
        if (pen == null)
            return 0;

        return pen.IndexLineStyle;
    }

    public void SetPenLineStyle(string tagName, int lineStyle)
    {
        // Only indexes 0 through 4 are accepted. For example, 5 is logged under TREND_SCRIPTING
        // and ignored. This check runs before the plot check, so an out-of-range value is logged
        // even when no plot exists.
        if (lineStyle < 0 || lineStyle > 4)
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.MESSAGE, RuntimeSource.TREND_SCRIPTING, string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_LineStyleParameter, tagName));
            return;
        }

        if (plotObject == null || string.IsNullOrEmpty(tagName))
        {
            return;
        }
        Pena pen = plotObject.Pens.FirstOrDefault(p => p.Description.Equals(tagName));
        if (pen != null)
        {
            pen.IndexLineStyle = lineStyle;
        }
    }

    /// <summary>
    /// Returns 0.0 when FindPen finds no pen.
    /// </summary>
    public double GetPenThickness(string tagName)
    {
        Pena pen = FindPen(tagName);
        if (pen == null)
            return 0.0;

        return pen.Thickness;
    }

    /// <summary>
    /// The thickness value is not range-checked. Any double is stored on the matching pen.
    /// </summary>
    public void SetPenThickness(string tagName, double thickness)
    {
        if (plotObject == null || string.IsNullOrEmpty(tagName))
        {
            return;
        }

        Pena pen = plotObject.Pens
            .FirstOrDefault<Pena>(p => p.Description.Equals(tagName));
        if (pen != null)
        {
            pen.Thickness = thickness;
        }
    }

    #endregion
}
