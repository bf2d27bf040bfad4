/*
 * Creates a tag manager named Plant with Boolean tags Run and Ok and Float tag Level. It then
 * drives AlarmNotificationItem directly: the IsEnabled text is evaluated against the current tag
 * values, and each alarm-kind flag is checked against AlarmFields through HasConfigured. The
 * constructor and Dispose both reset the shared tag manager, so each test starts with exactly
 * these three tags.
 */
using System;
using Kernel.Alarm;
using Kernel.Tag;
using TagsGroupEditor;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// The rules of a tags group's alarm notification that the alarms engine applies when an alarm
    /// of a grouped tag fires (AlarmManager: IsNotificationEnabled, then HasConfigured). The
    /// editor's own jobs (the group document, its view, undo) reach WPF types on every path here:
    /// the document's base, TagsGroupItem.TagName's and the collections' Add/Remove.
    /// </summary>
    [Collection("TagManager")]
    public class TagsGroupEditorTests : IDisposable
    {
        public TagsGroupEditorTests()
        {
            TagManager.Reset();
            TagManager.CreateManager("Plant", false);
            TagManager.CreateTag("Plant", "Run", "Boolean");
            TagManager.CreateTag("Plant", "Ok", "Boolean");
            TagManager.CreateTag("Plant", "Level", "Float");
        }

        public void Dispose()
        {
            TagManager.Reset();
        }

        [Fact]
        public void NotificationIsEnabledByTrueFalseOrAnExpressionOfTags()
        {
            // A fresh item is asserted to notify before IsEnabled is ever set, so the default
            // counts as enabled.
            var item = new AlarmNotificationItem("Operators");
            TagManager.GetITag("Run").Value.ValueString = "True";
            TagManager.GetITag("Ok").Value.ValueString = "True";
            // Values are written as text; with Run and Ok true and Level 7.5, both "@Run && @Ok"
            // and "@Level > 5 && @Run" hold.
            TagManager.GetITag("Level").Value.ValueString = "7.5";

            Assert.True(item.IsNotificationEnabled());
            item.IsEnabled = "false";
            Assert.False(item.IsNotificationEnabled());
            item.IsEnabled = "@Run && @Ok";
            Assert.True(item.IsNotificationEnabled());
            item.IsEnabled = "@Level > 5 && @Run";
            Assert.True(item.IsNotificationEnabled());

            // With Ok now False, any expression needing Ok fails even though Run is still true.
            TagManager.GetITag("Ok").Value.ValueString = "False";
            item.IsEnabled = "@Run && @Ok";
            Assert.False(item.IsNotificationEnabled());
            item.IsEnabled = "@Ok";
            Assert.False(item.IsNotificationEnabled());
            // An incomplete expression and a word other than true or false both count as disabled
            // instead of throwing.
            item.IsEnabled = "@Level >";
            Assert.False(item.IsNotificationEnabled());
            item.IsEnabled = "yes";
            Assert.False(item.IsNotificationEnabled());
        }

        [Fact]
        public void EachAlarmKindIsNotifiedByItsOwnFlag()
        {
            Action<AlarmNotificationItem>[] setters =
            {
                i => i.IsLoLo = true, i => i.IsLo = true, i => i.IsHi = true, i => i.IsHiHi = true,
                i => i.IsDeviation = true, i => i.IsFreeze = true, i => i.IsWatchDog = true,
                i => i.IsEnumeration = true, i => i.IsTrue = true, i => i.IsFalse = true,
            };
            AlarmFields[] kinds =
            {
                AlarmFields.LoLo, AlarmFields.Lo, AlarmFields.Hi, AlarmFields.HiHi, AlarmFields.Deviation,
                AlarmFields.Freeze, AlarmFields.WatchDog, AlarmFields.Enumeration, AlarmFields.True, AlarmFields.False,
            };

            // Each pass sets one flag on a fresh item and expects HasConfigured to be true only
            // for the kind at the same index and false for the other nine. Setters and kinds must
            // therefore keep the same order and length.
            for (int s = 0; s < setters.Length; s++)
            {
                var item = new AlarmNotificationItem("Operators");
                setters[s](item);
                for (int k = 0; k < kinds.Length; k++)
                    Assert.Equal(s == k, item.HasConfigured(kinds[k]));
            }
        }
    }
}
