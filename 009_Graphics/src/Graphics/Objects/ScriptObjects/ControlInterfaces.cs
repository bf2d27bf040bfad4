/*
 * Script-facing contracts for controls: bitmap, browser, button, chart, check box, combo box,
 * date-time picker, dashboard and data grid. Each one extends IAbstractGObject, and the bitmap,
 * button, check box and combo box extend IAbstractGObjectRotatable to gain an Angle. Colours,
 * alignments and font families are passed as strings, and lists and table data as List<string> or
 * nested lists of strings.
 */
using System;
using System.Collections.Generic;

namespace Graphics.Objects.ScriptObjects;

public interface IBitmap : IAbstractGObjectRotatable
{
	string Source { get; set; }

	void Play();

	void Pause();

	void Restart();

	void Reload();
}

public interface IBrowser : IAbstractGObject
{
	string Url { get; set; }

	void Reload();
}

public interface IButton : IAbstractGObjectRotatable
{
	string Text { get; set; }

	string FontColor { get; set; }

	bool IsChecked { get; set; }

	/// <summary>
	/// The four sides come in left, top, right, bottom order, the order WPF's Thickness constructor
	/// uses; the Pressed variant takes the same order.
	/// </summary>
	void ChangeBorderThickness(int left, int top, int right, int bottom);

	void ChangeBorderThicknessPressed(int left, int top, int right, int bottom);
}

public interface IChart : IAbstractGObject
{
	string Title { get; set; }

	string TitleHorizontalAlignment { get; set; }

	string BackgroundColor { get; set; }

	string PlotAreaColor { get; set; }

	bool ShowGridBorder { get; set; }

	/// <summary>
	/// Font family, point size and bold and italic flags are passed as separate arguments;
	/// UpdateLegendFormat follows the same order.
	/// </summary>
	void UpdateTitleFormat(string family, int size, bool isBold, bool isItalic);

	void UpdateLegendFormat(string family, int size, bool isBold, bool isItalic);

	void UpdateLegendSize(double width, double height);
}

public interface ICheckBox : IAbstractGObjectRotatable
{
	string Text { get; set; }

	bool IsChecked { get; set; }

	/// <summary>
	/// Integer form of the checked state, declared next to the bool IsChecked.
	/// </summary>
	int IsCheckedInt { get; set; }

	string FontColor { get; set; }
}

public interface IComboBox : IAbstractGObjectRotatable
{
	List<string> Items { get; set; }

	/// <summary>
	/// Selection can be read or set by position or by text.
	/// </summary>
	int SelectedIndex { get; set; }

	string SelectedText { get; set; }

	void InsertItem(string item);

	/// <summary>
	/// Four overloads fill the list from a tag; they differ only in an optional member name and an
	/// optional isScreenTag flag.
	/// </summary>
	void InsertItemsFromTag(string tag);

	void InsertItemsFromTag(string tag, bool isScreenTag);

	void InsertItemsFromTag(string tag, string member);

	void InsertItemsFromTag(string tag, string member, bool isScreenTag);

	void RemoveSelectedItem();

	/// <summary>
	/// RemoveItem works by position, while RemoveSelectedItem and RemoveAllItems need no argument.
	/// </summary>
	void RemoveItem(int index);

	void RemoveAllItems();

	string FontColor { get; set; }
}

public interface IDateTimePicker : IAbstractGObject
{
	DateTime SelectedValue { get; set; }
}

public interface IGDashboard : IAbstractGObject
{
	void ShowConfigDialog();

	void ChangeButtonsVisibility(bool isVisible);

	void ChangeLock();

	/// <summary>
	/// Template tags are given as a string-to-string dictionary, and a bool reports the outcome.
	/// </summary>
	bool InsertTemplate(string templateName, Dictionary<string, string> dicTags);

	void SaveTemplates();

	void ClearTemplates();
}

public interface IGDataGrid : IAbstractGObject
{
	string Filter { get; set; }

	int SelectedIndex { get; set; }

	int ColumnsCount { get; }

	int RowsCount { get; }

	void Refresh();

	List<string> GetSelectedRow();

	/// <summary>
	/// A row is a list of cell strings, so GetSelectedRows and GetData return lists of rows.
	/// </summary>
	List<List<string>> GetSelectedRows();

	List<List<string>> GetData();
}
