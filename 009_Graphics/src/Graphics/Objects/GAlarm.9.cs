/*
 * Part of GAlarm that resets the alarm DataGrid from alarmConfiguration: new collections, one
 * column per configured field, then row alternation, colors and grid lines. When IsSubscribed is
 * false, a VMAlarm wired to RefreshAlarm is placed in the active collection.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Graphics.Objects
{
	public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
		#region Utils

		/// <summary>
		/// Rebuilds the grid columns and the alarm collections, and subscribes to alarm events when not yet subscribed.
		/// </summary>
		private void BuildGrid()
		{
			ClearAlarmList();

			// New instances replace the old ones, so the ItemsSource set below points at an empty
			// active list.
			alarmEvents = new ObservableCollection<IOrderedAlarmEvent>();
			historyAlarmEvents = new ObservableCollection<IOrderedAlarmEvent>();

			alarmGrid.Columns.Clear();

			foreach (var item in alarmConfiguration.GridConfig.ColumnsFields)
				alarmGrid.Columns.Add(BuildAlarmColumn(item));

			alarmGrid.ItemsSource = alarmEvents;

			if (!IsSubscribed)
			{
				VMAlarm dummyTag = new VMAlarm(Kernel.Alarm.EnumAlarmState.Active, new VMAlarm.AlarmHandler(RefreshAlarm), alarmConfiguration.AlarmDates);

				// If an equal item is already present, the new VMAlarm is disposed instead of
				// being added.
				if (!ExtensionObservableCollection.ContainsItem(alarmEvents, dummyTag))
				{
					lock (alarmEvents)
					{
						alarmEvents.Add(dummyTag);
					}
				}
				else
				{
					dummyTag.Dispose();
				}
			}

			alarmGrid.AutoGenerateColumns = false;
			// Two alternation states let even and odd rows take different styles.
			alarmGrid.AlternationCount = 2;

			ApplyGridColors();

            if (ShowGridLines.Value)
            {
                SetLineStyle(DataGridGridLinesVisibility.All);
            }
            else
            {
                SetLineStyle(DataGridGridLinesVisibility.None);
            }
		}
        #endregion
    }
}
