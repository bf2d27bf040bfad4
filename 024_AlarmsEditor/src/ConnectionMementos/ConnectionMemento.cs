using System.Collections;
using System.Windows.Controls;
using AlarmsEditor.Mementos;

namespace ConnectionMementos
{
    /// <summary>
    /// Snapshot of the document's database connection; index is the connection box's place in the
    /// view's record list. Selecting the connection in the box sets it on the document.
    /// </summary>
    class ConnectionMemento : AlarmsMemento
    {
        public ConnectionMemento(int i, string connection)
        {
            index = i;
            this.connection = connection;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList pstrings)
        {
            var box = (ComboBox)pstrings[index];
            var memento = new ConnectionMemento(index, box.SelectedItem as string);
            box.SelectedItem = connection;

            return memento;
        }

        private int index;
        private string connection;
    }
}
