using Kernel.Helpers;
using ProtoBuf;
using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
	{
		protected override void SetParams(StringLine sl)
		{
			base.SetParams(sl);
			string text = sl.GetElement(0);
			// A line with an incompatible type in element 0 keeps only the base settings.
			if (!IsTypeCompatible(text))
			{
				return;
			}

			// Fields after the base block are read in fixed order: min at NumParams, max at +1,
			// then the next two values at +2 and +3, then alarm blocks from +4.
			string minText = sl.GetElement((int)base.NumParams);
			// For sI8uXKasWOAE8R7DNcj tags, a min that is not a whole number becomes int.MinValue,
			// so the range stays open at the low end.
			if ((object)this is sI8uXKasWOAE8R7DNcj && !int.TryParse(minText, out _))
			{
				minText = int.MinValue.ToString();
			}
			_minValue.ValueString = minText;

			string maxText = sl.GetElement(base.NumParams + 1);
			if ((object)this is sI8uXKasWOAE8R7DNcj && !int.TryParse(maxText, out _))
			{
				maxText = int.MaxValue.ToString();
			}
			_maxValue.ValueString = maxText;

			OAuQNf8Fkx.ValueString = sl.GetElement(base.NumParams + 2);
			knUQ5at4on.ValueString = sl.GetElement(base.NumParams + 3);

			// Enabled alarms are packed back to back. Each reads at index and advances it by its
			// own NumParams, so reordering these blocks shifts every later alarm's fields.
			int index = base.NumParams + 4;
			if (IsLimitAlarmLoLoEnabled)
			{
				oCWQwwKvYJ.SetParams(sl, index);
				index += oCWQwwKvYJ.NumParams;
			}
			if (IsLimitAlarmLoEnabled)
			{
				pWkQQHUDrf.SetParams(sl, index);
				index += pWkQQHUDrf.NumParams;
			}
			if (IsLimitAlarmHiEnabled)
			{
				IWGQHB2BVc.SetParams(sl, index);
				index += IWGQHB2BVc.NumParams;
			}
			if (IsLimitAlarmHiHiEnabled)
			{
				UXPQju9OUf.SetParams(sl, index);
				index += UXPQju9OUf.NumParams;
			}
			if (IsDeviationAlarmEnabled)
			{
				ehWQd6GEHD.SetParams(sl, index);
				index += ehWQd6GEHD.NumParams;
			}
			if (IsFreezeAlarmEnabled)
			{
				XQeQuxNwhg.SetParams(sl, index);
				index += XQeQuxNwhg.NumParams;
			}
			if (IsWatchDogAlarmEnabled)
			{
				Oa8QJqHpKP.SetParams(sl, index);
			}
		}

		internal override void CopyProperties(AbstractTag tag)
		{
			base.CopyProperties(tag);
			TagNumeric tagNumeric = tag as TagNumeric;
			// A source tag that is not numeric passes on only the base events.
			if (tagNumeric == null)
			{
				return;
			}
			_minValue.CopyEvents(tagNumeric._minValue);
			_maxValue.CopyEvents(tagNumeric._maxValue);
			OAuQNf8Fkx.CopyEvents(tagNumeric.OAuQNf8Fkx);
			knUQ5at4on.CopyEvents(tagNumeric.knUQ5at4on);
		}
	}
}
