/*
 * Buffers a growing series of x/y samples in two parallel arrays filled up to valCount, and tells
 * an attached ScottPlot SignalXY how far to draw through MaxRenderIndex. Single points are also
 * recorded in a dictionary keyed by x, which GetOnlinePoints exposes, while bulk adds fill only
 * the arrays. The arrays double in size when a write would reach their end.
 */
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;

namespace Graphics.Objects.Trend;

public class ScottPlotValue : IDisposable
{
    public double[] yValues;
    public double[] xValues;
    int valCount;
    public SignalXY SignalXY;
    public ScottPlot.AxisPanels.LeftAxis YAxis;
    private Dictionary<double, double> points;

    /// <summary>
    /// Static, so each resize doubles it for all instances, including ones created later.
    /// </summary>
    public static int ValuesLength = 1000000;

    public Color? PenColor = null;

    private bool disposedValue;

    public ScottPlotValue()
    {
        yValues = new double[ValuesLength];
        xValues = new double[ValuesLength];
        valCount = 0;
        points = new();
    }

    public Dictionary<double, double> GetOnlinePoints()
    {
        points ??= new();
        return points;
    }

    public void ResetScottPlotSource()
    {
        points?.Clear();
        Array.Clear(yValues);
        Array.Clear(xValues);
        valCount = 0;
    }

    public bool CheckValuesLength()
    {
        return CheckValuesLength(valCount);
    }

    public bool CheckValuesLength(int newLenght)
    {
        bool resized = false;
        // The >= keeps index newLenght writable: asking for index 1,000,000 with 1,000,000 slots
        // grows both arrays to 2,000,000.
        while (newLenght >= xValues.Length)
        {
            ValuesLength += ValuesLength;
            System.Array.Resize<double>(ref xValues, ValuesLength);
            System.Array.Resize<double>(ref yValues, ValuesLength);
            resized = true;
        }
        return resized;
    }

    public void AddFakePoint()
    {
        if (valCount <= 0) return;
        CheckValuesLength();
        xValues[valCount] = DateTime.Now.ToOADate();
        // valCount is not advanced, so the next real point overwrites this timestamped copy of the
        // last value.
        yValues[valCount] = yValues[valCount - 1];
        if (SignalXY is not null) SignalXY.MaxRenderIndex = valCount;
    }

    public void AddRealPoint(double x, double y)
    {
        points ??= new Dictionary<double, double>();
        // A repeated x replaces the dictionary value, yet the arrays still append a new entry.
        if (points.ContainsKey(x)) { points[x] = y; }
        else { points.Add(x, y); }
        CheckValuesLength();
        xValues[valCount] = x;
        yValues[valCount] = y;
        // Set before the increment, so it indexes the point just written.
        if (SignalXY is not null) SignalXY.MaxRenderIndex = valCount;
        valCount++;
    }

    public void AddRealPoints(double[] xs, double[] ys)
    {
        CheckValuesLength(valCount + xs.Length);
        // Each call copies at most 1,000,000 points, and ys must be at least that long; none of
        // them go into the dictionary.
        int maxlen = Math.Min(xs.Length, 1000000);
        for (int i = 0; i < maxlen; i++)
        {
            double x = xs[i];
            double y = ys[i];
            xValues[valCount] = x;
            yValues[valCount] = y;
            valCount++;
        }
        if (SignalXY is not null) SignalXY.MaxRenderIndex = Math.Max(0, valCount - 1);
    }

    #region IDisposable
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            // Only releases references and empties the dictionary; disposedValue makes repeat
            // calls do nothing.
            if (disposing)
            {
                PenColor = null;
                yValues = null;
                xValues = null;
                SignalXY = null;
                YAxis = null;
                if (points != null) points.Clear();
                points = null;
            }

            disposedValue = true;
        }
    }
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
