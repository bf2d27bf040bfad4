/*
 * Turns edits on a tag's alarm rows into undo mementos and exposes the current selection.
 * AlarmsPropertyChanging finds the row's tag slot through GetTag, resolves the edited tag by name
 * within that slot through ResolveTag and the recursive GetSelectedItem, and then picks a
 * Push*Memento method from the property name and the tag kind. The selection members read shared
 * view state: currentProperty, lastSelectedIndex and the TagList selection.
 */
using System;
using Editors;
using Kernel;
using Kernel.Alarm;
using WPFHelpers.DataVirtualization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;
using Tag = Kernel.Tag.Tag;
using TagsList = TagsEditor.Controls.TagsList.TagsList;

namespace TagsEditor
{
	public partial class TView : Grid, IView, ISelectable, IDisposable
	{
		public void AlarmsPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs args)
		{
			TagAlarmItem alarmItem = sender as TagAlarmItem;
			if (alarmItem == null)
				return;

			// A memento needs both positions: the row must be in AlarmView.Items and its
			// WrapperIndex must be non-negative. If either is missing, nothing is recorded.
			int alarmIndex = AlarmView.Items != null ? AlarmView.Items.IndexOf(alarmItem) : -1;
			int tagIndex = alarmItem.WrapperIndex;
			if (tagIndex < 0 || alarmIndex < 0)
				return;

			TagWrapper wrapper = GetTag(tagIndex);
			Kernel.Tag.ITag tag = ResolveTag(alarmItem.TagName, wrapper);
			if (tag == null)
				return;

			// History settings are recorded for any tag kind, before the numeric and boolean
			// split, using the row's current SaveAlarmHistory and DaysToKeep.
			if (args.PropertyName == "AlarmHistoryProperty")
			{
				PushAlarmStateMemento(tagIndex, alarmIndex, alarmItem.SaveAlarmHistory, alarmItem.DaysToKeep);
				return;
			}

			Kernel.Tag.ITagNumeric numericTag = tag as Kernel.Tag.ITagNumeric;
			if (numericTag != null)
			{
				switch (args.PropertyName)
				{
					case "Hi":
						// A memento is pushed when the alarm object does not exist yet or when its
						// CanPush allows it. The same rule applies to every case below.
						if (numericTag.LimitAlarmHi == null || numericTag.LimitAlarmHi.CanPush)
							PushTagHiMemento(numericTag, tagIndex, alarmIndex);
						break;
					case "Lo":
						if (numericTag.LimitAlarmLo == null || numericTag.LimitAlarmLo.CanPush)
							PushTagLoMemento(numericTag, tagIndex, alarmIndex);
						break;
					case "HiHi":
						if (numericTag.LimitAlarmHiHi == null || numericTag.LimitAlarmHiHi.CanPush)
							PushTagHiHiMemento(numericTag, tagIndex, alarmIndex);
						break;
					case "LoLo":
						if (numericTag.LimitAlarmLoLo == null || numericTag.LimitAlarmLoLo.CanPush)
							PushTagLoLoMemento(numericTag, tagIndex, alarmIndex);
						break;
					case "Freeze":
						// FreezeAlarm is cast to IWatchDogAlarm to reach CanPush.
						if (numericTag.FreezeAlarm == null || ((IWatchDogAlarm)numericTag.FreezeAlarm).CanPush)
							PushTagFreezeMemento(numericTag, tagIndex, alarmIndex);
						break;
					case "WatchDog":
						if (numericTag.WatchDogAlarm == null || numericTag.WatchDogAlarm.CanPush)
							PushTagWatchDogMemento(numericTag, tagIndex, alarmIndex);
						break;
					case "Deviation":
						if (numericTag.DeviationAlarm == null || numericTag.DeviationAlarm.CanPush)
							PushTagDeviationMemento(numericTag, tagIndex, alarmIndex);
						break;
					case "Enumeration":
						if (numericTag.EnumerationAlarm == null || numericTag.EnumerationAlarm.CanPush)
							PushTagEnumerationMemento(numericTag, tagIndex, alarmIndex);
						break;
				}
				// Numeric tags never reach the boolean handling. Property names not listed above
				// push nothing.
				return;
			}

			Kernel.Tag.ITagBool boolTag = tag as Kernel.Tag.ITagBool;
			// Tags that are neither numeric nor boolean record no memento.
			if (boolTag == null)
				return;

			switch (args.PropertyName)
			{
				case "True":
					if (boolTag.BooleanAlarm == null || boolTag.BooleanAlarm.CanPush)
						PushTagAlarmTrueMemento(boolTag, tagIndex, alarmIndex);
					break;
				case "False":
					if (boolTag.BooleanAlarmFalse == null || boolTag.BooleanAlarmFalse.CanPush)
						PushTagAlarmFalseMemento(boolTag, tagIndex, alarmIndex);
					break;
			}
		}

		private Kernel.Tag.ITag ResolveTag(string tagName, TagWrapper wrapper)
		{
			if (wrapper == null)
				return null;
			return GetSelectedItem(tagName, wrapper.TagObject) as Kernel.Tag.ITag;
		}

		/// <summary>
		/// Searches a tag tree for tagName. A plain tag matches when tagName starts with its
		/// AtomicName, so "Pump1.Hi" matches "Pump1". A vector or manager matches on an exact name;
		/// otherwise the search descends into its children. Returns null when nothing matches.
		/// </summary>
		public object GetSelectedItem(string tagName, object oTagObject) 
        {
			if (oTagObject is Kernel.Tag.ITag && tagName.StartsWith(((Kernel.Tag.ITypeString)oTagObject).AtomicName))
				return oTagObject;

			if (oTagObject is Kernel.Tag.AbstractVector)
			{
				if (((Kernel.Tag.ITypeString)oTagObject).AtomicName == tagName)
					return oTagObject;

				Kernel.Tag.AbstractVector vector = (Kernel.Tag.AbstractVector)oTagObject;
				// Rewinds the vector so the scan starts at the first element whatever its cursor
				// was.
				vector.Reset();
				while (vector.MoveNext())
				{
					object found = GetSelectedItem(tagName, vector.Current);
					if (found != null)
						return found;
				}
				return null;
			}

			if (oTagObject is Kernel.Tag.TagManager)
			{
				if (((Kernel.Tag.ITypeString)oTagObject).AtomicName == tagName)
					return oTagObject;

				foreach (object child in (IList<object>)((Kernel.Tag.TagManager)oTagObject).Tags)
				{
					// Drops the first dotted segment before searching a child, so "Group.Pump1"
					// becomes "Pump1". The found tag is then accepted only if the part of its Name
					// after the first '/' equals or ends with the unstripped tagName.
					object found = GetSelectedItem(tagName.Remove(0, tagName.IndexOf(".") + 1), child);
					if (found is Kernel.Tag.ITag)
					{
						string shortName = ((Kernel.Tag.ITag)found).Name.ValueString.Split('/')[1];
						if (shortName.Equals(tagName) || shortName.EndsWith(tagName))
							return found;
					}
					else if (found != null)
					{
						return found;
					}
				}
			}

			return null;
		}

		public PropertyObjects.TProperty SelectedTProperty
		{
			get { return currentProperty; }
		}

		public int LastSelectedItemIndex
		{
			get => lastSelectedIndex;
			set { lastSelectedIndex = value; }
		}

		public TagWrapper SelectedTag()
		{
			// TagList items are DataWrapper entries. The method returns null when the list is null
			// or nothing is selected.
			DataWrapper<TagWrapper> selected = TagList?.SelectedItem as DataWrapper<TagWrapper>;
			if (selected == null)
				return null;
			return selected.Data;
		}
	}
}
