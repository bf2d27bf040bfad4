/*
 * Connects a data grid configuration to change notifications from its columns and its style,
 * filter and CSV sub-objects, and sends tag error text either to the log or to a runtime tag.
 * SetNotificationChanges attaches or detaches the shared ProcessPropertyChanged and
 * ProcessPropertyChanging handlers, plus the column callbacks. Columns_CollectionChanged keeps
 * those column hooks in step as columns are added, removed, replaced or moved, then raises
 * ColumnsChanged. Each column calls back into this object for a grid type code, for screen tags
 * and to ask whether the editor is Graphics.
 */
#nullable enable

using ConfigSuite;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using WPFHelpers;
using WPFHelpers.Collections;
using ProjectSettings = ConfigSuite.ProjectSettings;
using RuntimeConfiguration = ConfigSuite.RuntimeConfiguration;

namespace Editors.PropertyObjects;

public partial class PropDataGridConfig : AbstractPropertyContainer, IScreenTagProperty
{
	/// <summary>
	/// Outside runtime the error is only logged at Error severity. At runtime TagError names the
	/// tag that receives the error text, and nothing happens when TagError is null or empty. The
	/// tag is looked up through ViewerTagManager while it runs, and through TagManager otherwise. A
	/// tag that is not found is skipped without any message.
	/// </summary>
	public void UpdateTagError(string? error)
	{
		switch (RuntimeConfiguration.Program.IsRuntime)
		{
			case false:
				Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, error);
				break;
			default:
			{
				if (string.IsNullOrEmpty(TagError))
					return;
				// A leading '@' is dropped before lookup, so "@Alarm" and "Alarm" find the same
				// tag.
				var s = TagError?.StartsWith('@') == true ? TagError?.Substring(1) : TagError;

				switch (ViewerTagManager.IsRunning)
				{
					case true:
						var currentTag = ViewerTagManager.GetTagProperty(new TagKey(s, (byte)0), true);
						if (currentTag != null)
						{
							currentTag.Value = error;
						}

						break;
					default:
						var tag = TagManager.GetRuntimeTagFromTagName(s) as Kernel.Tag.ITag;
						if (tag != null)
						{
							tag.Value.Value = error;
						}

						break;
				}

				break;
			}
		}
	}

	public override void Subscribe(IEngine engine, bool activate)
	{
		base.Subscribe(engine, activate);
	}

	/// <summary>
	/// Returns null here; derived classes can override it to supply a screen tag.
	/// </summary>
	public virtual string? GetScreenTag(string? sTemp, bool needHookEvent)
	{
		return null;
	}

	/// <summary>
	/// Both branches touch the same objects and the same handlers, so a call with false detaches
	/// exactly what a call with true attached. Column hooks cover only the columns in _columns at
	/// the time of the call. Columns added later are hooked by Columns_CollectionChanged.
	/// </summary>
	public void SetNotificationChanges(bool resgister)
	{
		if (!resgister)
		{
			_columns.UnregisterOnCollectionChanged(Columns_CollectionChanged);
			_headerForeground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_headerBackground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_cellForeground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_cellBackground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_selectedCellForeground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_selectedCellBackground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_filterDates.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_csvconfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			_headerForeground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			_headerBackground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			_cellForeground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			_cellBackground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			_selectedCellForeground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			_selectedCellBackground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			_filterDates.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			_csvconfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			// The foreach casts each item to DataGridColumn, so an item of any other type throws
			// InvalidCastException.
			foreach (DataGridColumn col in _columns)
			{
				col.UnregisterOnPropertyChanged(ProcessPropertyChanged);
				col.UnregisterOnPropertyChanging(ProcessPropertyChanging);
				col.UnregisterGetDatagridTypeEvent(GetDatagridType);
				col.UnregisterGetScreenTagsEvent(Col_GetScreenTagsEvent);
				col.UnregisterCheckIsGraphicsEditor(IsGraphicsEditor);
			}
		}
		else
		{
			_columns.RegisterOnCollectionChanged(Columns_CollectionChanged);
			_headerForeground.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_headerBackground.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_cellForeground.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_cellBackground.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_selectedCellForeground.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_selectedCellBackground.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_filterDates.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_csvconfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
			_headerForeground.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_headerBackground.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_cellForeground.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_cellBackground.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_selectedCellForeground.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_selectedCellBackground.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_filterDates.RegisterOnPropertyChanging(ProcessPropertyChanging);
			_csvconfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
			foreach (DataGridColumn col in _columns)
			{
				col.RegisterOnPropertyChanged(ProcessPropertyChanged);
				col.RegisterOnPropertyChanging(ProcessPropertyChanging);
				col.RegisterGetDatagridTypeEvent(GetDatagridType);
				col.RegisterGetScreenTagsEvent(Col_GetScreenTagsEvent);
				col.RegisterCheckIsGraphicsEditor(IsGraphicsEditor);
			}
		}
	}

	private bool IsGraphicsEditor()
	{
		// The comparison is exact and case-sensitive, so "graphics" does not match.
		return Editor == "Graphics";
	}

	public virtual string UpdateScreenTagFreeQuery(string? query)
	{
		return query;
	}

	public virtual Dictionary<string, string>? Col_GetScreenTagsEvent()
	{
		return null;
	}

	/// <summary>
	/// Maps Type to the code that columns receive. Type 1 gives 1, or 2 when IsFreeQuery is true;
	/// Type 2 gives 3; Type 3 gives 4; any other value gives 0. For example, Type 1 with a free
	/// query yields 2.
	/// </summary>
	private int GetDatagridType()
	{
		switch (Type)
		{
			case 1:
			{
				if (IsFreeQuery)
				{
					return 2;
				}
				
				return 1;
			}
			case 2: return 3;
			case 3: return 4;
		}

		return 0;
	}

	/// <summary>
	/// Every handled action ends with SetChanged, so any edit to the collection marks the columns
	/// as changed. An unrecognised action returns before that point.
	/// </summary>
	private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				RegisterDelegateForColumnCollection(e.NewItems);
				break;
			case NotifyCollectionChangedAction.Remove:
			case NotifyCollectionChangedAction.Reset:
				UnregisterColumns(e.OldItems);
				break;
			case NotifyCollectionChangedAction.Replace:
			case NotifyCollectionChangedAction.Move:
				// Unregistering first means a moved column, which appears in both OldItems and
				// NewItems, ends up hooked once rather than twice.
				UnregisterColumns(e.OldItems);
				RegisterDelegateForColumnCollection(e.NewItems);
				break;
			default:
				return;
		}
		SetChanged("ColumnsChanged");
	}

	/// <summary>
	/// A null list is ignored, so events whose OldItems is null unhook nothing.
	/// </summary>
	private void UnregisterColumns(IList? items)
	{
		if (items == null)
		{
			return;
		}

		foreach (DataGridColumn item in items)
		{
			item.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			item.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			item.UnregisterGetDatagridTypeEvent(GetDatagridType);
			item.UnregisterGetScreenTagsEvent(Col_GetScreenTagsEvent);
			item.UnregisterCheckIsGraphicsEditor(IsGraphicsEditor);
		}
	}
}
