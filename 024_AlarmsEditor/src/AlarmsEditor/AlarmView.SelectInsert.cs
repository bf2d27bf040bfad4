/*
 * Selects, clones and appends alarm rows in the view's list box. SetSelectedItem finds an item's
 * position, from alarmItems or, for a clone, from indexWrappers, and caches it on the item. It
 * then scrolls to the row, selects it and focuses its text box. HandleCloneAlarm points the source
 * item's indexWrappers slot at the clone. Both Insert overloads add the wrapper to the items
 * provider when the list's source is a VirtualizingCollection, then hook the property-change
 * handlers; only the overload taking an existing AlarmItem also appends to alarmItems.
 */
using AlarmsEditor.Controls;
using AlarmsEditor.Logic;
using Editors;
using System;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.DataVirtualization;

namespace AlarmsEditor
{
    /// <summary>
	/// View.
	/// </summary>
	public partial class AlarmView : IView
    {
		#region Properties

        /// <summary>
        /// Выбрать запись в представлении.
        /// </summary>
        /// <param name="item">Запись.</param>
        public void SetSelectedItem(AlarmItemWrapper item)
        {
            int index = item.Index;

            DataWrapper<AlarmItemWrapper> wrapper;

            // A negative Index means the position is not cached yet. It is looked up once and
            // stored on the item, and stays -1 if the lookup fails.
            if (index < 0)
            {
                if (!item.IsCloned)
                {
                    index = alarmItems.IndexOf(item.GetTagObject());
                }
                else
                {
                    index = indexWrappers.IndexOf(new IndexAlarmWrapper(item));
                }

                item.Index = index;
            }

            wrapper = new DataWrapper<AlarmItemWrapper>(index);

            AlarmsListBox.SelectedIndex = index;

            // Any exception while locating or focusing the row is discarded, so the method always
            // returns normally.
            try
            {
                AlarmsListBox.UnselectAll();
                AlarmsListBox.ScrollIntoView(wrapper);
                // UpdateLayout makes the list generate the container for the row just scrolled to,
                // so ContainerFromIndex can return it.
                AlarmsListBox.UpdateLayout();

                var row = (ListBoxItem)MockHelper.Mock.ContainerFromIndex(AlarmsListBox.ItemContainerGenerator, index, true);
                row.IsSelected = true;
                var presenter = MockHelper.Mock.FindVisualChild<ContentPresenter>(row);
                var textBox = MockHelper.Mock.FindVisualChild<WPFHelpers.Controls.PhiTextBox>(presenter);
                textBox.Focus();
                textBox.SelectAll();
            }
            catch (Exception) { }
        }

        private void HandleCloneAlarm(AlarmItemWrapper alarm, object wrapper)
        {
            int viewIndex;

            var matcher = new IndexMatcher();

            if (alarm == null)
            {
                return;
            }

            if (wrapper != null)
            {
                // For example, if the source wrapper sits at 3 in alarmItems and the indexWrappers
                // entry matching 3 is at 5, the clone gets Index 5 and takes that slot.
                matcher.TargetIndex = alarmItems.IndexOf(wrapper);
                if (matcher.TargetIndex >= 0)
                {
                    viewIndex = indexWrappers.FindIndex(matcher.MatchesIndex);
                    if (viewIndex >= 0 && indexWrappers[viewIndex] != null)
                    {
                        alarm.Index = viewIndex;
                        indexWrappers[viewIndex].Wrapper = alarm;
                    }
                }
            }

            // The handler detaches itself after its first call, even when no slot matched.
            alarm.OnCloneAlarm -= HandleCloneAlarm;
        }

		#endregion

		#region IView

		/// <summary>
		/// Remove alarm.
		/// </summary>
		private void RemoveAlarm()
		{
            // Removal is queued on the dispatcher rather than run inline.
            Dispatcher.BeginInvoke(new Action(RemoveSelectedAlarms), Array.Empty<object>());
		}

        /// <summary>
        /// Добавить запись.
        /// </summary>
        /// <returns>Добавленная запись.</returns>
        public AlarmItemWrapper Insert()
        {
            var item = new AlarmItemWrapper(new AlarmItem(), this)
            {
                IsNew = true
            };

            var collection = AlarmsListBox.ItemsSource as VirtualizingCollection<AlarmItemWrapper>;

            if (collection != null)
            {
                collection.ItemsProvider.AddElement(item);

                // The new item's Index is its provider position; a count of 10 after adding gives
                // 9. Without a virtualizing collection, Index keeps its default.
                item.Index = collection.ItemsProvider.Count - 1;
            }

            document.IsDirty = true;

            item.PropertyChanged += OnModelPropertyChanged;
            item.PropertyChanging += OnItemPropertyChanging;

            return item;
        }

        /// <summary>
        /// Добавить запись.
        /// </summary>
        /// <param name="alarmItem">Запись.</param>
        /// <returns>Добавленная запись.</returns>
        public AlarmItemWrapper Insert(AlarmItem alarmItem)
        {
            var collection = AlarmsListBox.ItemsSource as VirtualizingCollection<AlarmItemWrapper>;

            var item = new AlarmItemWrapper(alarmItem, this)
            {
                IsNew = false
            };

            alarmItems.Add(item);
            // Here the Index comes from alarmItems, not from the provider as in the other
            // overload.
            item.Index = alarmItems.IndexOf(item);
            if (collection != null)
            {
                collection.ItemsProvider.AddElement(item);
            }

            item.PropertyChanged += OnModelPropertyChanged;
            item.PropertyChanging += OnItemPropertyChanging;

            return item;
        }

		#endregion
	}
}
