/*
 * Decides whether a data type can be saved, keeps an alarm history document in step with the alarm
 * view, styles a pair of toggle buttons, and checks tag counts against the license before tags are
 * added. CanSaveDataType and CanAddTags both walk indexTagWrappers alongside document.Manager.Tags
 * by index, and build a temporary TagWrapper from the tag at that index when the stored wrapper is
 * null. UpdateAlarmHistoryDocument gets its document from GetOrCreateAlarmDocument, which caches
 * it in alarmDocument after it is first loaded or created, then rebuilds the alarm list and saves
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Editors;
using Kernel.Alarm;
using AlarmsEditor;

namespace TagsEditor
{
    public partial class TView : Grid, IView
    {
        public bool CanSaveDataType(string datatype)
        {
            // Saving is allowed without checking any tags when there is no document, when the
            // document is not dirty, or when the document is the data type itself.
            if (document == null) return true;
            if (!document.IsDirty) return true;
            if (document.FullNameDocument == datatype) return true;
            IList<object> tags = document.Manager.Tags;
            for (int i = 0; i < indexTagWrappers.Count; i++)
            {
                TagsEditor.Controls.TagsList.TagWrapper obj = indexTagWrappers[i].Wrapper;
                // A missing wrapper is built from the tag at the same index, but only when the
                // manager holds that many tags; otherwise the entry is skipped.
                if (obj == null && tags.Count > i)
                    obj = new TagsEditor.Controls.TagsList.TagWrapper(this, tags[i], -1);

                if (obj == null) continue;
                // Only TagManager entries can block saving, and the first one that refuses the
                // data type makes the whole result false.
                if (obj.TagObject is Kernel.Tag.TagManager tm)
                {
                    if (tm.CanSaveDataType(datatype)) continue;
                    return false;
                }
            }
            return true;
        }

        private AlarmsEditor.ADocument GetOrCreateAlarmDocument()
        {
            string path;

            // When IsDTE is true, no alarm document is used and null is returned, so
            // UpdateAlarmHistoryDocument does nothing.
            if (!document.IsDTE)
            {
                if (this.alarmDocument == null)
                {
                    path = Kernel.Helpers.Paths.AlarmsPath;
                    string pathnew = System.IO.Path.Combine(path, Document.FullNameDocument) + ".alm";
                    AEditor editor = new AlarmsEditor.AEditor();

                    // An existing .alm file named after the document is loaded. Otherwise a new
                    // document is created from the alarms folder and given the document's name and
                    // a history document.
                    if (System.IO.File.Exists(pathnew))
                    {
                        this.alarmDocument = editor.CreateDocument(pathnew) as AlarmsEditor.ADocument;
                    }
                    else
                    {
                        this.alarmDocument = editor.CreateDocument(path) as AlarmsEditor.ADocument;
                        this.alarmDocument.Name = Document.FullNameDocument;
                        this.alarmDocument.CreateHistoryDocument();
                    }
                    this.alarmDocument.AlarmTypeSaved = this.alarmDocument.AlarmType;
                }
            }
            else return null;

            return this.alarmDocument;
        }

        private void ApplyButtonStyles(Button inUse, Button inDisable)
        {
            // The inUse button gets the active background, foreground and border, and inDisable
            // gets a transparent background and border with the muted foreground.
            inUse.Background = backgroundBrush;
            inDisable.Background = Brushes.Transparent;
            inUse.Foreground = buttonForeground;
            inDisable.Foreground = mutedForeground;
            inDisable.BorderBrush = Brushes.Transparent;
            inUse.BorderBrush = borderBrush;
        }

        public void UpdateAlarmHistoryDocument()
        {
            AlarmsEditor.ADocument doc = this.GetOrCreateAlarmDocument();
            if (doc == null) return;

            // Because the list is cleared first, the lookup below only finds items that were added
            // earlier in this same loop.
            doc.Alarms.Clear();

            if (doc.AlarmType != 2) //DON'T SAVE ALARMS FOR BOOLEAN TYPE. BOOLEAN HAVE OWN METHOD FOR SAVE ALARMS
            {
                foreach (TagsEditor.Controls.TagAlarmItem header in this.AlarmView.Items)
                {
                    if (!header.SaveAlarmHistory) continue;

                    AlarmsEditor.AlarmItem c = doc.Alarms.FirstOrDefault(a => a.Tag == header.TagName);
                    if (c == null)
                        c = new AlarmsEditor.AlarmItem();

                    c.Tag = header.TagName;
                    // Fields is reset and then rebuilt as a set of flags, one for each enabled
                    // limit. For example, a row with Hi and Lo enabled gives Hi | Lo.
                    c.Fields = 0;

                    if (header.HiHiIsEnabled)
                        c.Fields |= AlarmFields.HiHi;
                    if (header.LoLoIsEnabled)
                        c.Fields |= AlarmFields.LoLo;
                    if (header.HiIsEnabled)
                        c.Fields |= AlarmFields.Hi;
                    if (header.LoIsEnabled)
                        c.Fields |= AlarmFields.Lo;
                    if (header.DeviationIsEnabled)
                        c.Fields |= AlarmFields.Deviation;
                    if (header.EnumerationIsEnabled)
                        c.Fields |= AlarmFields.Enumeration;
                    if (header.FalseIsEnabled)
                        c.Fields |= AlarmFields.False;
                    if (header.TrueIsEnabled)
                        c.Fields |= AlarmFields.True;
                    if (header.WatchDogIsEnabled)
                        c.Fields |= AlarmFields.WatchDog;
                    if (header.FreezeIsEnabled)
                        c.Fields |= AlarmFields.Freeze;

                    // For example, "30" keeps 30 days and "0" sets NeverDeleteHistory. Text that
                    // does not parse gives 0 days with NeverDeleteHistory false.
                    if (int.TryParse(header.DaysToKeep, out int days))
                    {
                        c.NeverDeleteHistory = days == 0;
                        c.Days = days;
                    }
                    else
                    {
                        c.NeverDeleteHistory = false;
                        c.Days = 0;
                    }
                    doc.Alarms.Add(c);
                }
            }

            // Save runs for every alarm type, including type 2, where the list stays empty.
            doc.Save();
        }

        private bool CanAddTags()
        {
            int index = 0;
            int tempQuant = 0;
            int tempQuantNew = 0;
            IList<object> tags = ((TDocument)Document).Manager.Tags;

            // tempQuant totals findNumberOfTags over every existing entry, and tempQuantNew does
            // the same over selectedItems.
            foreach (IndexTagWrapper it in indexTagWrappers)
            {
                TagsEditor.Controls.TagsList.TagWrapper obj = it.Wrapper;
                if (obj == null)
                    obj = new TagsEditor.Controls.TagsList.TagWrapper(this, tags[index], -1);
                tempQuant += Kernel.Tag.TagManager.findNumberOfTags(obj.TagObject);
                index++;
            }

            foreach (object element in selectedItems)
            {
                tempQuantNew += Kernel.Tag.TagManager.findNumberOfTags(element);
            }

            // If the selection counts at least as many tags as the existing entries, the check
            // passes without asking the license.
            if (tempQuant <= tempQuantNew) return true;

            if (document.IsDTE)
            {
                // For DTE documents both totals are scaled by this count. For example, totals of
                // 10 and 4 with a count of 3 become 30 and 12, so the license is asked about 18. A
                // count of zero or less passes at once.
                int dataTypeCount = Kernel.Tag.TagManager.getTagsWithDataType(Kernel.Helpers.Paths.GetParcialPath(Document.FullName));
                if (dataTypeCount <= 0) return true;
                tempQuant *= dataTypeCount;
                tempQuantNew *= dataTypeCount;
            }

            return Kernel.ProjectInfo.LicenseInfo.CanCreateNewTag(tempQuant - tempQuantNew);
        }
    }
}
