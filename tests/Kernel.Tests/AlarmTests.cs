/*
 * Tags made by TagFactory have their value set directly, and the alarm state is read after each
 * change. The high limit alarm goes from active, to returned and unacknowledged, to returned and
 * acknowledged. The low limit alarm fires only strictly below its limit. The freeze alarm is
 * checked more often than its time while the value stays within its dead band.
 */
using System;
using Kernel.Alarm;
using Kernel.Tag;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// The limit alarm of a numeric tag following the tag's value.
    /// </summary>
    [Collection("TagManager")]
    public class AlarmTests
    {
        [Fact]
        public void HiLimitAlarmGoesActiveAndReturns()
        {
            ITagNumeric tag = (ITagNumeric)TagFactory.CreateTag(EnumTagType.Float);
            tag.IsLimitAlarmHiEnabled = true;
            // The limit is in place before the value moves, so the step from the default to 90
            // crosses 80 and raises the alarm.
            tag.LimitAlarmHi.Limit.ValueReal = 80;

            tag.Value.ValueReal = 90;
            Assert.Equal(EnumAlarmState.Active, tag.LimitAlarmHi.AlarmStateEnum);
            Assert.True(tag.AlarmActive.ValueBool);

            // At 50 the value is back under 80 but nobody acknowledged, so the alarm ends as
            // returned but unacknowledged rather than cleared.
            tag.Value.ValueReal = 50;
            Assert.Equal(EnumAlarmState.ReturnedUnack, tag.LimitAlarmHi.AlarmStateEnum);

            tag.LimitAlarmHi.doAck();
            Assert.Equal(EnumAlarmState.ReturnedAck, tag.LimitAlarmHi.AlarmStateEnum);
        }

        [Fact]
        public void LoLimitAlarmComesBelowTheLimitOnly()
        {
            ITagNumeric tag = (ITagNumeric)TagFactory.CreateTag(EnumTagType.Integer);
            // The value is 20, above the limit of 10, before the alarm is enabled, so the alarm
            // starts at None.
            tag.Value.ValueInt = 20;
            tag.IsLimitAlarmLoEnabled = true;
            tag.LimitAlarmLo.Limit.ValueInt = 10;
            Assert.Equal(EnumAlarmState.None, tag.LimitAlarmLo.AlarmStateEnum);

            // A value equal to the limit does not count as below it, so 10 leaves the alarm at
            // None and 9 raises it.
            tag.Value.ValueInt = 10;
            Assert.Equal(EnumAlarmState.None, tag.LimitAlarmLo.AlarmStateEnum);

            tag.Value.ValueInt = 9;
            Assert.Equal(EnumAlarmState.Active, tag.LimitAlarmLo.AlarmStateEnum);
        }

        [Fact]
        public void AFrozenValueRaisesTheFreezeAlarmThoughItIsCheckedMoreOftenThanItsTime()
        {
            ITagNumeric tag = (ITagNumeric)TagFactory.CreateTag(EnumTagType.Float);
            tag.Value.ValueReal = 20;
            tag.IsFreezeAlarmEnabled = true;
            tag.FreezeAlarm.DeadBand.ValueReal = 0.5;
            tag.FreezeAlarm.Time.ValueInt = 1;

            // Checked every 0.3 s for 1.8 s while the value stays at 20.
            for (int i = 0; i < 6; i++)
            {
                // The value never leaves the 0.5 dead band around 20, so the six checks taken over
                // 1.8 s must not restart the freeze span of Time 1. TimeCheck then finds the span
                // exceeded.
                tag.FreezeAlarm.Check();
                System.Threading.Thread.Sleep(300);
            }
            tag.FreezeAlarm.TimeCheck();

            Assert.Equal(EnumAlarmState.Active, tag.FreezeAlarm.AlarmStateEnum);
        }
    }
}
