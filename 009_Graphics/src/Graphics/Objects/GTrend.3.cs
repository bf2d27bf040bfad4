using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Trend;
using Graphics.Utilities;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects;

public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
{
    #region Methods

    /// <summary>
    /// Binds the pen to the trend, loads its history for the current window, then fits its scale to
    /// the tag's type.
    /// </summary>
    void InitializePena(Pena pena)
    {
        if (pena == null) return;

        pena.InitializeSource(suiteTrend.trendObject.Plotter, suiteTrend.trendObject.Duration, DateTime.Now);

        if (ParentDocument != null)
        {
            pena.ScreenTags = ParentDocument.ScreenTags.Dic;
        }

        pena.Subscribe(this.Engine, true);

        // The flag is raised only for this one AddPena call and lowered straight after it, so
        // later AddPena calls run with it false.
        suiteTrend.trendObject.AddingInicialPens = true;
        suiteTrend.trendObject.AddPena(pena, true);
        suiteTrend.trendObject.AddingInicialPens = false;

        suiteTrend.StartPenaThread(ref pena);

        var plotter = (Plotter2D)suiteTrend.trendObject.Plotter;

        // Only the first pen sets the date window, to Duration back from EndDate. Later pens reuse
        // the existing window. This must come before GetHistory, which reads InitialDate.
        if (suiteTrend.trendObject.Penas.Count == 1)
            suiteTrend.trendObject.InitializeDates(suiteTrend.trendObject.EndDate - suiteTrend.trendObject.Duration);

        pena.GetHistory(suiteTrend.trendObject.InitialDate, suiteTrend.trendObject.EndDate, suiteTrend.trendObject.Interval, suiteTrend.trendObject.Dispatcher);

        plotter.Viewport.UpdateMultipleScales();

        suiteTrend.AddPenWithSpc(pena);

        // Colours are refreshed from this pen's position in Penas.
        suiteTrend.trendObject.UpdatePenColors(suiteTrend.trendObject.Penas.IndexOf(pena));

        double min;
        double max;

        string type = ViewerTagManager.GetTagType(pena.OriginalTag);

        switch (type)
        {
            // The span -0.2 to 1.2 keeps both 0 and 1 inside the plot with a 0.2 margin.
            case "Boolean":
                suiteTrend.trendObject.Min(pena, -0.2);
                suiteTrend.trendObject.Max(pena, 1.2);
                break;
            case "Integer":
            case "Float":
                // If a property value does not parse as a double, that bound is left unchanged.
                // Tag types other than the three listed get no bounds here.
                if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, 9, false).Value.ToString(), out min))
                    suiteTrend.trendObject.Min(pena, min);

                if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, 10, false).Value.ToString(), out max))
                    suiteTrend.trendObject.Max(pena, max);
                break;
        }

        // Runs after the bounds are set, so the view lands on EndDate with the final scale.
        plotter.SetSpecificDateToView(suiteTrend.trendObject.EndDate);
    }

    public void SetPenaDescription(string tagName, string description)
    {
        if (tagName == null)
            return;

        // Only the first pen whose OriginalTag matches is changed.
        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));
        if (pena != null)
        {
            suiteTrend.trendObject.Description(pena, description);
            return;
        }

        // No pen for this tag exists yet, so the value is kept under the key "description" until
        // one does.
        SetPenProperty(tagName, "description", description);
    }

    public void SetPenaLineStyle(string tagName, int lineStyle)
    {
        if (tagName == null)
            return;

        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));
        if (pena != null)
        {
            suiteTrend.trendObject.LineStyle(pena, lineStyle);
            return;
        }

        SetPenProperty(tagName, "lineStyle", lineStyle);
    }

#if false // repeat of GTrend.4.2.cs
    public void SetPenaThickness(string tagName, double thickness)
    {
        if (tagName == null)
            return;

        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));

        if (pena != null)
        {
            suiteTrend.trendObject.Thickness(pena, thickness);
            return;
        }

        SetPenProperty(tagName, "thickness", thickness);
    }

    public void SetPenaPenColor(string tagName, string penColor)
    {
        if (tagName == null)
            return;

        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));

        if (pena != null)
        {
            // A colour that PenColor rejects is logged as a warning and dropped. Unlike the other
            // setters, it is not kept for later.
            if (suiteTrend.trendObject.PenColor(pena, penColor)) return;
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Graphics,
                string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_PenColorParameter, tagName));
        }
        else
        {
            SetPenProperty(tagName, "penColor", penColor);
        }
    }

    public void SetPenaInterpolated(string tagName, bool interpol)
    {
        if (tagName == null)
            return;

        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));

        if (pena != null)
        {
            suiteTrend.trendObject.Interpolated(pena, interpol);
            return;
        }

        SetPenProperty(tagName, "interpol", interpol);
    }

    public void SetPenaMin(string tagName, double min)
    {
        if (tagName == null)
            return;

        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));

        if (pena != null)
        {
            suiteTrend.trendObject.Min(pena, min);
            return;
        }

        SetPenProperty(tagName, "min", min);
    }

    public void SetPenaMax(string tagName, double max)
    {
        if (tagName == null)
            return;

        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));

        if (pena != null)
        {
            suiteTrend.trendObject.Max(pena, max);
            return;
        }

        SetPenProperty(tagName, "max", max);
    }

    public void SetPenaMarker(string tagName, int marker)
    {
        if (tagName == null)
            return;

        var pena = suiteTrend.trendObject.Penas.FirstOrDefault(p => ((Pena)p).OriginalTag.Compare(tagName));

        if (pena != null)
        {
            suiteTrend.trendObject.Marker(pena, marker);
            return;
        }

        SetPenProperty(tagName, "marker", marker);
    }
#endif

    #endregion
}
