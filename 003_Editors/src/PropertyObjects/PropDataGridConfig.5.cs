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
	/// This reports an error in design mode by logging it, and at runtime by writing the text into
	/// the tag named by TagError.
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
				// At runtime, an empty TagError means the error text is discarded rather than
				// logged.
				if (string.IsNullOrEmpty(TagError))
					return;
				// A leading '@' on the tag name is dropped before lookup, so "@Err" and "Err"
				// address the same tag.
				var s = TagError?.StartsWith('@') == true ? TagError?.Substring(1) : TagError;

				// When the viewer tag manager is running, the tag is looked up there by key with
				// index 0; otherwise the runtime tag manager resolves it by name. If the tag is
				// not found, nothing is written.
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

	public virtual string? GetScreenTag(string? sTemp, bool needHookEvent)
	{
		return null;
	}

	/// <summary>
	/// True attaches and false detaches the same handlers on the same objects. Both lists must be
	/// kept in step when a property object or column event is added.
	/// </summary>
	public void SetNotificationChanges(bool resgister)
	{
		if (!resgister)
		{
			RMvw6b0PEMG.UnregisterOnCollectionChanged(Columns_CollectionChanged);
			iy5w6Dbf64k.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			CR6w6C0p9xP.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			ppmw6F8u7oo.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			vXUw6YXolho.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			yfMw6OLD1bQ.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			t2pw6Sem5r2.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			kVcw6c9WHYB.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			kwlw6PhyouG.UnregisterOnPropertyChanged(ProcessPropertyChanged);
			iy5w6Dbf64k.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			CR6w6C0p9xP.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			ppmw6F8u7oo.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			vXUw6YXolho.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			yfMw6OLD1bQ.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			t2pw6Sem5r2.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			kVcw6c9WHYB.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			kwlw6PhyouG.UnregisterOnPropertyChanging(ProcessPropertyChanging);
			// Each column holds its own five subscriptions, so they are detached one column at a
			// time alongside the collection handler.
			foreach (DataGridColumn col in RMvw6b0PEMG)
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
			RMvw6b0PEMG.RegisterOnCollectionChanged(Columns_CollectionChanged);
			iy5w6Dbf64k.RegisterOnPropertyChanged(ProcessPropertyChanged);
			CR6w6C0p9xP.RegisterOnPropertyChanged(ProcessPropertyChanged);
			ppmw6F8u7oo.RegisterOnPropertyChanged(ProcessPropertyChanged);
			vXUw6YXolho.RegisterOnPropertyChanged(ProcessPropertyChanged);
			yfMw6OLD1bQ.RegisterOnPropertyChanged(ProcessPropertyChanged);
			t2pw6Sem5r2.RegisterOnPropertyChanged(ProcessPropertyChanged);
			kVcw6c9WHYB.RegisterOnPropertyChanged(ProcessPropertyChanged);
			kwlw6PhyouG.RegisterOnPropertyChanged(ProcessPropertyChanged);
			iy5w6Dbf64k.RegisterOnPropertyChanging(ProcessPropertyChanging);
			CR6w6C0p9xP.RegisterOnPropertyChanging(ProcessPropertyChanging);
			ppmw6F8u7oo.RegisterOnPropertyChanging(ProcessPropertyChanging);
			vXUw6YXolho.RegisterOnPropertyChanging(ProcessPropertyChanging);
			yfMw6OLD1bQ.RegisterOnPropertyChanging(ProcessPropertyChanging);
			t2pw6Sem5r2.RegisterOnPropertyChanging(ProcessPropertyChanging);
			kVcw6c9WHYB.RegisterOnPropertyChanging(ProcessPropertyChanging);
			kwlw6PhyouG.RegisterOnPropertyChanging(ProcessPropertyChanging);
			foreach (DataGridColumn col in RMvw6b0PEMG)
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
		// Columns ask through this callback whether the editor is the one named "Graphics".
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
	/// This maps Type to the kind each column is told: 1 gives 1, or 2 when IsFreeQuery is set; 2
	/// gives 3; 3 gives 4; any other value gives 0.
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

	private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				UJWw6hy3R1n(e.NewItems);
				break;
			case NotifyCollectionChangedAction.Remove:
			case NotifyCollectionChangedAction.Reset:
				UnregisterColumns(e.OldItems);
				break;
			// Old items are detached before new ones are attached, so a replaced or moved column
			// ends up with one set of handlers.
			case NotifyCollectionChangedAction.Replace:
			case NotifyCollectionChangedAction.Move:
				UnregisterColumns(e.OldItems);
				UJWw6hy3R1n(e.NewItems);
				break;
			default:
				return;
		}
		// Only the handled actions reach this point and mark the columns as changed; any other
		// action returns without doing so.
		SetChanged("ColumnsChanged");
	}

	/// <summary>
	/// A null item list is ignored. Each item is cast to DataGridColumn, so any other type in the
	/// list throws.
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
