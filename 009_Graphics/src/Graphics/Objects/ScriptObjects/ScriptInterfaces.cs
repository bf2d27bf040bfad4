/*
 * Screen logic is compiled against these interfaces, so the same calls work whatever wrapper class
 * sits behind an object. Every interface extends IAbstractGObjectRotatable or IAbstractGObject,
 * except three: IGridChart extends IChart, IScatterGraph extends IGridChart, and IGWindow stands
 * alone. Members inherited from those bases are not repeated here. A property with only a getter,
 * such as ISmartMessage.Text, gives scripts no way to change the value through the interface. The
 * two delegates at the end let size and location wrappers read one side's value through one
 * handler and write it back through the other.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Kernel.Tag;

namespace Graphics.Objects.ScriptObjects;

// The script interfaces of the objects that screen logic reaches through getScriptGraphicObjectByName (the
// autocompletion list of GDocument names them all). Each holds the members its wrappers (Script*, *Script,
// *Wrapper) have in common and the members the screen logic calls; the base interface says whether the
// object turns (IAbstractGObjectRotatable) or not.

public interface IEllipse : IAbstractGObjectRotatable
{
}

/// <summary>
/// Like IEllipse above, IRectangle, IPolygon, IPolyLine and ISymbol add no members of their own.
/// Their type only tells a script what kind of object it got by name.
/// </summary>
public interface IRectangle : IAbstractGObjectRotatable
{
}

public interface IPolygon : IAbstractGObjectRotatable
{
}

public interface IPolyLine : IAbstractGObjectRotatable
{
}

public interface ILine : IAbstractGObjectRotatable
{
	/// <summary>
	/// The two end points are exposed as four separate coordinates, each read and set on its own.
	/// </summary>
	double StartX { get; set; }

	double StartY { get; set; }

	double EndX { get; set; }

	double EndY { get; set; }
}

public interface ISymbol : IAbstractGObjectRotatable
{
}

public interface ILabel : IAbstractGObjectRotatable
{
	string Text { get; set; }

	string FontColor { get; set; }
}

/// <summary>
/// Unlike ILabel and ITextBox, text and colour are read-only here: a script can read what the
/// message shows but cannot set it through this interface.
/// </summary>
public interface ISmartMessage : IAbstractGObjectRotatable
{
	string Text { get; }

	string FontColor { get; }
}

public interface ITextBox : IAbstractGObjectRotatable
{
	string Text { get; set; }

	string FontColor { get; set; }

	/// <summary>
	/// LimitStatus has only a getter, so scripts can test it but not change it.
	/// </summary>
	bool LimitStatus { get; }

	void GetFocus();

	void SelectAll();

	void ResetPasswordBox();
}

public interface IRadioButton : IAbstractGObjectRotatable
{
	string Text { get; set; }

	string FontColor { get; set; }

	bool IsChecked { get; set; }
}

public interface IListBox : IAbstractGObjectRotatable
{
	string FontColor { get; set; }

	/// <summary>
	/// Items is get-only, but it returns a List&lt;string&gt;, so a script can still add to or
	/// remove from that list; only the reference itself cannot be replaced.
	/// </summary>
	List<string> Items { get; }

	int SelectedIndex { get; set; }

	string SelectedText { get; set; }

	void InsertItem(string value);

	/// <summary>
	/// The four InsertItemsFromTag overloads combine an optional filter string and an optional
	/// clearList flag; the shorter overloads leave those arguments out.
	/// </summary>
	void InsertItemsFromTag(string tagName);

	void InsertItemsFromTag(string tagName, bool clearList);

	void InsertItemsFromTag(string tagName, string filter);

	void InsertItemsFromTag(string tagName, string filter, bool clearList);

	void RemoveItem(int index);

	void RemoveSelectedItem();

	void RemoveAllItems();
}

public interface ISlider : IAbstractGObjectRotatable
{
	double Value { get; set; }

	double Min { get; set; }

	double Max { get; set; }
}

/// <summary>
/// A group of objects: its children are reached by the group's wrappers.
/// </summary>
public interface IGrouping : IAbstractGObjectRotatable
{
	/// <summary>
	/// As with IListBox.Items, the property cannot be reassigned, but the returned list's elements
	/// can be changed.
	/// </summary>
	List<IAbstractGObject> Children { get; }
}

public interface IUserObject : IAbstractGObjectRotatable
{
	List<IAbstractGObject> Children { get; }
}

/// <summary>
/// IGroupbox and the interfaces after it, except the charts, extend IAbstractGObject rather than
/// the rotatable base, so scripts get no rotation members on them.
/// </summary>
public interface IGroupbox : IAbstractGObject
{
	string Text { get; set; }

	string FontColor { get; set; }
}

/// <summary>
/// A screen shown inside another screen.
/// </summary>
public interface IGroupScreen : IAbstractGObject
{
	/// <summary>
	/// Screen hands out the GGroupScreen itself, a concrete type, while GetCurrentScreen gives only
	/// a string.
	/// </summary>
	GGroupScreen Screen { get; }

	string GetCurrentScreen();
}

public interface IMatrixGrid : IAbstractGObject
{
	int RowIndex { get; set; }

	int ColumnIndex { get; set; }

	int DepthIndex { get; set; }

	void ChangeDataSource(string newDataSource);
}

public interface IMenu : IAbstractGObject
{
	string FontColor { get; set; }
}

public interface IMultitagViewer : IAbstractGObject
{
	int Count { get; }

	int ConfigCount { get; }

	int ConfigStartIndex { get; }

	bool ConfigUseCount { get; }

	int SelectedArrayIndex { get; }

	int SelectedGridIndex { get; }

	/// <summary>
	/// Add and Filter each take either one property and value or a dictionary of them; values are
	/// typed object, so any value type compiles.
	/// </summary>
	void Add(string property, object value);

	void Add(Dictionary<string, object> properties);

	void Filter(string property, object value);

	void Filter(Dictionary<string, object> properties);

	void Remove();

	void RefreshIndex();

	/// <summary>
	/// ShowColumn, HideColumn and IsColumnVisible all address columns by integer index.
	/// </summary>
	void ShowColumn(int colIndex);

	void HideColumn(int colIndex);

	bool IsColumnVisible(int colIndex);

	void ChangeBackground(int index, string url, string mode);

	void ChangeImageSource(int index, string url, string mode);
}

/// <summary>
/// A .NET control placed on a screen; the screen logic reaches its own members through the interface
/// generated for each net control when the screen is compiled.
/// </summary>
public interface INetControl : IAbstractGObject
{
}

public interface ITab : IAbstractGObject
{
	string FontColor { get; set; }

	/// <summary>
	/// Each of these tab members takes the tab's index as columnI.
	/// </summary>
	void ChangeSelectedIndex(int columnI);

	bool IsTabVisible(int columnI);

	void SetIsEnabled(int columnI, bool enabled);

	void SetVisibility(int columnI, bool visible);
}

public interface IVideoPlayer : IAbstractGObject
{
	string MRL { get; set; }

	void Play();

	void Pause();

	void Stop();

	/// <summary>
	/// CurrentTime, Position and TotalTime use three different numeric types (double, float, int),
	/// so script code that mixes them must convert.
	/// </summary>
	double CurrentTime { get; set; }

	float Position { get; set; }

	int TotalTime { get; }
}

public interface IGridChart : IChart
{
	bool ShowHorizontalLines { get; set; }

	bool ShowVerticalLines { get; set; }
}

public interface IScatterGraph : IGridChart
{
	void ChangeLineType(int serieNumber, int type);

	void ChangeSerieThickness(int serieNumber, double thickness);

	void ChangeSeriesThickness(int serieNumber, double thickness);

	void ChangeSeriesThickness(double thickness);

	void ClearItems(int serieNumber);

	/// <summary>
	/// Series are addressed by number, and x and y are typed object; InsertItems takes the x and y
	/// values as two separate lists.
	/// </summary>
	void InsertItem(int serieNumber, object x, object y);

	void InsertItems(int serieNumber, List<object> listX, List<object> listY);
}

/// <summary>
/// The window of a screen at run time (GRuntimeView, and ScriptGWindow over it): IGDocumentWrapper.getWindow.
/// </summary>
public interface IGWindow
{
	double Width { get; set; }

	double Height { get; set; }

	double Left { get; set; }

	double Top { get; set; }

	string Title { get; set; }

	IGWindow Owner { get; }

	FrameworkElement Container { get; }

	bool KeepOwnerNull { get; set; }

	bool IsCached { get; }

	void ShowWindow();

	void Maximize();

	void Minimize();

	void Restore();

	void Close();

	void Print(string title);

	void PrintTo(string printerName);

	/// <summary>
	/// The OpenGraphic overloads differ only in their tag argument: none, one tag name, a
	/// dictionary of strings, one ScriptTagWrapper, or a dictionary of those.
	/// </summary>
	void OpenGraphic(string graphic);

	void OpenGraphic(string graphic, string tag);

	void OpenGraphic(string graphic, Dictionary<string, string> tags);

	void OpenGraphic(string graphic, ScriptTagWrapper tag);

	void OpenGraphic(string graphic, Dictionary<string, ScriptTagWrapper> tags);

	/// <summary>
	/// IGWindow does not extend IDisposable, so a using statement cannot take a window by this
	/// type; Dispose has to be called directly.
	/// </summary>
	void Dispose();
}

/// <summary>
/// Script interface of the ScottPlot trend; pens are found by tag name.
/// </summary>
public interface IGTrendScottPlot : IAbstractGObject
{
	DateTime GetCursorDateTime();

	DateTime GetEndDateTime();

	DateTime GetStartDateTime();

	List<List<object>> GetEntireData();

	List<List<object>> GetEntireData(List<string> tags);

	TimeSpan GetTimeSpanDuration();

	/// <summary>
	/// The defaults of downloadWeb and interval belong to the interface. A call made through
	/// IGTrendScottPlot gets these values, whatever defaults the implementing class declares.
	/// </summary>
	bool ExportToCsv(string path, List<string> tags, bool downloadWeb = false);

	bool ExportToCsv(string path, bool downloadWeb = false);

	bool GetPenInterpolated(string tagName);

	bool GetPenShowLegend(string tagName);

	bool HasPenSPCAvg(string tagName);

	bool HasPenSPCDev(string tagName);

	bool HasPenSPCMax(string tagName);

	bool HasPenSPCMin(string tagName);

	bool LoadConfig(string path);

	bool SaveConfig(string path);

	double GetCursorValue(string tagName);

	double GetPenAvg(string tagName, bool onlyDisplayedData);

	double GetPenCount(string tagName, bool onlyDisplayedData);

	double GetPenMax(string tagName);

	double GetPenMax(string tagName, bool onlyDisplayedData);

	double GetPenMin(string tagName);

	double GetPenMin(string tagName, bool onlyDisplayedData);

	double GetPenSPCAvg(string tagName);

	double GetPenSPCDev(string tagName);

	double GetPenSPCDevNegative(string tagName);

	double GetPenSPCDevPositive(string tagName);

	double GetPenSPCMax(string tagName);

	double GetPenSPCMin(string tagName);

	double GetPenThickness(string tagName);

	double GetSecondsDuration();

	int GetPenLineStyle(string tagName);

	int GetPenMarker(string tagName);

	int GetPenSPCDevSigma(string tagName);

	string GetPenColor(string tagName);

	string GetPenDescription(string tagName);

	/// <summary>
	/// The AddPen overloads range from tag and description alone up to line style, thickness,
	/// colour, interpolation, marker and legend. They give the SPC lines either as one showSpc
	/// switch or as four separate switches plus spcDevSigma.
	/// </summary>
	void AddPen(string tagName, string description);

	void AddPen(string tagName, string description, bool showSpc);

	void AddPen(string tagName, string description, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend);

	void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpc);

	void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void AddPen(string tagName, string description, string penColor);

	void AddPen(string tagName, string description, string penColor, bool showSpc);

	void AddPen(string tagName, string description, string penColor, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void HidePen(string tagName, bool isHide);

	void Pause();

	void Play();

	void PlayNow();

	void RemoveAllPens();

	void RemovePen(string tagName);

	void SetPenColor(string tagName, string penColor);

	void SetPenDescription(string tagName, string description);

	void SetPenInterpolated(string tagName, bool interpol);

	void SetPenLineStyle(string tagName, int lineStyle);

	void SetPenMarker(string tagName, int marker);

	void SetPenMax(string tagName, double max);

	void SetPenMin(string tagName, double min);

	void SetPenSPC(string tagName, bool showSPC);

	void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void SetPenShowLegend(string tagName, bool showLegend);

	void SetPenThickness(string tagName, double thickness);

	/// <summary>
	/// SetSPC takes the same two argument forms as SetPenSPC, without a tag name.
	/// </summary>
	void SetSPC(bool showSPC);

	void SetSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma);

	void ShowMultipleScales();

	void ShowSingleScale();

	void UpdateDuration(TimeSpan duration);

	void UpdateDuration(int duration);

	void UpdateDurationEnd(TimeSpan duration, DateTime date);

	void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2);

	void UpdateDurationEnd(int duration, DateTime date);

	void UpdateEndDate(DateTime date);

	void UpdateStartDate(DateTime date);
}

/// <summary>
/// Gives a script's size or location wrapper (ScriptGSize, ScriptGLocation) the object's present value
/// of one side.
/// </summary>
public delegate double RequestSizeLocationValueHandler(ESizeLocation side);

/// <summary>
/// Writes a value a script set on a size or location wrapper back to the object.
/// </summary>
public delegate void SetSizeLocationValueHandler(ESizeLocation side, double value);
