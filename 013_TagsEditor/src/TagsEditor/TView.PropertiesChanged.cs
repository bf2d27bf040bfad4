/*
 * Handles change notifications from property-grid objects, the alarm-history settings and alarm
 * list items, turning them into undo mementos, switches between the alarm and tag views, and the
 * document's dirty flag. TPropertyChanged records CommDynamic mementos, picks the alarm entry to
 * select, and then marks the document dirty. AlarmsHistoryPropertyChanging pushes a memento of the
 * alarm document's current values before they change, and AlarmsHistoryPropertyChanged copies the
 * new selections into that same document. AlarmsPropertyChanged writes an edited alarm item back
 * to its tag.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Serialization;
using Kernel.Tag;
using Editors;

using WPFHelpers.DataVirtualization;

using TagsEditor.PropertyObjects;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;

namespace TagsEditor
{
    public partial class TView : System.Windows.Controls.Grid, IView
    {
        public void TPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A CommDynamic change from a one-dimensional array records an undo memento holding
            // the selected tag row's index, or -1 when no row is selected.
            if (args.PropertyName == "CommDynamic" && sender is TPropertyTagArray1Dim)
            {
                int index = -1;
                if (TagList.SelectedItem != null) index = ((WPFHelpers.DataVirtualization.DataWrapper<TagWrapper>)TagList.SelectedItem).Index;
                PushCommDynamicMemento(index, (sender as TPropertyTagArray1Dim).DynURI.Tag);
            }

            // Resolves the name to select in the alarm view: a plain tag uses its own name, and a
            // property with members uses its selected member's name, or null when that member is
            // not a TPropertyTag.
            if (args.PropertyName == "AlarmsSettings")
            {
                string name = null;
                if (sender is TPropertyTag) // Property Changed from PG(property grid)
                {
                    var tProp = sender as TPropertyTag;
                    name = tProp.TagName.Text;
                }
                else if (sender is ITPropertyWithMembers) // Changed from PG
                {
                    var member = (sender as ITPropertyWithMembers).SelectedMember as TPropertyTag;
                    if (member != null)
                    {
                        name = member.TagName.Text;
                    }
                    else
                    {
                        name = null;
                    }
                }

                // Array and manager properties get their name from GetAlarmsSettingsName; if no
                // branch matches, name stays null and is still passed to AlarmView.SelectItem.
                if (name == null)
                {
                    if (sender is TPropertyTagArray1Dim)// Changed from PG
                    {
                        var tProp = sender as TPropertyTagArray1Dim;
                        name = tProp.GetAlarmsSettingsName();
                    }
                    else if (sender is TPropertyTagArray2Dim)// Changed from PG
                    {
                        var tProp = sender as TPropertyTagArray2Dim;
                        name = tProp.GetAlarmsSettingsName();
                    }
                    else if (sender is TPropertyTagArray3Dim)// Changed from PG
                    {
                        var tProp = sender as TPropertyTagArray3Dim;
                        name = tProp.GetAlarmsSettingsName();
                    }
                    else if (sender is TPropertyTagManager) // Changed from PG
                    {
                        var tProp = sender as TPropertyTagManager;
                        name = tProp.GetAlarmsSettingsName();
                    }
                }

                isAlarmSelected = false;
                // SelectView(false) is the counterpart of the SelectView(true) call that returns
                // to the tag list when TagsSettings changes.
                SelectView(false);
                AlarmView.SelectItem(name);
            }

            // Selection, alarm-settings and name changes stop here without touching IsDirty; every
            // other property, CommDynamic included, marks the document dirty.
            if (args.PropertyName == "SelectedMember" || args.PropertyName == "AlarmsSettings" || args.PropertyName == "Name") return;

            if (Document != null)
                Document.IsDirty = true;
        }

        public void AlarmsHistoryPropertyChanging(object sender, PropertyChangingEventArgs args)
        {
            // These three properties are the ones AlarmsHistoryPropertyChanged writes into the
            // alarm document, so the memento captures its prior type, connection and timestamp
            // format.
            if (args.PropertyName == "SaveType" || args.PropertyName == "FormattedTs" || args.PropertyName == "ConnectionItem")
            {
                AlarmsEditor.ADocument v = GetOrCreateAlarmDocument();
                if (v != null)
                    PushTagLabelMemento(v.AlarmType, v.DatabaseConnection, v.FormattedTs);
            }
        }

        public void AlarmsHistoryPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            TPropertyAlarmHistory tProp = sender as TPropertyAlarmHistory;
            if (tProp != null)
            {
                AlarmsEditor.ADocument v = GetOrCreateAlarmDocument();

                // Timestamp format and save type are stored as the selected option indices, not
                // their text.
                if (args.PropertyName == "FormattedTs")
                {
                    v.FormattedTs = tProp.FormattedTs.SelectedIndex;
                    Document.IsDirty = true;
                }
                if (args.PropertyName == "SaveType")
                {
                    v.AlarmType = tProp.SaveType.SelectedIndex;
                    Document.IsDirty = true;
                }
                if (args.PropertyName == "ConnectionItem")
                {
                    // A negative index means nothing is chosen; the connection is stored as the
                    // option's string form, and a null option leaves the document unchanged and
                    // not dirty.
                    if (tProp.ConnectionItem.SelectedIndex >= 0)
                    {
                        object selectedItem = tProp.ConnectionItem.Options[tProp.ConnectionItem.SelectedIndex];
                        if (selectedItem != null)
                        {
                            v.DatabaseConnection = selectedItem.ToString();
                            Document.IsDirty = true;
                        }
                    }
                }
                // Leaves property mode, switches back to the tag list and focuses the tag the
                // alarm view currently points at.
                if (args.PropertyName == "TagsSettings")
                {
                    isPropertyMode = false;

                    SelectView(true);

                    FocusMatchingTag();
                }
            }
        }

        /// <summary>
        /// Looks for the first tag in the virtualized collection whose name equals the selected
        /// alarm's tag name. Only if it is also in TagList.Items does it set focus on that row,
        /// refresh the selection and scroll to it, with isPasting true meanwhile. The tag list gets
        /// keyboard focus in every case.
        /// </summary>
        private void FocusMatchingTag()
        {
            var collection = TagList.GetVirtualizingCollection();

            if (collection != null && AlarmView.SelectedItem != null)
            {
                WPFHelpers.DataVirtualization.DataWrapper<TagWrapper> found = collection.FirstOrDefault(c => c.Data.Name == AlarmView.SelectedItem.TagName);

                if (found != null && TagList.Items.IndexOf(found) >= 0)
                {
                    isPasting = true;

                    TagList.SetFocusTagName(TagList.Items.IndexOf(found), false);

                    RefreshSelection(found.Data, true);

                    TagList.ScrollIntoView(found);

                    isPasting = false;
                }
            }

            TagList.Focus();
        }

        /// <summary>
        /// Runs only for alarm items still listed in AlarmView. The tag is found by the item's
        /// wrapper index and tag name, only the changed property is applied to it, and the document
        /// becomes dirty only when the tag is found.
        /// </summary>
        public void AlarmsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            TagAlarmItem alarmItem = sender as TagAlarmItem;
            if (alarmItem != null && AlarmView.Items != null)
            {
                int index = AlarmView.Items.IndexOf(alarmItem);
                if (index >= 0)
                {
                    TagWrapper tagWrapper = GetTag(alarmItem.WrapperIndex);

                    ITag tag = FindTag(alarmItem.TagName, tagWrapper);
                    if (tag != null)
                    {
                        TagAlarms.AlarmSettingsApplier.ApplyAlarmSettings(tag, alarmItem, args.PropertyName);

                        Document.IsDirty = true;
                    }
                }
            }
        }
    }
}
