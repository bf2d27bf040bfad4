using Editors;
using System;
using System.Windows.Controls;
using System.ComponentModel;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;
using System.Diagnostics;
using WPFHelpers.DataVirtualization;
using System.Threading;
using System.Windows.Threading;
using TagsEditor.DockableWindow;

namespace TagsEditor
{
	public partial class TView : Grid, IView, ISelectable, IDisposable
	{
        #region editor methods
        private void ApplySelection(TagWrapper item, bool forceSelection)
        {
            // In edit mode, when the index is unchanged and one tag is still the only selection,
            // nothing changed, so the panel is left as it is.
            if (isReadOnly == false && lastSelectedIndex == TagList.SelectedIndex)
            {
                if (TagList.CompareSelectedItemsWithOne(true, false, true) == true)
                    return;
            }

            if (item != null)
            {
                // A wrapper without a name is rebuilt from the manager's tag at the selected index
                // before it is shown.
                if (item.Name == null && TagList.SelectedItem is DataWrapper<TagWrapper> selectedTag && selectedTag.Index >= 0)
                    item = new TagWrapper(this, ((TDocument)Document).Manager.Tags[selectedTag.Index]);

                SetSelectedProperty(item, forceSelection);

                // After a multi-selection, -1 makes sure the next single selection is never
                // treated as unchanged.
                if (TagList.CompareSelectedItemsWithOne(false, true, false) == true)
                    lastSelectedIndex = -1;
                else
                    lastSelectedIndex = TagList.SelectedIndex;
                return;
            }

            // With no item selected, the panel falls back to the document's properties.
            lastSelectedIndex = -1;

            if (base.Parent is Grid parentGrid && parentGrid.Parent is TDock container)
                container.OnSelected(container.getPropertyForDoc());

            if (backgroundThread != null && backgroundThread.ThreadState == System.Threading.ThreadState.Running)
            {
                // Waits for the previous release thread so that only one runs and the field can be
                // reused.
                backgroundThread.Join();
                backgroundThread = null;
            }

            // The current objects are captured before the field is cleared, so the background
            // thread gets the ones that are no longer shown.
            TProperty unselectedProperty = NCUI1mxsTDK;
            TProperty unselectedDetailProperty = MNqI1epgeED;
            NCUI1mxsTDK = null;

            backgroundThread = new Thread(new ParameterizedThreadStart(DisposeUnselectedProperties));
            backgroundThread.Priority = ThreadPriority.Highest;
            backgroundThread.IsBackground = true;
            backgroundThread.Name = "DisposeUnselectedProperties";
            // The dispatcher is passed so the thread can get back to the UI thread.
            object[] parameters = new object[] { unselectedProperty, unselectedDetailProperty, base.Dispatcher };
            backgroundThread.Start(parameters);
        }
        #region method
        #endregion
        #endregion
    }
}
