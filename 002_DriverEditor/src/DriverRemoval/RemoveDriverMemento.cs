/*
 * Undo and redo mementos for driver lists. Each Restore finds the DataGrid at position index in
 * the state list and edits its ObservableCollection of drivers. It then returns the opposite
 * memento, so the step can be reversed again.
 */
using Commands;
using DriverAddition;
using DriverRemoval;
using Kernel.Helpers.Drivers;
using Memento;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
namespace DriverRemoval
{
    internal class RemoveDriverMemento : MementoBase
    {
        private int index;
        private IDriverItem device;
        public RemoveDriverMemento(int index, IDriverItem device)
        {
            this.index = index;
            this.device = device;
        }
        public override IMemento<ArrayList> Restore(ArrayList state)
        {
            ObservableCollection<IDriverItem> drivers = ((DataGrid)state[index]).ItemsSource as ObservableCollection<IDriverItem>;
            AddDriverMemento inverse = new AddDriverMemento(index, device);
            // Only the first item whose Tag equals the stored device's Tag, ignoring case, is
            // removed. Items with a null Tag never match.
            IDriverItem existing = drivers.FirstOrDefault(MatchesTag);
            if (existing != null)
            {
                drivers.Remove(existing);
            }
            // If nothing matched, the list is left unchanged, but the inverse is still returned,
            // so undoing it adds the device.
            return inverse;
        }
        private bool MatchesTag(IDriverItem item)
        {
            if (item.Tag == null)
            {
                return false;
            }
            return item.Tag.ToUpper() == device.Tag.ToUpper();
        }
    }
}
namespace DriverAddition
{
    internal class AddDriverMemento : MementoBase
    {
        private int index;
        private IDriverItem device;
        public AddDriverMemento(int index, IDriverItem device)
        {
            this.index = index;
            this.device = device;
        }
        public override IMemento<ArrayList> Restore(ArrayList state)
        {
            ObservableCollection<IDriverItem> drivers = ((DataGrid)state[index]).ItemsSource as ObservableCollection<IDriverItem>;
            // The inverse holds the result of Clone() on device, not the instance added below.
            RemoveDriverMemento inverse = new RemoveDriverMemento(index, ((ICloneable)device).Clone() as IDriverItem);
            drivers.Add(device);
            return inverse;
        }
    }
}
