/*
 * Script contract for a trend chart. It covers pausing and resuming, adding, styling, hiding and
 * removing pens keyed by tag name, and SPC lines per pen or for the whole chart. It also sets the
 * time range, switches between single and multiple scales, and reads the cursor value of a pen.
 */
using System;

namespace Graphics.Objects.ScriptObjects;

public interface IGTrend : IAbstractGObject
{
	void Pause();

	void Play();

	void PlayNow();

	/// <summary>
	/// There are nine AddPen overloads in three groups: description only, with penColor, and with
	/// full styling (lineStyle, thickness, penColor, interpol, marker, showLegend). Each group
	/// takes no SPC flag, one showSpc flag, or separate min, max, average and deviation flags plus
	/// an int spcDevSigma.
	/// </summary>
	void AddPen(string tagName, string description);

	void AddPen(string tagName, string description, bool showSpc);

	void AddPen(string tagName, string description, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void AddPen(string tagName, string description, string penColor);

	void AddPen(string tagName, string description, string penColor, bool showSpc);

	void AddPen(string tagName, string description, string penColor, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend);

	void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpc);

	void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	/// <summary>
	/// Each per-pen setter finds its pen by tag name.
	/// </summary>
	void SetPenDescription(string tagName, string description);

	void SetPenLineStyle(string tagName, int lineStyle);

	void SetPenThickness(string tagName, double thickness);

	void SetPenColor(string tagName, string penColor);

	void SetPenInterpolated(string tagName, bool interpol);

	void SetPenMin(string tagName, double min);

	void SetPenMax(string tagName, double max);

	void SetPenMarker(string tagName, int marker);

	void SetPenShowLegend(string tagName, bool showLegend);

	/// <summary>
	/// The HasPenSPC methods report whether a pen has each SPC line, and the GetPenSPC methods
	/// return the line values as doubles.
	/// </summary>
	bool HasPenSPCMin(string tagName);

	bool HasPenSPCMax(string tagName);

	bool HasPenSPCAvg(string tagName);

	bool HasPenSPCDev(string tagName);

	int GetPenSPCDevSigma(string tagName);

	double GetPenSPCMin(string tagName);

	double GetPenSPCMax(string tagName);

	double GetPenSPCAvg(string tagName);

	double GetPenSPCDev(string tagName);

	double GetPenSPCDevPositive(string tagName);

	double GetPenSPCDevNegative(string tagName);

	/// <summary>
	/// Chart-wide SPC switch, with either one flag or separate flags plus a sigma; SetPenSPC does
	/// the same for a single pen.
	/// </summary>
	void SetSPC(bool showSPC);

	void SetSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void SetPenSPC(string tagName, bool showSPC);

	void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void HidePen(string tagName, bool isHide);

	void RemovePen(string tagName);

	void RemoveAllPens();

	void UpdateStartDate(DateTime date);

	void UpdateEndDate(DateTime date);

	/// <summary>
	/// The duration is given either as an int or as a TimeSpan.
	/// </summary>
	void UpdateDuration(int duration);

	void UpdateDuration(TimeSpan duration);

	void UpdateDurationEnd(int duration, DateTime date);

	void UpdateDurationEnd(TimeSpan duration, DateTime date);

	/// <summary>
	/// Only this overload takes isPreparedPensTag and interval, and interval defaults to 2.
	/// </summary>
	void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2);

	void ShowSingleScale();

	void ShowMultipleScales();

	double GetCursorValue(string tagName);
}
