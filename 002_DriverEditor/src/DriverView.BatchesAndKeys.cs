/*
 * Moves buffered driver items into a second list in chunks of at most 200, holding a lock on the
 * buffer, and sets each document property's connection flag from the visibility of the control
 * with the matching name. The batch copy calls AppendNewItem(true) only once the buffer is
 * drained.
 */
using Editors;
using Kernel;
using Kernel.Helpers.Drivers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Collections;
namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region Private Functions
        /// <summary>
        /// Each call moves up to 200 items: 450 buffered items take three calls (200, 200, then 50
        /// followed by AppendNewItem).
        /// </summary>
        private void CopyItemsInBatches()
        {
            List<IDriverItem> o = null;
            bool lockTaken = false;
            try
            {
                if (driverItems is null)
                    return;
                // Locks the captured reference o, so the finally block releases the same object
                // even if driverItems is reassigned meanwhile.
                o = driverItems;
                // lockTaken makes the finally block call Monitor.Exit only if the lock was
                // acquired, including on the early null return.
                Monitor.Enter(o, ref lockTaken);
                if (driverItems.Count > 0)
                {
                    // Consume the exist entries
                    if (driverItems.Count > 200)
                    {
                        for (int i = 0; i < 200; i++)
                            driverItems2.Add(driverItems[i]);

                        // Remove the consumed entries out of the buffer
                        driverItems.RemoveRange(0, 200);
                    }
                    else
                    {
                        for (int h = 0; h < driverItems.Count; h++)
                            driverItems2.Add(driverItems[h]);

                        driverItems.Clear();
                        // Runs while the lock is still held, right after the buffer empties.
                        AppendNewItem(true);
                    }
                }

                return;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(o);
            }
        }
        #endregion
        #region Public Functions
        public void SetDriverKeyProperties()
        {
            foreach (StackPanel public_StackPanel in gInfo.Children)
            {
                foreach (StackPanel innerStackPanel in public_StackPanel.Children)
                {
                    foreach (Control control in innerStackPanel.Children)
                    {
                        foreach (Objects.Properties.DriverDocumentProperty driverDocumentProperty in m_oDocument.PropsDocument)
                        {
                            // Strips the four-character "ctrl" prefix, so control "ctrlSpeed"
                            // matches property "Speed"; a shorter name makes Substring throw.
                            if (control.Name.Substring("ctrl".Length) == driverDocumentProperty.Name)
                            {
                                // Only Visible enables the connection; Hidden or Collapsed
                                // disables it.
                                driverDocumentProperty.ConnectionEnabled = control.Visibility == Visibility.Visible;
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
