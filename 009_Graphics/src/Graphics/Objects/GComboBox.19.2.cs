#region ***** using section *****


using ConfigSuite.RuntimeConfiguration;

using Graphics.Objects.Properties;

using Kernel.Logic;
using Kernel.Tag;

using System;
using System.Collections.Generic;
using System.ComponentModel;

#endregion

namespace Graphics.Objects;

/// <summary>
/// Rappresenta una combo box contenuta in un oggetto grafico dinamico.
/// </summary>
public partial class GComboBox :
	AbstractGObjectWithActionRotatable,
	ICloneable,
	IEventHandler,
	INumberOfDecimals
{
	#region Public Methods

#if false // repeat of GComboBox.18.cs
	/// <summary>
	/// Attiva le notifiche al verificarsi della variazione di qualche proprietà per le qual sia necessario uno step di rivalutazione interno.
	/// </summary>
	public override bool SetNotificationChange()
	{
		// Base notification setup runs first, so IsSubscribed below reflects it.
		base.SetNotificationChange();
		InitLogic(selectionChanged);
		backgroundBrush.SetNotificationChanges(IsSubscribed);
		foregroundBrush.SetNotificationChanges(IsSubscribed);
		// While the application is being validated, no PropertyChanged or collection-changed
		// handlers are attached. Notification flags and screen-tag callbacks below are still set
		// up in that mode.
		if (!LogicalCompiler.ValidatingApplication)
		{
			// selectionChanged may be null, and it is skipped rather than registered.
			if (selectionChanged != null)
			{
				selectionChanged.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			}
			foregroundBrush.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			foregroundBrush.Expression.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			backgroundBrush.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			backgroundBrush.Expression.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			highlightItem.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			highlightItem.Expression.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			selectedTextExpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			selectedIndex.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			inputEnabled.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			cornerRadius.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			numberOfDecimals.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			// The electronic signature configuration is optional. With no configuration, no
			// handler is attached.
			if (esignConfig != null)
			{
				esignConfig.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			}
			itemsList.SetNotificationChanges(IsSubscribed);
			itemsList.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			// Collection changes of the item list go to OnItemsCollectionChanged rather than
			// ProcessPropertyChanged.
			itemsList.Items.RegisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnItemsCollectionChanged));
		}
		foregroundBrush.SetNotificationChanges(IsSubscribed);
		backgroundBrush.SetNotificationChanges(IsSubscribed);
		highlightItem.SetNotificationChanges(IsSubscribed);
		// Items and the list resolve screen tags through this control's parent document, so the
		// callback is registered in every mode.
		itemsList.RegisterGetScreenTag(new GItemList.ScreenTags(GetScreenTags));
		itemsList.RegisterUpdateItems(new GItemList.UpdateItems(OnItemsUpdated));
		foreach (GItem item in itemsList.Items)
		{
			if (!LogicalCompiler.ValidatingApplication)
			{
				item.Header.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			}
			item.RegisterGetScreenTag(new GItem.ScreenTags(GetScreenTags));
			// This is the same subscribed-or-runtime rule as the block below, applied to each item
			// header. Accept-expression handling and PropertyChanging on headers exist only in the
			// unsubscribed, non-runtime case.
			if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				item.Header.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
			}
			else
			{
				if (!LogicalCompiler.ValidatingApplication)
				{
					// Header PropertyChanging is also skipped during validation, even though the
					// accept-expression handler on the next line is still registered.
					item.Header.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
				}
				item.Header.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
			}
		}
		// When subscribed, or when running in the runtime, the accept-expression handlers are
		// removed and the method returns early. On that path no PropertyChanging handler is ever
		// attached to the brushes, selection expressions, corner radius, input flag or items list.
		if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
		{
			selectedIndex.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
			selectedTextExpr.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
			foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
			backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
			highlightItem.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
			// Item texts get PropertyChanged handlers only on the subscribed-or-runtime path. The
			// unsubscribed path never reaches this loop.
			foreach (GText text in comboItems)
			{
				text.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
			}
			return true;
		}
		// selectionChanged may still be null here and is skipped in the same way.
		if (selectionChanged != null)
		{
			selectionChanged.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		}
		foregroundBrush.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		foregroundBrush.Expression.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
		backgroundBrush.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		backgroundBrush.Expression.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
		highlightItem.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		highlightItem.Expression.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		highlightItem.Expression.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
		numberOfDecimals.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		selectedTextExpr.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		selectedTextExpr.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
		selectedIndex.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		selectedIndex.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
		// The electronic signature configuration is optional here as well.
		if (esignConfig != null)
		{
			esignConfig.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		}
		inputEnabled.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		itemsList.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		cornerRadius.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
		// Both paths report true to the caller.
		return true;
	}
#endif
	#endregion

	#region Private Methods

	/// <summary>
	/// The runtime never marks the control as initialized from an item update. Only
	/// configuration-time updates set the flag.
	/// </summary>
	private void OnItemsUpdated()
	{
		if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
		{
			return;
		}
		initialized = true;
	}

#if false // repeat of GComboBox.18.cs
	/// <summary>
	/// This never returns null. Without a parent document, tag set or dictionary, a new empty
	/// dictionary is returned on each call, so anything added to it is not kept.
	/// </summary>
	private Dictionary<string, string> GetScreenTags()
	{
		if (ParentDocument != null && ParentDocument.ScreenTags != null && ParentDocument.ScreenTags.Dic != null)
		{
			return ParentDocument.ScreenTags.Dic;
		}
		return new Dictionary<string, string>();
	}
#endif
	#endregion
}
