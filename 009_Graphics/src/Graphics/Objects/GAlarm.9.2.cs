namespace Graphics.Objects
{
    using Graphics.Objects.Properties;
    using Graphics.Objects.ViewModel;
    using Kernel;
    using Kernel.Alarm;
    using Kernel.Tag;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Controls;
    using WPFHelpers.Controls;

    /// <summary>
    /// Grafik objesi alarm
    /// </summary>
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        private void ApplyFontStyle()
        {
            if (this.alarmGrid == null)
            {
                return;
            }

            // Skipped when the grid does not exist yet, so it can be called before the grid is
            // built.
            this.alarmGrid.FontSize = this.font.Size;
            this.alarmGrid.FontFamily = this.font.GetFontFamily();
            this.alarmGrid.FontWeight = this.font.Bold == true ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            this.alarmGrid.FontStyle = this.font.Italic == true ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
        }

#if false // repeat of GAlarm.8.cs
        /// <summary>
        /// Alarm listesinde seçi olan durumlar olduğunda index bilgisi değişiklik yapar j arbiriini gönderir
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGridSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // While changes are pending, the selection index is not pushed to the expression.
            if (!this.hasPendingChanges)
            {
                // SelectedIndex is -1 when no row is selected, and that value is written as text.
                this.SelectedGridIndex.Expression = ((System.Windows.Controls.DataGrid)sender).SelectedIndex.ToString();
            }
        }
#endif

        private void OnAlarmsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RebuildGridColumns();
        }

        /// <summary>
        /// Alarm casjbesinde değişiklik yapıldığında bunu datagride yansıtır.
        /// </summary>
        private void RebuildGridColumns()
        {
            // Old events are disposed before the collections are replaced, so no stale event stays
            // alive after a rebuild.
            this.DisposeAndClearAlarms();
            this.alarmEvents = new ObservableCollection<IOrderedAlarmEvent>();
            this.historyAlarmEvents = new ObservableCollection<IOrderedAlarmEvent>();

            this.alarmGrid.Columns.Clear();

            // One column per saved column field, in saved order; an empty list leaves the grid
            // with no columns.
            foreach (var columnData in this.alarmConfiguration.GridConfig.ColumnsFields)
            {
                this.alarmGrid.Columns.Add(this.CreateAlarmColumn(columnData));
            }

            this.alarmGrid.ItemsSource = this.alarmEvents;

            // When not subscribed, a single placeholder entry in the FALSE state is shown instead
            // of live events.
            if (!IsSubscribed)
            {
                VMAlarm alarmViewModel = new VMAlarm(EnumAlarmState.Active, this.RefreshAlarm, this.alarmConfiguration.AlarmDates);
                // The collection was just created empty, so this check only matters if something
                // adds to it first; a rejected entry is disposed.
                if (!this.alarmEvents.ContainsItem(alarmViewModel))
                {
                    lock (this.alarmEvents)
                    {
                        this.alarmEvents.Add(alarmViewModel);
                    }
                }
                else
                {
                    alarmViewModel.Dispose();
                }
            }

            alarmGrid.AutoGenerateColumns = false;
            //Default satırları boyamak için alterante olayı yapılır.
            alarmGrid.AlternationCount = 2;
            this.ApplyGridColors(); // the grid colours (GAlarm.Grid.cs)

            // Only an explicit true shows grid lines; false or null hides them.
            if (ShowGridLines.Value == true)
            {
                SetLineStyle(DataGridGridLinesVisibility.All);
            }
            else
            {
                SetLineStyle(DataGridGridLinesVisibility.None);
            }
        }
    }
}
