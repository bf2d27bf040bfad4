/*
 * Reverts a document's six subscription settings as one undo step. Restore finds the document by
 * its stored index in the state list, copies the current subscription values into a new memento,
 * writes the saved values back, and returns the new memento. Undoing that memento repeats the
 * process, so undo and redo alternate between the two sets of values.
 */
using System.Collections;
using System.Windows;
using Memento;
using OPCUAClientEditor;

namespace Undo.Subscription
{
	internal class SubscriptionMemento : PropertyMemento
	{
		private int PropertiesIndex;

		private int PublishingInterval;
		private uint MaxNotificationPerPublish;
		private byte Priority;
		private int SamplingInterval;
		private uint QueueSize;
		private bool DiscardOldest;

		/// <summary>
		/// The values passed in are the ones Restore will write back later, not the new values the
		/// user chose.
		/// </summary>
		public SubscriptionMemento(int PropertiesIndex, int PublishingInterval, uint MaxNotificationPerPublish, byte Priority, int SamplingInterval, uint QueueSize, bool DiscardOldest)
		{
			this.PropertiesIndex = PropertiesIndex;

			this.PublishingInterval = PublishingInterval;
			this.MaxNotificationPerPublish = MaxNotificationPerPublish;
			this.Priority = Priority;
			this.SamplingInterval = SamplingInterval;
			this.QueueSize = QueueSize;
			this.DiscardOldest = DiscardOldest;
		}

		public override IMemento<ArrayList> Restore(ArrayList State)
		{
			OPCUADocument Document = (OPCUADocument)State[PropertiesIndex];
			OPCUAClientEditor.Objects.Properties.OPCUASubscriptionProperties Properties = Document.SubscriptionProperties;

			// These values are read before any of them are overwritten, so the returned memento
			// holds the state from before this restore.
			IMemento<ArrayList> CurrentState = new SubscriptionMemento(PropertiesIndex,
																Properties.PublishingInterval,
																Properties.MaxNotificationPerPublish,
																Properties.Priority,
																Properties.SamplingInterval,
																Properties.QueueSize,
																Properties.DiscardOldest);

			//Restore previous value
			Document.InUndoRedo = true;
			// All six values are written while InUndoRedo stays true, and the flag is cleared only
			// after the last one.
			Document.SubscriptionProperties.PublishingInterval = PublishingInterval;
			Document.SubscriptionProperties.MaxNotificationPerPublish = MaxNotificationPerPublish;
			Document.SubscriptionProperties.Priority = Priority;
			Document.SubscriptionProperties.SamplingInterval = SamplingInterval;
			Document.SubscriptionProperties.QueueSize = QueueSize;
			Document.SubscriptionProperties.DiscardOldest = DiscardOldest;
			Document.InUndoRedo = false;

			return CurrentState;
		}
	}
}
