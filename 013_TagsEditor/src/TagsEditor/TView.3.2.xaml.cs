/*
 * Decides whether the edited tag file may be saved as a given data type, keeps an alarm-history
 * document in step with the tags shown in AlarmView, and checks the licence before more tags are
 * saved. The alarm document is built on first use by GetAlarmDocument and cached in alarmDocument.
 * UpdateAlarmHistoryDocument then refills and saves that cached document. CanSaveDataType and
 * CanCreateTags both walk indexTagWrappers by position against document.Manager.Tags, wrapping any
 * raw tag that has no wrapper yet.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using Kernel.Tag;
using System.Windows.Media;
using System.Collections;
using WPFHelpers.DataVirtualization;
using Editors;
using Kernel.Helpers;
using AlarmsEditor;
using TagsEditor.Controls;

namespace TagsEditor
{
    public partial class TView : Grid, IView
    {
        /// <summary>Determines if a type can be saved to the current tag file</summary>
        /// <param name="datatype">Full Name of the type to save</param>
        /// <returns>True - Type can be saved, False - Type can not be saved</returns>
        public bool CanSaveDataType(string datatype)
        {
            // With no document loaded, nothing blocks the save, so the method falls through to
            // true.
            if (document != null)
            {
                // Allow to save an unchanged file
                if (!document.IsDirty)
                    return true;
                // Allow save to current edited tag type
                if (document.FullNameDocument == datatype)
                    return true;

                // Allow save to other tag type only if every tag manager allows it
                for (int i = 0; i < indexTagWrappers.Count; i++)
                {
                    var tagWrapper = indexTagWrappers[i].Wrapper;
                    // When a slot has no wrapper, a temporary one is made from the raw tag at the
                    // same index so that its tag object can still be checked.
                    if (tagWrapper == null && document.Manager.Tags.Count > i)
                        tagWrapper = new TagsEditor.Controls.TagsList.TagWrapper(this, document.Manager.Tags[i]);
                    if (tagWrapper != null)
                    {
                        TagManager tagManager = tagWrapper.TagObject as TagManager;
                        if (tagManager != null)
                            if (!tagManager.CanSaveDataType(datatype))
                                return false;
                    }
                }
                // Reached when no TagManager objected, including when there are no wrappers at
                // all.
                return true;
            }
            return true;
        }

        /// <summary>Create new AlarmRegister document if not exists.</summary>
        /// <returns>AlarmRegister document, null for DTE documents</returns>
        private AlarmsEditor.ADocument GetAlarmDocument()
        {
            // DTE documents get no alarm file, and callers treat null as "nothing to update".
            if (document.IsDTE)
                return null;
            if (alarmDocument != null)
                return alarmDocument;
            String path = Paths.AlarmsPath;
            // For example, FullNameDocument "Pump" gives "<AlarmsPath>/Pump.alm".
            String file = Path.Combine(path, Document.FullNameDocument) + ".alm";
            var editor = new AlarmsEditor.AEditor();
            if (File.Exists(file))
                alarmDocument = editor.CreateDocument(file) as AlarmsEditor.ADocument;
            else
            {
                // With no existing file, the document is created from the alarms folder and then
                // given the tag file's name and a history document.
                alarmDocument = editor.CreateDocument(path) as AlarmsEditor.ADocument;
                if (alarmDocument != null)
                {
                    alarmDocument.Name = Document.FullNameDocument;
                    alarmDocument.CreateHistoryDocument();
                }
            }
            // Records the current alarm type as the saved baseline.
            alarmDocument.AlarmTypeSaved = alarmDocument.AlarmType;
            return alarmDocument;
        }

        /// <summary>Set brushes to buttons</summary>
        /// <param name="buttonA">First button</param>
        /// <param name="buttonB">Second button</param>
        private void SetButtonColors(Button buttonA, Button buttonB)
        {
            // The first button takes the highlight brush as background, the second as foreground.
            buttonA.Background = highlightBrush;
            buttonA.Foreground = Brushes.White;
            buttonB.Background = Brushes.White;
            buttonB.Foreground = highlightBrush;
        }

        /// <summary>Update alarm file of the current tag file</summary>
        public void UpdateAlarmHistoryDocument()
        {
            // The first call may create the alarm document, and later calls reuse the cached one.
            var doc = GetAlarmDocument();
            if (doc is null) return;
            // The list is rebuilt from scratch, so alarms for tags no longer flagged in the view
            // are dropped.
            doc.Alarms.Clear();
            // When AlarmType equals 2, no items are added and an empty alarm list is saved.
            if (doc.AlarmType != 2)
            {
                foreach (TagAlarmItem tagAlarmItem in AlarmView.Items)
                {
                    // Only tags marked for alarm history are written.
                    if (!tagAlarmItem.SaveAlarmHistory)
                        continue;
                    AlarmItem aux = null;
                    aux = doc.Alarms.FirstOrDefault(alarm => { return alarm.Tag == tagAlarmItem.TagName; });
                    if (aux is null)
                        aux = new AlarmItem();
                    aux.Tag = tagAlarmItem.TagName;
                    // Fields is reset before the enabled flags are OR-ed in, so a reused item
                    // keeps no stale bits.
                    aux.Fields = 0;
                    if (tagAlarmItem.LoLoIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.LoLo;
                    if (tagAlarmItem.LoIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.Lo;
                    if (tagAlarmItem.HiIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.Hi;
                    if (tagAlarmItem.HiHiIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.HiHi;
                    if (tagAlarmItem.DeviationIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.Deviation;
                    if (tagAlarmItem.FreezeIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.Freeze;
                    if (tagAlarmItem.WatchDogIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.WatchDog;
                    if (tagAlarmItem.TrueIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.BitTrue;
                    if (tagAlarmItem.FalseIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.BitFalse;
                    if (tagAlarmItem.EnumerationIsEnabled)
                        aux.Fields |= Kernel.Alarm.AlarmFields.Bit;
                    // "0" gives Days 0 with NeverDeleteHistory true, "30" gives Days 30 with it
                    // false, and unparseable text gives Days 0 with it false.
                    if (int.TryParse(tagAlarmItem.DaysToKeep, out int a))
                    {
                        aux.NeverDeleteHistory = a == 0;
                        aux.Days = a;
                    }
                    else
                    {
                        aux.NeverDeleteHistory = false;
                        aux.Days = 0;
                    }
                    doc.Alarms.Add(aux);
                }
            }
            doc.Save();
        }

        /// <summary>CanCreateTags
        /// <para>Check if the license allows to save more tags</para></summary>
        /// <returns>
        /// Return True if license allows to save more Tags</returns>
        private bool CanCreateTags()
        {
            int index = 0;
            int maxNumTags = 0;
            int numTagsSaved = 0;
            // Wrappers and Manager.Tags are matched by position, so a missing wrapper is rebuilt
            // from origItems at the same index.
            IList<object> origItems = ((TDocument)Document).Manager.Tags;
            foreach (IndexTagWrapper wrapper in indexTagWrappers)
            {
                var tagWrapper = wrapper.Wrapper;
                if (tagWrapper is null)
                    tagWrapper = new TagsEditor.Controls.TagsList.TagWrapper(this, origItems[index]);
                // Each wrapped object may count as several tags, so findNumberOfTags gives the tag
                // total for the current edit.
                maxNumTags += TagManager.findNumberOfTags(tagWrapper.TagObject);
                index++;
            }

            foreach (var tagSaved in tagObjects)
            {
                // tagObjects holds what was saved before, and it is counted the same way to give
                // the baseline.
                numTagsSaved += TagManager.findNumberOfTags(tagSaved);
            }

            // If the edit holds no more tags than were saved, no new licence capacity is needed.
            if (maxNumTags <= numTagsSaved)
                return true;

            if (document.IsDTE)
            {
                // For a DTE, each tag using this data type repeats the whole definition, so both
                // counts are scaled by how many such tags exist.
                int numTagsWithDataType = Kernel.Tag.TagManager.getTagsWithDataType(Paths.GetParcialPath(Document.FullName));
                if (numTagsWithDataType <= 0)
                    return true; // First Save

                // For example, 10 current and 7 saved with 4 users gives 40 and 28, so 12 new tags
                // are requested.
                maxNumTags = maxNumTags * numTagsWithDataType;
                numTagsSaved = numTagsSaved * numTagsWithDataType;
            }

            // Only the increase over the saved count is passed to the licence check.
            return Kernel.ProjectInfo.LicenseInfo.CanCreateNewTag(maxNumTags - numTagsSaved);
        }
    }
}
