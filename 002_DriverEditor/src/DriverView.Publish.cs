/*
 * Each method captures part of the current driver document's state (read settings, write settings,
 * status, block tag-change writing, selected grid rows or one property value) into a memento or
 * command and hands it to PushToUndo. Most key it by the document's index in arrayListCache, so
 * the undo entry can find its target again later.
 */
using DriverEditor.Objects.Properties;
using Editors;
using Kernel.Helpers.Drivers;
using ReadSettingsMementos;
using WriteSettingsMementos;
using StatusMementos;
using WriteOnTagChangedInBlockMementos;
using DriverRowMementos;
using PropertyMementos;
using System;
using System.Windows.Controls;
using System.ComponentModel;
using WPFHelpers.Controls;

namespace DriverEditor
{
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        private void PublishReadSettings()
        {
            PushToUndo(new ReadSettingsMemento(arrayListCache.IndexOf(Document), m_oDocument.IsTriggerRead, m_oDocument.TriggerRead, m_oDocument.IsRefreshTimeRead, m_oDocument.RefreshTime, m_oDocument.IsFirstReadDelayed, m_oDocument.FirstReadDelay, m_oDocument.StatusRead));
        }

        private void PublishWriteSettings()
        {
            PushToUndo(new WriteSettingsMemento(arrayListCache.IndexOf(Document), m_oDocument.IsTriggerWrite, m_oDocument.TriggerWrite, m_oDocument.IsTagChanged, m_oDocument.StatusWrite));
        }

        private void PublishStatus()
        {
            PushToUndo(new StatusMemento(arrayListCache.IndexOf(Document), m_oDocument.Status));
        }

        private void HandleWriteOnTagChangedInBlockChanged()
        {
            // When arrayListCache is null, nothing is pushed for this change.
            if (arrayListCache != null)
            {
                PushToUndo(new WriteOnTagChangedInBlockCommand(arrayListCache.IndexOf(Document), m_oDocument.WriteOnTagChangedInBlock));
            }
        }

        private void PublishSelectedCells()
        {
            DataGridFix view = GetTagsGrid();
            // Without a tags grid there are no selected cells to record.
            if (view == null)
            {
                return;
            }

            // The grid's own position in arrayListCache identifies the target here, not the
            // document's.
            int iTemp = arrayListCache.IndexOf(view);
            foreach (DataGridCellInfo cell in view.SelectedCells)
            {
                int iRow = FindItemRowIndex(view, (IDriverItem)cell.Item);
                // One command is pushed per selected cell, so a row with three selected cells
                // yields three entries, each holding the row's current item.
                PushToUndo(new DriverRowCommand(iTemp, iRow, iRow, Items[iRow]));
            }
        }

        private void PublishPropertyChanged(DriverDocumentProperty p_oProperty)
        {
            // A null property records nothing.
            if (p_oProperty != null)
            {
                int iTemp = arrayListCache.IndexOf(Document);
                // The property is located by its position in PropsDocument and stored with its
                // current value.
                int iProp = m_oDocument.PropsDocument.IndexOf(p_oProperty);

                DriverUpdatePropertyCommand command = new DriverUpdatePropertyCommand(iTemp, p_oProperty.Value, iProp);
                PushToUndo(command);
            }
        }
    }
}
