/*
 * Merges the alarm configurations for one tag into a single item. The constructor copies a source
 * item and takes the field set from a separate argument. addItemConfig then folds in more items
 * with the same tag: the day count only grows, NeverDeleteHistory stays set once true, and groups
 * and connections are joined into ", " lists. Description and alarm type take the latest item's
 * values.
 */
using System;
using Kernel.Alarm;
using AlarmsEditor;

namespace AlarmsEngine
{
	public class AlarmConfigItem : AlarmItem
	{
		/// <summary>
		/// Throws ArgumentException when item is null or has an empty tag.
		/// </summary>
		public AlarmConfigItem(AlarmItem item, AlarmFields field)
		{
			if (item == null)
			{
				throw new ArgumentException("item");
			}
			if (string.IsNullOrEmpty(item.Tag))
			{
				throw new ArgumentException("tag");
			}
			base.Tag = item.Tag;
			base.Days = item.Days;
			base.Fields = field;
			base.Id = item.Id;
			base.TagDescription = item.TagDescription;
			base.Group = item.Group;
			base.AlarmType = item.AlarmType;
			base.DatabaseConnection = item.DatabaseConnection;
			base.NeverDeleteHistory = item.NeverDeleteHistory;
		}

		public void addItemConfig(AlarmItem item)
		{
			if (item == null)
			{
				return;
			}
			// Items for a different tag are silently ignored, so the merged item holds one tag
			// only.
			if (item.Tag != base.Tag)
			{
				return;
			}
			if (item.Days > base.Days)
			{
				base.Days = item.Days;
			}
			base.TagDescription = item.TagDescription;
			bool neverDeleteHistory;
			if (!base.NeverDeleteHistory)
			{
				neverDeleteHistory = item.NeverDeleteHistory;
			}
			else
			{
				neverDeleteHistory = true;
			}
			base.NeverDeleteHistory = neverDeleteHistory;
			// Groups are compared as whole entries after splitting on ", ", so "A, B" merged with
			// "B" stays "A, B".
			if (string.IsNullOrEmpty(base.Group))
			{
				base.Group = item.Group;
			}
			else if (!string.IsNullOrEmpty(item.Group) && Array.IndexOf(base.Group.Split(new string[] { ", " }, StringSplitOptions.None), item.Group) < 0)
			{
				base.Group += ", " + item.Group;
			}
			base.AlarmType = item.AlarmType;
			// Connections use a substring check, so "DB1" is not appended to an existing "DB10".
			if (string.IsNullOrEmpty(base.DatabaseConnection))
			{
				base.DatabaseConnection = item.DatabaseConnection;
			}
			else if (!string.IsNullOrEmpty(item.DatabaseConnection) && !base.DatabaseConnection.Contains(item.DatabaseConnection))
			{
				base.DatabaseConnection += ", " + item.DatabaseConnection;
			}
		}
	}
}
