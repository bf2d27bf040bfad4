namespace Graphics.Objects
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using ConfigSuite.AttributeHelper;
    using Graphics.Objects.Properties;
    using Graphics.Objects.ViewModel;
    using WPFHelpers.Controls;
    using Kernel.Alarm;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Tag;
    using System.Windows.Media.TextFormatting;
    using Newtonsoft.Json;

    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
#if false // repeat of GAlarm.2.cs
        /// <summary>
        /// Starts with an empty row cache and a default size of 200 by 200, then fills in the
        /// colour, sort-order and configuration defaults.
        /// </summary>
        public GAlarm()
        {
            this.itemCache = new Hashtable();
            // Minus one is a sentinel that no scroll offset can equal, so it reads as "none
            // yet".
            this.lastVerticalOffset = -1;

            Size._Height = 200;
            Size._Width = 200;

            ApplyBrushDefaults();
        }
#endif

        private void ApplyBrushDefaults()
        {
            lineStyle.SelectedBrush = Brushes.White;
            lineStyle.OpacityVisibility = Visibility.Visible;
            lineStyle.ShowDynamic = Visibility.Collapsed;
            lineStyle.ShowImage = Visibility.Collapsed;

            selectedLineStyle.SelectedBrush = SystemColors.HighlightBrush;
            selectedLineStyle.OpacityVisibility = Visibility.Visible;
            selectedLineStyle.ShowDynamic = Visibility.Collapsed;
            selectedLineStyle.ShowImage = Visibility.Collapsed;

            alternatedLineStyle.SelectedBrush = Brushes.Beige;
            alternatedLineStyle.OpacityVisibility = Visibility.Visible;
            alternatedLineStyle.ShowDynamic = Visibility.Collapsed;
            alternatedLineStyle.ShowImage = Visibility.Collapsed;

            background.SelectedBrush = Brushes.White;
            background.OpacityVisibility = Visibility.Visible;
            background.ShowDynamic = Visibility.Collapsed;
            background.ShowImage = Visibility.Collapsed;

            headerBackground.SelectedBrush = Brushes.GhostWhite;
            headerBackground.OpacityVisibility = Visibility.Visible;
            headerBackground.ShowDynamic = Visibility.Collapsed;
            headerBackground.ShowImage = Visibility.Collapsed;

            headerForeground.SelectedBrush = Brushes.Black;
            headerForeground.OpacityVisibility = Visibility.Visible;
            headerForeground.ShowDynamic = Visibility.Collapsed;
            headerForeground.ShowImage = Visibility.Collapsed;

            activeAckBrush.SelectedBrush = Brushes.Green;
            activeAckBrush.OpacityVisibility = Visibility.Visible;
            activeAckBrush.ShowDynamic = Visibility.Collapsed;
            activeAckBrush.ShowImage = Visibility.Collapsed;

            activeUnackBrush.SelectedBrush = Brushes.Red;
            activeUnackBrush.OpacityVisibility = Visibility.Visible;
            activeUnackBrush.ShowDynamic = Visibility.Collapsed;
            activeUnackBrush.ShowImage = Visibility.Collapsed;

            returnedUnackBrush.SelectedBrush = Brushes.Blue;
            returnedUnackBrush.OpacityVisibility = Visibility.Visible;
            returnedUnackBrush.ShowDynamic = Visibility.Collapsed;
            returnedUnackBrush.ShowImage = Visibility.Collapsed;

            // The event brush keeps a black default colour even though HideBrush is set.
            eventBrush.HideBrush = true;
            eventBrush.SelectedBrush = Brushes.Black;
            eventBrush.OpacityVisibility = Visibility.Visible;
            eventBrush.ShowDynamic = Visibility.Collapsed;
            eventBrush.ShowImage = Visibility.Collapsed;

            esignConfig.HasEsign = false;

            selectedGridIndex.PropertyName = "Selected Grid Index";

            alarmConfiguration.setDefaults();

            order.Options.Add(AlarmOrder.Date.ToString());
            order.Options.Add(AlarmOrder.Priority.ToString());
            // Index 0 is the first option added, so a new list sorts by date until the order is
            // changed.
            order.SelectedIndex = 0;
            return;
        }

        /// <summary>
        /// Does nothing when there is no alarm list, no alarm to show or no dispatcher, so a
        /// refresh that arrives before setup is dropped.
        /// </summary>
        private void RefreshAlarm(VMAlarm settedVm)
        {
            if (this.alarmEvents == null || settedVm == null)
            {
                return;
            }
            if (this.dispatcher == null)
            {
                return;
            }
            // The grid belongs to the display thread. Invoke runs the refresh there and blocks the
            // caller until it ends.
            Action a = delegate { RefreshGridRows(settedVm); };
            this.dispatcher.Invoke(a);
        }

        private void OnAlarmRowSelected(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing selection or a non-DataRowView item throws here and ends in the catch
                // as a warning.
                DataRow vm = (alarmGrid.SelectedItem as DataRowView).Row;

                // A row with no cache entry is logged and the grid is not refreshed.
                if (this.itemCache[vm] == null)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.GRAPHICS_ENGINE, "Hash table key not found for the selected Row");
                    return;
                }
                // Redraws the rows so the selected-row style follows the new selection.
                this.alarmGrid.Items.Refresh();

            } catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, RuntimeSource.GRAPHICS_ENGINE, ex.Message, ex);
            }
            return;
        }

        private void OnGridPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This runs on preview, before the row handlers see the click.
            this.DeselectLines();
        }

        private void OnGridRowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the row under the clicked element. A click outside any row gives null and is
            // ignored.
            DataGridRow row = ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row == null)
                return;
            // Only a click on the row that is already selected acknowledges, so the first click on
            // a row only selects it.
            if (!row.Item.Equals(alarmGrid.SelectedItem))
                return;
            AcknowledgeSelected(null);
        }
    }
}
