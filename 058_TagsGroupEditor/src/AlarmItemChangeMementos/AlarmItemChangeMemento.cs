using System.Collections;
using Memento;
using TagsGroupEditor;
using TagsGroupEditor.Mementos;

namespace AlarmItemChangeMementos;

/// <summary>
/// A copy of an alarm notification row taken before one of its settings changes: restoring puts
/// the copy in the row's place, and the returned memento holds the row it replaced.
/// </summary>
internal class AlarmItemChangeMemento : TagsGroupMemento
{
	private int notificationIndex;

	private int rowIndex;

	private AlarmNotificationItem item;

	public AlarmItemChangeMemento(int notificationIndex, int rowIndex, AlarmNotificationItem item)
	{
		this.notificationIndex = notificationIndex;
		this.rowIndex = rowIndex;
		this.item = item;
	}

	public override IMemento<ArrayList> Restore(ArrayList target)
	{
		AlarmNotification alarmNotification = target[this.notificationIndex] as AlarmNotification;
		AlarmNotificationItem current = alarmNotification.AlarmNotificationItems[this.rowIndex];
		alarmNotification.AlarmNotificationItems[this.rowIndex] = this.item;
		return new AlarmItemChangeMemento(this.notificationIndex, this.rowIndex, current);
	}
}
