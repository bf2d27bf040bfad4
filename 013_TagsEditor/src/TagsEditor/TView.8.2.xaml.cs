using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using WPFHelpers.DataVirtualization;
using System.Windows.Data;
using System.Windows.Controls;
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

        private void RefreshTagSelection()
        {
            VirtualizingCollection<TagsList.TagWrapper> coll = TagList.GetVirtualizingCollection();
            if (coll != null && AlarmView.SelectedItem != null)
            {
                string tagName = AlarmView.SelectedItem.TagName;
                DataWrapper<TagsList.TagWrapper> item = coll.FirstOrDefault(s => s.Data.TagName == tagName);
                // The tag may be in the virtualizing collection but hidden from the view by
                // filtering; IndexOf returns -1 then, and the selection is left unchanged.
                if (item != null && ((CollectionView)TagList.Items).IndexOf(item) >= 0)
                {
                    // isReadOnly stays true while the list selection is applied, so the selection
                    // change made here is treated differently from a user edit; it is reset after
                    // ScrollIntoView.
                    isReadOnly = true;
                    TagList.SetFocusTagName(((CollectionView)TagList.Items).IndexOf(item), false);
                    ApplySelection(item.Data, true);
                    TagList.ScrollIntoView(item);
                    isReadOnly = false;
                }
            }

            TagList.Focus();
        }

    }
}
