/*
 * Part of the alarm view that records edits and drives list selection. Each Notify method and
 * ReplaceItemInList turns a change on one alarm into a memento, passes it to ApplyMemento and then
 * marks the document dirty, so every edit goes through the same apply path. Highlight finds and
 * selects the list entry for an editor reference. Selection changes in the list are routed to
 * OnSelected. List entries are DataWrapper objects whose Data may not be loaded yet, and searches
 * skip those.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using AlarmsEditor.Controls;
using WPFHelpers.DataVirtualization;
using Editors;
using Kernel;
using Messages = Kernel.Messages;

namespace AlarmsEditor
{
    /// <summary>
    /// Interaction logic for AlarmView.xaml
    /// </summary>
    public partial class AlarmView: ScrollViewer, IView
    {
        #region IView membes

        internal void ReplaceItemInList(AlarmItemWrapper item)
        {
            // Unlike the Notify methods, the row index is found by searching Items by Id rather
            // than taken from item.Index.
            AlarmItemWrapper deleterItem=item;
            int _index=-1;
            // The loop has no break, so if several loaded entries share the Id the last one wins.
            // If none matches, -1 is what reaches the memento.
            foreach(DataWrapper<AlarmItemWrapper> _item in Items)
            {
                if(_item.Data!=null)
                {
                    if(_item.Data.Id==item.Id)
                    {
                        // IndexOf scans the list again to turn the matched wrapper into its
                        // position.
                        _index=Items.IndexOf(_item);
                    }
                }
            }
            // The memento carries every threshold and flag of the item at once, so one apply
            // replaces the whole row.
            var command=new AlarmMementos.AlarmMemento(_index,deleterItem.Tag, deleterItem.Hi, deleterItem.HiHi, deleterItem.Lo, deleterItem.LoLo, deleterItem.Deviation, deleterItem.Freeze, deleterItem.WatchDog, deleterItem.True, deleterItem.False);
            ApplyMemento(command);
            // Set after ApplyMemento so the document counts as changed only once the memento has
            // been applied.
            document.IsDirty=true;
        }
        
        /// <summary>
        /// Each Notify method below follows one pattern: a memento holding the row's own Index and
        /// the single changed value, applied and then marked dirty.
        /// </summary>
        internal void NotifyDaysChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new DaysMementos.DaysMemento(item.Index, newItem.Days);
            ApplyMemento(command);
            document.IsDirty=true;
        }

        internal void NotifyHiChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new HiMementos.HiMemento(item.Index,newItem.Hi);
            ApplyMemento(command);
            document.IsDirty=true;
        }

        internal void NotifyHiHiChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new HiHiMementos.HiHiMemento(item.Index,newItem.HiHi);
            ApplyMemento(command);
            document.IsDirty=true;
        }

        internal void NotifyLoChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new LoMementos.LoMemento(item.Index,newItem.Lo);
            ApplyMemento(command);
            document.IsDirty=true;
        }

        internal void NotifyLoLoChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new LoLoMementos.LoLoMemento(item.Index,newItem.LoLo);
            ApplyMemento(command);
            document.IsDirty=true;
        }


        internal void NotifyDeviationChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new DeviationMementos.DeviationMemento(item.Index, newItem.Deviation);
            ApplyMemento(command);
            document.IsDirty=true;
        }


        internal void NotifyFreezeChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new FreezeMementos.FreezeMemento(item.Index, newItem.Freeze);
            ApplyMemento(command);
            document.IsDirty=true;
        }

        internal void NotifyWatchDogChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new WatchDogMementos.WatchDogMemento(item.Index, newItem.WatchDog);
            ApplyMemento(command);
            document.IsDirty=true;
        }


        internal void NotifyTrueChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new TrueMementos.TrueMemento(item.Index, newItem.True);
            ApplyMemento(command);
            document.IsDirty=true;
        }

        internal void NotifyFalseChanged(AlarmItemWrapper item)
        {
            AlarmItemWrapper newItem=item;
            var command=new FalseMementos.FalseMemento(item.Index, newItem.False);
            ApplyMemento(command);
            document.IsDirty=true;
        }


        /// <summary>
        /// Only stores the reference in editorReference; nothing here calls Highlight with it.
        /// </summary>
        public Messages.EditorReference LateHighlight
        {
            get { return editorReference; }
            set { editorReference=value; }
        }

        public void Highlight(Messages.EditorReference reference)
        {
            // Cleared first, so if no entry matches, the list ends with nothing selected.
            AlarmsListBox.SelectedItem=null;

            foreach(DataWrapper<AlarmItemWrapper> item in Items)
            {
                Guid id;
                // As in ReplaceItemInList, an entry whose Data is not yet loaded is skipped.
                if(item.Data==null)
                {
                    continue;
                }
                id = item.Data.Id;

                // The cast throws InvalidCastException if the reference is of another type. For
                // example, a reference whose m_sAlarmId equals the Id of the third loaded entry
                // selects that entry and scrolls it into view.
                if(id.Equals(((Messages.AlarmEditorReference)reference).m_sAlarmId))
                {
                    AlarmsListBox.SelectedItem=item;
                    AlarmsListBox.ScrollIntoView(item);
                    // Stops at the first match, so later entries with the same Id are never
                    // selected.
                    return;
                }

            }

        }



        #endregion


        #region Event Handling

        private void OnAlarmSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if(!(sender is ListBox))
            {
                return;
            }

            AlarmItemWrapper behaviourItem;
            if(((ListBox)sender).SelectedItem!=null)
            {
                // The selected item may be a bare wrapper or a DataWrapper around one. Any other
                // type makes the cast in the else branch throw.
                if(((ListBox)sender).SelectedItem is AlarmItemWrapper)
                {
                    behaviourItem=((ListBox)sender).SelectedItem as AlarmItemWrapper;
                }
                else
                {
                    // Data can be null for an entry not yet loaded, which leaves behaviourItem
                    // null and skips OnSelected.
                    behaviourItem=((DataWrapper<AlarmItemWrapper>)((ListBox)sender).SelectedItem).Data;
                }

            }
            else
            {
                behaviourItem=null;
            }


            if(behaviourItem!=null)
            {
                OnSelected(behaviourItem.ItemObject);
                if(e!=null)
                {
                    // Marked handled only when an alarm was passed on, so empty selections still
                    // reach other handlers.
                    e.Handled=true;
                }
            }

        }

        public void OnSelected(BoolEventArgs e)
        {
          
            // When the view changed, the current alarm, if any, is pushed back through
            // SetSelectedProperty and the list selection is kept.
            if(e.ViewChanged)
            {
                #region Refresh Code

                if(!(SelectedAlarm()==null))
                {
                    SetSelectedProperty(SelectedAlarm());
                }

                return;
                #endregion
            }

            // Otherwise the list selection is cleared.
            AlarmsListBox.SelectedIndex=-1;
           
        }


        




        #endregion



    }
}
