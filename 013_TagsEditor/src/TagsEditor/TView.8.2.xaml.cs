/*
 * Handles property-change events raised by tag property objects and alarm-history property
 * objects, keeping the tag editor's document, undo mementos and visible view in step.
 * TPropertyChanged pushes a memento for CommDynamic changes on one-dimensional tag arrays, and for
 * AlarmsSettings resolves a name and switches to the alarm view to select it.
 * AlarmsHistoryPropertyChanging runs before a change and pushes a view-refresh memento holding the
 * alarm document's current type and connection. AlarmsHistoryPropertyChanged then writes the new
 * value into that alarm document, or for TagsSettings switches back to the tag list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using WPFHelpers.DataVirtualization;
using System.Windows.Data;
using System.Windows.Controls;
using WPFHelpers.Common;
using TagsEditor.PropertyObjects;
using TagsEditor.Controls;
using AlarmsEditor;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;
using Editors;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for TView.xaml
    /// </summary>
    public partial class TView : Grid, Editors.IView, Editors.ISelectable, IDisposable
    {
        public void TPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            int index;
            string txt = null;
            ITPropertyWithMembers prop;
            TPropertyTag memb;
            if (args.PropertyName == "CommDynamic" && sender is TPropertyTagArray1Dim)
            {
                // The memento records the selected row's index, or -1 when no row is selected.
                if (TagList.SelectedItem != null)
                    index = ((DataWrapper<TagsList.TagWrapper>)TagList.SelectedItem).Index;
                else
                    index = -1;
                PushCommDynamicMemento(index, ((TPropertyTagArray1Dim)sender).DynURI.Tag);
            }
            else if (args.PropertyName == "AlarmsSettings")
            {
                txt = null;
                // The name is resolved in this order: the sender's own tag name, then the name of
                // a selected member that is a tag, then the array's or manager's alarms-settings
                // name. If none applies, txt stays null and SelectItem receives null.
                if (sender is TPropertyTag || sender is ITPropertyWithMembers)
                {
                    TPropertyTag tag = sender as TPropertyTag;
                    if (tag != null)
                        txt = tag.TagName.Text;
                    else
                    {
                        prop = sender as ITPropertyWithMembers;
                        if (prop != null)
                        {
                            memb = prop.SelectedMember as TPropertyTag;
                            if (memb != null)
                                txt = memb.TagName.Text;
                        }
                    }

                    if (txt == null)
                    {
                        if (sender is TPropertyTagArray1Dim)
                            txt = ((TPropertyTagArray1Dim)sender).GetAlarmsSettingsName();
                        else if (sender is TPropertyTagArray2Dim)
                            txt = ((TPropertyTagArray2Dim)sender).GetAlarmsSettingsName();
                        else if (sender is TPropertyTagArray3Dim)
                            txt = ((TPropertyTagArray3Dim)sender).GetAlarmsSettingsName();
                        else if (sender is TPropertyTagManager)
                            txt = ((TPropertyTagManager)sender).GetAlarmsSettingsName();
                    }
                }
                // The alarm view is shown and selected even when no name was resolved.
                isModeViewActive = false;
                SelectView(false);
                AlarmView.SelectItem(txt);
            }

            // Selection, alarms-settings navigation and name changes return here without dirtying
            // the document. CommDynamic and every other property name fall through and set
            // IsDirty.
            if (args.PropertyName == "SelectedMember" || args.PropertyName == "AlarmsSettings" || args.PropertyName == "Name")
                return;

            Document.IsDirty = true;
        }

        private void RefreshTagSelection()
        {
            VirtualizingCollection<TagsList.TagWrapper> coll = TagList.GetVirtualizingCollection();
            if (coll != null && AlarmView.SelectedItem != null)
            {
                string tagName = AlarmView.SelectedItem.TagName;
                DataWrapper<TagsList.TagWrapper> item = coll.FirstOrDefault(s => s.Data.TagName == tagName);
                // A tag can exist in the virtualizing collection but not in the list's current
                // items view; only a tag present in both is selected.
                if (item != null && ((CollectionView)TagList.Items).IndexOf(item) >= 0)
                {
                    // The focus index is set first, then the selection is applied and scrolled
                    // into view, with isReadOnly held true across these steps.
                    isReadOnly = true;
                    TagList.SetFocusTagName(((CollectionView)TagList.Items).IndexOf(item), false);
                    ApplySelection(item.Data, true);
                    TagList.ScrollIntoView(item);
                    isReadOnly = false;
                }
            }

            // Focus returns to the tag list whether or not a matching tag was found.
            TagList.Focus();
        }

        public void AlarmsHistoryPropertyChanging(object sender, PropertyChangingEventArgs args)
        {
            // The memento is pushed before the change so it stores the old alarm type and
            // connection.
            if (args.PropertyName == "ConnectionItem" || args.PropertyName == "SaveType")
            {
                AlarmsEditor.ADocument doc = GetAlarmDocument();
                if (doc != null)
                    PushViewRefreshMemento(doc.AlarmType, doc.DatabaseConnection);
            }
        }

        public void AlarmsHistoryPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            TPropertyAlarmHistory prop;
            AlarmsEditor.ADocument result;
            prop = sender as TPropertyAlarmHistory;
            if (prop == null)
                return;
            result = GetAlarmDocument();
            // The combo's selected index is stored directly as the alarm type, and the document is
            // dirtied only when an alarm document exists.
            if (args.PropertyName == "SaveType")
            {
                if (result != null)
                {
                    result.AlarmType = prop.SaveType.SelectedIndex;
                    Document.IsDirty = true;
                }
            }
            else if (args.PropertyName == "ConnectionItem")
            {
                // A negative index means no connection is chosen, so nothing is written.
                if (prop.ConnectionItem.SelectedIndex >= 0)
                {
                    object obj = prop.ConnectionItem.Options[prop.ConnectionItem.SelectedIndex];
                    if (obj != null && result != null)
                    {
                        result.DatabaseConnection = obj.ToString();
                        Document.IsDirty = true;
                    }
                }
                return;
            }
            else if (args.PropertyName == "TagsSettings")
            {
                // Switching back to the tag list does not dirty the document.
                isAlarmMode = false;
                SelectView(true);
                RefreshTagSelection();
            }
        }

    }
}
