using System.Collections;
using AlarmItemRemovalMementos;
using Memento;
using TagsGroupEditor;
using TagsGroupEditor.Mementos;

namespace AlarmItemDeletionMementos;

/// <summary>
/// An alarm notification row about to be added at rowIndex: restoring deletes the row there, and
/// the returned memento puts it back.
/// </summary>
internal class AlarmItemDeletionMemento : TagsGroupMemento
{
	private int notificationIndex;

	private int rowIndex;

	public AlarmItemDeletionMemento(int notificationIndex, int rowIndex)
	{
		this.notificationIndex = notificationIndex;
		this.rowIndex = rowIndex;
	}

	public override IMemento<ArrayList> Restore(ArrayList target)
	{
		AlarmNotification alarmNotification = target[this.notificationIndex] as AlarmNotification;
		AlarmNotificationItem item = alarmNotification.AlarmNotificationItems[this.rowIndex];
		alarmNotification.AlarmNotificationItems.RemoveAt(this.rowIndex);
		return new AlarmItemRemovalMemento(this.notificationIndex, this.rowIndex, item);
	}
}
