/*
 * Keeps a control's list of alarm view models in step with incoming alarm data. updateAlarm is the
 * main path: it looks for an existing entry with FindMatchingAlarm. When no entry exists, it
 * builds and inserts one. When an entry exists, it refreshes it and then removes it or moves it.
 * Changes to the shared alarmEvents collection happen under a lock on that collection.
 * ApplyEventItem copies a received event into a context and runs its SyncAlarms on the component's
 * dispatcher.
 */
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Objects
{
	public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
	{
		/// <summary>
		/// Metodo para setar os valores de acordo com o mensagem recebida
		/// </summary>
		/// <param name="state">informacoes sobre o alarme</param>
		private void ApplyEventItem(object state)
		{
			// Evento temporario para passar para a Thread que alocar o objeto visual
			var param = new AlarmEventContext();
			param.Owner = this;
			param.EventItem = new EventItem();

			var eventItem = state as EventItem;
			if (eventItem != null)
			{
				param.EventItem.GroupString = eventItem.GroupString;
				param.EventItem.MessageString = eventItem.MessageString;
				param.EventItem.PriorityInt = eventItem.PriorityInt;
				// The copy's EventTime is taken from the source's OrderTime.
				param.EventItem.EventTime = eventItem.OrderTime;
			}

			// Dispatcher.Invoke is synchronous, so SyncAlarms finishes before state is disposed
			// below. With no Component, nothing is synced, but state is still disposed.
			if (this.Component != null)
				this.Component.Dispatcher.Invoke(new Action(param.SyncAlarms));

			if (state is IDisposable disposable) { state = null; disposable.Dispose(); }
		}

		private ITag FindTag(string value)
		{
			ITag innerTag = null;

			// Adds the "@" prefix only when it is missing: "Tank1" becomes "@Tank1", while
			// "@Tank1" stays as it is.
			if (!value.StartsWith("@"))
				value = "@" + value;

			// Only the first parsed name is used, and only when it parsed with NoError.
			using (var tagNameEnumerator = new TagEnumerator(value, ParentDocument.ScreenTags.Dic))
				if (tagNameEnumerator.MoveNext())
					if (tagNameEnumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
					{
						using (var screenTagEnumerator = new GeneralTagEnumerator(value, null))
							innerTag = screenTagEnumerator.FindTag(tagNameEnumerator.Current) as ITag;
					}

			if (innerTag is null)
				return null;

			// Tags of any other type are treated as not found.
			if (innerTag.Type == EnumTagType.Boolean || innerTag.Type == EnumTagType.Float)
				return innerTag;

			return null;
		}

		private IOrderedAlarmEvent FindMatchingAlarm(GAlarmItem info, int alarmType)
		{
			var matchContext = new AlarmMatchContext();
			matchContext.Item = info;
			matchContext.AlarmTypeIndex = alarmType;

			IOrderedAlarmEvent alarm;
			try
			{
				// Any exception from the search or from the MatchesItem predicate is reported as
				// no match.
				alarm = this.alarmEvents.FirstOrDefault(matchContext.MatchesItem);
			}
			catch
			{
				alarm = null;
			}
			return alarm;
		}

		public void updateAlarm(GAlarmItem infoAlarm, int alarmType, AlarmFields eFields, bool openGraphic = false)
		{
			var matchedAlarm = FindMatchingAlarm(infoAlarm, alarmType);
			var currentState = infoAlarm.GetAlarmProperty(alarmType, "State");
			var lastState = infoAlarm.GetAlarmProperty(alarmType, "LastState");

			if (matchedAlarm is null)
			{
				// A State of 4 that follows a LastState of 2 or 3 is not added as a new entry. For
				// example, State 4 with LastState 2 returns here.
				bool enmLV = currentState.ValueInt == 4 && (lastState.ValueInt == 2 || lastState.ValueInt == 3);

				if (currentState.ValueInt == 0 || enmLV)
					return;

				var tempAlarm = new Graphics.Objects.ViewModel.VMAlarm(infoAlarm, alarmType, null, this.alarmConfiguration.AlarmDates);

				// When SelectedIndex is not 0, the entry is rebuilt from a history item copied
				// from tempAlarm and gets RefreshAlarm as its callback.
				if (this.alarmConfiguration.AlarmType.SelectedIndex != 0)
				{
					var alm = new Kernel.Alarm.AlarmHistItem
					{
						PriorityInt = tempAlarm.PriorityInt,
						MessageString = tempAlarm.MessageString,
						GroupString = tempAlarm.GroupString,
						StartTimeDate = tempAlarm.StartTimeDate.Value,
						ReturnTimeDate = tempAlarm.ReturnTimeDate,
						AckTimeDate = tempAlarm.AckTimeDate,
						AlarmStateEnum = tempAlarm.AlarmStateEnum,
						LastAlarmStateEnum = tempAlarm.LastAlarmStateEnum,
						TagName = tempAlarm.TagName,
						TagDescription = tempAlarm.TagDescription,
						TagValue = tempAlarm.TagValue,
						Type = tempAlarm.Type,
						AlarmType = tempAlarm.AlarmType
					};

					var newAlarm = new Graphics.Objects.ViewModel.VMAlarm(alm, RefreshAlarm, this.alarmConfiguration.AlarmDates);

					// An equal entry already in the list means the new one is discarded and
					// disposed.
					if (ExtensionObservableCollection.ContainsItem(this.alarmEvents, newAlarm))
						newAlarm.Dispose();
					else
						InsertAlarmAndRestoreScroll(newAlarm);
				}
				else
				{
					var vmAlarm = new Graphics.Objects.ViewModel.VMAlarm(infoAlarm, alarmType, null, this.alarmConfiguration.AlarmDates);

					// When the graphic is opened, alarms in state PsWUnack (returned to normal,
					// unacknowledged) are not added to the list.
					if (openGraphic && vmAlarm.AlarmStateEnum == Kernel.Alarm.EnumAlarmState.ReturnedUnack)
						return;

					if (ExtensionObservableCollection.ContainsItem(this.alarmEvents, vmAlarm))
					{
						vmAlarm.Dispose();
					}
					else
					{
						if (IsTagValueConfigured() || vmAlarm.IsEnumeration)
						{
							// The tag is looked up by its name with ";0" appended.
							var tagProperty = ViewerTagManager.GetTagProperty(vmAlarm.TagName + ";0", false);
							if (tagProperty != null)
								vmAlarm.TagValue = GetTagDisplayValue(tagProperty);
						}

						InsertAlarmAndRestoreScroll(vmAlarm);
					}
				}

				// tempAlarm only supplies values and is never inserted, so it is disposed on this
				// path.
				tempAlarm.Dispose();
				return;
			}

			var alarm = matchedAlarm as Graphics.Objects.ViewModel.VMAlarm;

			if (alarm != null)
			{
				if (IsTagValueConfigured() || alarm.IsEnumeration)
				{
					var tagProperty = ViewerTagManager.GetTagProperty(alarm.TagName + ";0", false);
					if (tagProperty != null)
						alarm.TagValue = GetTagDisplayValue(tagProperty);

					// For enumeration alarms, the message is reset to the original message text.
					if (alarm.IsEnumeration)
						alarm.MessageString = alarm.OriginalMessage.ValueString;
				}

				alarm.updateProperties("");
			}

			// A matched entry is removed when the filter hides its state or when State is 0. It is
			// also removed when State is 4 and either LastState is 2 or 3 or alarmType is 512.
			// With alarmType 512, State 4 removes the entry whatever LastState is.
			if (!this.AlarmConfiguration.TypeFilter.ShowAlarmType(currentState.ValueInt)
				|| currentState.ValueInt == 0
				|| (currentState.ValueInt == 4 && (lastState.ValueInt == 2 || lastState.ValueInt == 3 || alarmType == 512)))
			{
				IList<IOrderedAlarmEvent> obs = this.alarmEvents;
				lock (obs)
				{
					this.alarmEvents.Remove(matchedAlarm);
				}

				// A matched event that is not a VMAlarm has no message tag value to reset.
				alarm?.UpdateMessageTagValue(true);
				return;
			}

			// Removing and reinserting the alarm places it again, so its position reflects the
			// updated values.
			if (currentState.ValueInt == 1)
			{
				IList<IOrderedAlarmEvent> obs = this.alarmEvents;
				lock (obs)
				{
					if (this.alarmEvents.Contains(alarm))
					{
						this.alarmEvents.Remove(alarm);
						InsertAlarmAndRestoreScroll(alarm);
					}
				}
			}
		}
	}
}
