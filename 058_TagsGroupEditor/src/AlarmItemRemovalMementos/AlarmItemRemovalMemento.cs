using System.Collections;
using AlarmItemDeletionMementos;
using Memento;
using TagsGroupEditor;
using TagsGroupEditor.Mementos;

namespace AlarmItemRemovalMementos;

/// <summary>
/// An alarm notification row about to be removed: restoring puts it back at its place, and the
/// returned memento removes it again.
/// </summary>
internal class AlarmItemRemovalMemento : TagsGroupMemento
{
	private int notificationIndex;

	private int rowIndex;

	private AlarmNotificationItem item;

	public AlarmItemRemovalMemento(int notificationIndex, int rowIndex, AlarmNotificationItem item)
	{
		this.notificationIndex = notificationIndex;
		this.rowIndex = rowIndex;
		this.item = item;
	}

	public override IMemento<ArrayList> Restore(ArrayList target)
	{
		AlarmNotification alarmNotification = target[this.notificationIndex] as AlarmNotification;
		alarmNotification.AlarmNotificationItems.Insert(this.rowIndex, this.item);
		return new AlarmItemDeletionMemento(this.notificationIndex, this.rowIndex);
	}
}
