using System;
using System.Collections.Generic;
using ScottPlot;
using ScottPlot.Plottables;

namespace Graphics.Objects.Trend;

/// <summary>
/// Holds the sample arrays behind one trend line. Index is the next free slot, and the chart draws
/// slots 0 through MaxRenderIndex.
/// </summary>
public class ScottPlotValue : IDisposable
{
    public static int ValuesLength = 1000000;
    public double[] yValues;
    public double[] xValues;
    private int Index;
    public SignalXY SignalXY;
    public ScottPlot.AxisPanels.LeftAxis YAxis;
    private bool _disposed;
    private Dictionary<double, double> dictionaryOnlinePoints; // Dictionary with unique X values and their last Y values
    public Color? PenColor;


    public ScottPlotValue()
    {
        xValues = new double[ValuesLength];
        yValues = new double[ValuesLength];
        Index = 0;
        dictionaryOnlinePoints =
            new Dictionary<double, double>(); // Dictionary with key = xValue, value is the last yValue
    }


    public Dictionary<double, double> GetOnlinePoints()
    {
        // Recreates the dictionary if it was dropped.
        return dictionaryOnlinePoints ??= new Dictionary<double, double>();
    }


    public void ResetScottPlotSource()
    {
        Index = 0;
        dictionaryOnlinePoints?.Clear();
        Array.Clear(xValues);
        Array.Clear(yValues);
    }


    public bool CheckValuesLength()
    {
        return CheckValuesLength(Index);
    }


    public bool CheckValuesLength(int newLenght)
    {
        var result = false;

        // Grows until the index fits, doubling the static ValuesLength each pass; with 1000000 and
        // an index of 2500000 it doubles twice to 4000000. The static is shared, so later
        // instances start at the grown size.
        while (newLenght >= xValues.Length)
        {
            ValuesLength += ValuesLength;
            Array.Resize(ref xValues, ValuesLength);
            Array.Resize(ref yValues, ValuesLength);
            result = true;
        }

        return result;
    }
    /// <summary>
    ///     Add a point that happens without any data. Basically, reapeat the last value.
    /// </summary>
    public void AddFakePoint()
    {
        // Nothing to repeat before the first real point.
        if (Index <= 0)
        {
            return;
        }

        CheckValuesLength();

        // The repeated point overwrites the slot at Index without advancing it, so the next real
        // point replaces it.
        xValues[Index] = DateTime.Now.ToOADate();
        yValues[Index] = yValues[Index - 1];

        if (SignalXY == null)
        {
            return;
        }

        SignalXY.MaxRenderIndex = Index;
    }
    /// <summary>
    ///     Add a point that happens with real data
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void AddRealPoint(double x, double y)
    {
        // Add online point
        if ((dictionaryOnlinePoints ??= new Dictionary<double, double>()).ContainsKey(x))
        {
            // If point already in dictionary, the value is replaced
            dictionaryOnlinePoints[x] = y;
        }
        else
        {
            // The dictionary keeps only the latest y for each x, while the arrays keep every
            // sample.
            dictionaryOnlinePoints.Add(x, y);
        }

        CheckValuesLength();

        // Add simple point
        xValues[Index] = x;
        yValues[Index] = y;

        if (SignalXY != null)
        {
            // Set before the increment, so it points at the slot just written.
            SignalXY.MaxRenderIndex = Index;
        }

        Index++;
    }
    /// <summary>
    /// Adds multiple real points.
    /// </summary>
    /// <param name="xs"></param>
    /// <param name="ys"></param>
    public void AddRealPoints(double[] xs, double[] ys)
    {
        // Capacity is checked for the whole batch before the loop, so the writes below stay inside
        // the arrays.
        CheckValuesLength(Index + xs.Length);

        // At most 1000000 points are copied per call. ys must be at least as long as the processed
        // part of xs.
        var sizeToProcess = Math.Min(xs.Length, 1000000);

        for (var i = 0; i < sizeToProcess; i++)
        {
            var xP = xs[i];
            var yP = ys[i];

            // Add simple points
            xValues[Index] = xP;
            yValues[Index] = yP;

            Index++;
        }

        if (SignalXY == null)
        {
            return;
        }

        SignalXY.MaxRenderIndex = Math.Max(Index - 1, 0);
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            xValues = null;
            yValues = null;

            if (dictionaryOnlinePoints != null)
            {
                dictionaryOnlinePoints.Clear();
                dictionaryOnlinePoints = null;
            }

            SignalXY = null;
            PenColor = null;
            YAxis = null;
        }

        _disposed = true;
    }
}
