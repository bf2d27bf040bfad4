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

        /// <summary>Create new AlarmRegister document if not exists.</summary>
        /// <returns>AlarmRegister document, null for DTE documents</returns>
        private AlarmsEditor.ADocument GetAlarmDocument()
        {
            // DTE documents have no alarm file, so callers must handle null.
            if (document.IsDTE)
                return null;
            // The alarm document is loaded once and cached for later calls.
            if (alarmDocument != null)
                return alarmDocument;
            String path = Paths.AlarmsPath;
            String file = Path.Combine(path, Document.FullNameDocument) + ".alm";
            var editor = new AlarmsEditor.AEditor();
            if (File.Exists(file))
                alarmDocument = editor.CreateDocument(file) as AlarmsEditor.ADocument;
            else
            {
                // With no existing file, the document is created from the folder and named after
                // the tag file so it saves as that .alm.
                alarmDocument = editor.CreateDocument(path) as AlarmsEditor.ADocument;
                if (alarmDocument != null)
                {
                    alarmDocument.Name = Document.FullNameDocument;
                    alarmDocument.CreateHistoryDocument();
                }
            }
            // Records the type as saved so the freshly loaded document starts unchanged.
            alarmDocument.AlarmTypeSaved = alarmDocument.AlarmType;
            return alarmDocument;
        }

        /// <summary>Set brushes to buttons</summary>
        /// <param name="buttonA">First button</param>
        /// <param name="buttonB">Second button</param>
        private void SetButtonColors(Button buttonA, Button buttonB)
        {
            // Background and foreground share the same brush on the first button.
            buttonA.Background = highlightBrush;
            buttonA.Foreground = highlightBrush;
            buttonB.Background = Brushes.White;
            buttonB.Foreground = highlightBrush;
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
            IList<object> origItems = ((TDocument)Document).Manager.Tags;
            foreach (IndexTagWrapper wrapper in indexTagWrappers)
            {
                var tagWrapper = wrapper.Wrapper;
                if (tagWrapper is null)
                    tagWrapper = new TagsEditor.Controls.TagsList.TagWrapper(this, origItems[index]);
                maxNumTags += TagManager.findNumberOfTags(tagWrapper.TagObject);
                index++;
            }

            foreach (var tagSaved in tagObjects)
            {
                numTagsSaved += TagManager.findNumberOfTags(tagSaved);
            }

            // When the edited file holds no more tags than were saved, nothing new is being
            // created and the license is not consulted.
            if (maxNumTags <= numTagsSaved)
                return true;

            if (document.IsDTE)
            {
                int numTagsWithDataType = Kernel.Tag.TagManager.getTagsWithDataType(Paths.GetParcialPath(Document.FullName));
                if (numTagsWithDataType <= 0)
                    return true; // First Save

                // For DTE documents the counts scale by the number of tags using this data type,
                // e.g. 3 new tags on a type used by 4 tags gives 12 against the license.
                maxNumTags = maxNumTags * numTagsWithDataType;
                numTagsSaved = numTagsSaved * numTagsWithDataType;
            }

            // Only the difference between current and saved tag counts is checked against the
            // license.
            return Kernel.ProjectInfo.LicenseInfo.CanCreateNewTag(maxNumTags - numTagsSaved);
        }
    }
}
