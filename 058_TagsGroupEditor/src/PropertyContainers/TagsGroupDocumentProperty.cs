/*
 * Connects a tags group document's alarm notification list to the change tracking inherited from
 * GenericDocProperty. The constructor takes the document's AlarmNotification and subscribes to
 * changes in its item collection and to events on each item already in it. Items added later get
 * change handlers, and removed items lose them. Item edits are forwarded to the base SetChanging
 * and SetChanged. Dispose removes every subscription and then disposes the notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using AvalonDock;
using Editors;
using TagsGroupEditor;

namespace PropertyContainers;

[AttributeDisplayName("DisplayName_TagsGroupDocument")]
internal class TagsGroupDocumentProperty : GenericDocProperty
{
	/// <summary>
	/// Notification whose items are watched; it is null after Dispose.
	/// </summary>
	private AlarmNotification alarmNotification;

    /// <summary>
    /// Position of the item being edited; it is only valid while the base SetChanging call runs,
    /// and -1 at other times.
    /// </summary>
    public int SelectedIndex;
    
    public TagsGroupDocumentProperty(TagsGroupDocument document) : base(document)
    {
		this.alarmNotification = new AlarmNotification();
		this.SelectedIndex = -1;
		this.alarmNotification = document.AlarmNotification;
		this.alarmNotification.AlarmNotificationItems.RegisterOnCollectionChanged(this.OnItemsCollectionChanged);
		this.alarmNotification.AlarmNotificationItems.RegisterOnPropertyChanging(this.OnItemsPropertyChanging);
		foreach (AlarmNotificationItem current in (Collection<AlarmNotificationItem>)this.alarmNotification.AlarmNotificationItems)
		{
			current.RegisterCheckAliasEvent(this.OnCheckAlias);
			current.RegisterOnPropertyChanging(this.OnItemPropertyChanging);
			current.RegisterOnPropertyChanged(this.OnItemPropertyChanged);
		}
	}

	/// <summary>
	/// Alias-check callback registered on each item; it returns false once Dispose has cleared the
	/// notification.
	/// </summary>
	private bool OnCheckAlias(string alias)
	{
		if (this.alarmNotification == null)
		{
			return false;
		}
		return this.alarmNotification.CheckAlias(alias);
	}

	[AttributeDisplayName("DisplayName_AlarmNotification")]
	[AttributeTooltip("PropertyGrid_Config_AlarmsNotification")]
	[AttributeDescription("Description_AlarmNotification")]
	[OrderCategory(8)]
	[AttributeCategory("Category_Configuration")]
	public AlarmNotification DocumentAlarmNotification
	{
		get
		{
			return this.alarmNotification;
		}
		set
		{
			this.alarmNotification = value;
		}
	}

	/// <summary>
	/// Keeps item subscriptions in step with the collection. Handling both NewItems and OldItems
	/// means a Replace unsubscribes the old item and subscribes the new one, and every case is then
	/// reported as a change to "AlarmNotificationItems".
	/// </summary>
	private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
	{
		if (args.NewItems != null)
		{
			foreach (object newItem in args.NewItems)
			{
				AlarmNotificationItem alarmNotificationItem = newItem as AlarmNotificationItem;
				if (alarmNotificationItem != null)
				{
					alarmNotificationItem.RegisterOnPropertyChanging(this.OnItemPropertyChanging);
					alarmNotificationItem.RegisterOnPropertyChanged(this.OnItemPropertyChanged);
				}
			}
		}
		if (args.OldItems != null)
		{
			foreach (object oldItem in args.OldItems)
			{
				if (oldItem is AlarmNotificationItem alarmNotificationItem2)
				{
					alarmNotificationItem2.UnregisterOnPropertyChanging(this.OnItemPropertyChanging);
					alarmNotificationItem2.UnregisterOnPropertyChanged(this.OnItemPropertyChanged);
				}
			}
		}
		base.SetChanged("AlarmNotificationItems");
	}

	/// <summary>
	/// Only the "Add" and "Remove" names start a change record; any other name is ignored.
	/// </summary>
	private void OnItemsPropertyChanging(object sender, PropertyChangingEventArgs args)
	{
		if (args.PropertyName == "Add")
		{
			base.SetChanging("AddAlarmNotificationItems");
		}
		else if (args.PropertyName == "Remove")
		{
			base.SetChanging("RemoveAlarmNotificationItems");
		}
	}

	/// <summary>
	/// These three names are skipped so that combobox state and the email flag do not mark the
	/// document as changed.
	/// </summary>
	private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
	{
		if (args.PropertyName == "ComboboxIndex" || args.PropertyName == "ComboboxItems" || args.PropertyName == "IsEmail")
		{
			return;
		}
		base.SetChanged(args.PropertyName);
	}

	private void OnItemPropertyChanging(object sender, PropertyChangingEventArgs args)
	{
		AlarmNotificationItem alarmNotificationItem = sender as AlarmNotificationItem;
		if (alarmNotificationItem == null)
		{
			return;
		}
		// For example, an edit to the item at position 2 sets SelectedIndex to 2 only for the
		// SetChanging call below, then resets it to -1. An item not in the list gives -1.
		SelectedIndex = alarmNotification.AlarmNotificationItems.IndexOf(alarmNotificationItem);
		base.SetChanging(args.PropertyName);
		SelectedIndex = -1;
	}

	public override void Dispose()
	{
		if (base.Disposed)
		{
			return;
		}
		// Handlers are removed before the notification is disposed and cleared, because the
		// handlers still read it.
		this.alarmNotification.AlarmNotificationItems.UnregisterOnCollectionChanged(this.OnItemsCollectionChanged);
		this.alarmNotification.AlarmNotificationItems.UnregisterOnPropertyChanging(this.OnItemsPropertyChanging);
		foreach (AlarmNotificationItem current in (Collection<AlarmNotificationItem>)this.alarmNotification.AlarmNotificationItems)
		{
			current.UnregisterCheckAliasEvent(this.OnCheckAlias);
			current.UnregisterOnPropertyChanging(this.OnItemPropertyChanging);
			current.UnregisterOnPropertyChanged(this.OnItemPropertyChanged);
		}
		this.alarmNotification.Dispose();
		this.alarmNotification = null;
		base.Dispose();
	}
}
