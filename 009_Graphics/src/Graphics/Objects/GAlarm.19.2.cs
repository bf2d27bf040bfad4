using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel.Alarm;
using Kernel.Tag;
using WPFHelpers.Converters;

namespace Graphics.Objects
{
	public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
	{
#if false // repeat of GAlarm.21.cs
		public string GetCommentary(string tagName, string type)
		{

				if (alarmServiceClient == null)
				{
					return "";
				}
				return alarmServiceClient.GetCommentary(tagName, type);

		}
#endif

		/// <summary>
		/// Inserts at the sorted position and, when auto-scroll is off and the view is scrolled
		/// down, keeps the same rows in view; returns the index, or -1 when the alarm is filtered
		/// out.
		/// </summary>
		private int InsertAlarmAndRestoreScroll(VMAlarm alarm)
		{
			if ((alarm.Event == null || (AlarmConfiguration.AlarmType.SelectedIndex != 2 && AlarmConfiguration.AlarmType.SelectedIndex != 3)) && !AlarmConfiguration.TypeFilter.ShowAlarmType((int)alarm.AlarmStateEnum))
			{
				return -1;
			}
			if (alarm != null)
			{
				alarm.UpdateMessageTagValue(false);
			}
			int result;
			lock (alarmEvents)
			{
				double? verticalOffset = null;
				if (!autoScroll.Value && alarmScrollViewer != null)
				{
					verticalOffset = alarmScrollViewer.VerticalOffset;
				}
				int index = GetSortedAlarmIndex(alarm);
				alarmEvents.Insert(index, alarm);
				// At offset zero the view is left at the top, so the new row shows there.
				if (verticalOffset.HasValue && verticalOffset.Value > 0.0)
				{
					double newOffset = verticalOffset.Value;
					// The offset is compared with the row index, so it is taken as a row count:
					// inserting at index 3 while scrolled to 5.0 moves the view to 6.0, while
					// inserting at index 8 leaves it at 5.0.
					if (newOffset > index)
					{
						newOffset += 1.0;
					}
					alarmScrollViewer.ScrollToVerticalOffset(newOffset);
					alarmScrollViewer.UpdateLayout();
				}
				result = index;
			}
			return result;
		}

#if false // repeat of GAlarm.21.cs
		/// <summary>
		/// Returns 0 for every ordering except SelectedIndex 1, so other orderings put new alarms
		/// at the top; for 1 the order is priority ascending, then newest first.
		/// </summary>
		private int GetSortedAlarmIndex(VMAlarm alarm)
		{
			int result = 0;
			if (Order.SelectedIndex != 1)
			{
				return result;
			}
			// The alarm is sorted together with a copy of the list, so its index is where it would
			// sit after insertion.
			List<IOrderedAlarmEvent> list = new List<IOrderedAlarmEvent>(alarmEvents);
			list.Add(alarm);
			ObservableCollection<IOrderedAlarmEvent> sorted = new ObservableCollection<IOrderedAlarmEvent>(list.Cast<IOrderedAlarmEvent>()
				.OrderBy(x => x.Priority)
				.ThenByDescending(x => x.AlarmDate));
			result = sorted.IndexOf(alarm);
			sorted.Clear();
			return result;
		}
#endif

		private string GetTagDisplayValue(ITagProperty tagProperty)
		{
			string result = (tagProperty == null) ? string.Empty : tagProperty.ValueString;
			if (tagProperty != null && tagProperty.Type == EnumTagType.String)
			{
				ExponentialToDoubleConverter exponentialToDoubleConverter = new ExponentialToDoubleConverter();
				result = exponentialToDoubleConverter.Convert(result, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
			}
			return result;
		}

		/// <summary>
		/// Tag names are compared without regard to case, and a null name on either side never
		/// matches.
		/// </summary>
		private void RemoveMatchingAlarms(int alarmTypeIndex, string tagName)
		{
			if (alarmEvents == null)
			{
				return;
			}
			// Matches are gathered first so the collection is not changed while it is being
			// enumerated.
			List<IOrderedAlarmEvent> list = new List<IOrderedAlarmEvent>();
			foreach (VMAlarm vMAlarm in alarmEvents)
			{
				if (vMAlarm.AlarmTypeIndex == alarmTypeIndex && vMAlarm.TagName != null && tagName != null && vMAlarm.TagName.ToUpper().Equals(tagName.ToUpper()))
				{
					list.Add(vMAlarm);
				}
			}
			lock (alarmEvents)
			{
				foreach (IOrderedAlarmEvent current in list)
				{
					(current as IDisposable)?.Dispose();
					alarmEvents.Remove(current);
				}
			}
		}

		private void RefreshAlarmsInRange(DateTime beginTime, DateTime endTime)
		{
			List<Tuple<GAlarmItem, AlarmFields>> list = new List<Tuple<GAlarmItem, AlarmFields>>();
			foreach (GAlarmItem current in alarmConfiguration.TagConfig.Items)
			{
				// Tags whose full name starts with '#' are skipped.
				if (!current.TagFullName.StartsWith('#'))
				{
					AddAlarmItemFields(list, current);
					CheckCancellation(ackCancelToken);
				}
			}
			QueryAlarmHistory(list, beginTime, endTime);
		}

		private void CollectAlarmsInRange(List<GAlarmItem> alarms, DateTime beginTime, DateTime endTime)
		{
			List<Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>> list = new List<Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>>();
			foreach (GAlarmItem alarm in alarms)
			{
				AddAlarmItemFields(list, alarm);
			}
			QueryAlarmHistory(list, beginTime, endTime);
		}

		/// <summary>
		/// Adds ten field requests per alarm, one per acknowledge field; a null list or alarm adds
		/// nothing.
		/// </summary>
		private void AddAlarmItemFields(List<Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>> fields, GAlarmItem alarm)
		{
			if (fields != null && alarm != null)
			{
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.Deviation));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.Freeze));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.HiHi));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.Hi));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.LoLo));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.Lo));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.WatchDog));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.True));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.False));
				fields.Add(new Tuple<GAlarmItem, Kernel.Alarm.AlarmFields>(alarm, Kernel.Alarm.AlarmFields.Enumeration));
			}
		}
	}
}
