/*
 * Records undo snapshots for the database editor view. DocPropertyChanging receives a
 * property-changing notification, matches the property name against a fixed set, and calls the
 * matching memento builder. Each builder pairs the index of the affected control in
 * UndoableControls with the values it reads from dbDocument, Settings or a query, and hands the
 * pair to PushMemento. PushMemento adds it to undoHistory unless an undo or redo is in progress.
 * Query-level snapshots enter through the two public Push methods, which take the query object as
 * a parameter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Editors.Controls;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using WPFHelpers;

using Object = System.Object;

namespace DatabaseEditor
{
    public partial class DBView : System.Windows.Controls.ScrollViewer, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// Names are matched with String.Compare, which is case-sensitive here, and the first match
        /// returns at once. A name outside this set records nothing. A null name also records
        /// nothing, since comparing null with a string never yields 0.
        /// </summary>
        public void DocPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (String.Compare(e.PropertyName, "ConnectionItem") == 0)
            {
                ConnectionItemMemento();

                return;
            }

            if (String.Compare(e.PropertyName, "ConnectionString") == 0)
            {
                ConnectionStringMemento();

                return;
            }

            if (String.Compare(e.PropertyName, "TimeOut") == 0)
            {
                TimeOutMemento();

                return;
            }

            if (String.Compare(e.PropertyName, "RetryInterval") == 0)
            {
                RetryIntervalMemento();

                return;
            }

            if (String.Compare(e.PropertyName, "Action") == 0)
            {
                ActionMemento();

                return;
            }
            
            if (String.Compare(e.PropertyName, "ColumnPrefix") == 0)
            {
                ColumnPrefixMemento();

                return;
            }

            if (String.Compare(e.PropertyName, "ColumnSuffix") == 0)
            {
                ColumnSuffixMemento();

                return;
            }

            if (String.Compare(e.PropertyName, "VarName") == 0)
            {
                VarNameMemento();
                
                return;
            }

            if (String.Compare(e.PropertyName, "SupportMS") == 0)
            {
                SupportMSMemento();
                
                return;
            }

            if (String.Compare(e.PropertyName, "VarIncrement") == 0)
            {
                VarIncrementMemento();
                
                return;
            }

            if (String.Compare(e.PropertyName, "Enable") == 0)
            {
                EnableMemento();

                return;
            }
            
            // The notified name is RelativePath, but the memento stores both
            // Settings.IsRelativePath and Settings.DBFilePath in one snapshot.
            if (String.Compare(e.PropertyName, "RelativePath") == 0)
            {
                IsRelativePathMemento();

                return;
            }

            if (String.Compare(e.PropertyName, "DBFilePath") == 0)
            {
                DBFilePathMemento();
                
                return;
            }

            // Any one of the three status names records the same memento. That memento holds all
            // three status values, so a change to any one of them captures the whole trio.
            if (String.Compare(e.PropertyName, "Status") == 0 ||
                String.Compare(e.PropertyName, "StatusRead") == 0 ||
                String.Compare(e.PropertyName, "StatusWrite") == 0)
            {
                StatusMemento();
            }
            
        }

        private void ConnectionItemMemento()
        {
            // Each memento keeps the index of its target in UndoableControls rather than the object
            // itself; if the target is absent, IndexOf gives -1, and the list order must not
            // change between recording and undo.
            ConnectionItemState.ConnectionItemMementoData oMemento = (new ConnectionItemState.ConnectionItemMementoData(
                UndoableControls.IndexOf(cbConnectionItem),
                dbDocument.ConnectionItem));
                
            PushMemento(oMemento);
        } 
        
        private void ConnectionStringMemento()
        {
            ConnectionStringMementoData oMemento = (new ConnectionStringMementoData(
                UndoableControls.IndexOf(m_oTextBoxConnString),
                dbDocument.ConnectionString));
                                        
            PushMemento(oMemento);
        }
        
        /// <summary>
        /// TimeOut is kept in its string form, so a value of 30 is stored as "30". The index is
        /// that of the timeout text box, not of the document.
        /// </summary>
        private void TimeOutMemento()
        {
            TimeOutMementoData oMemento = (new TimeOutMementoData(
                UndoableControls.IndexOf(m_oTextBoxTimeout),
                dbDocument.TimeOut.ToString()));
                                        
            PushMemento(oMemento);
        }

        /// <summary>
        /// All the Settings-based mementos share the index IndexOf(Settings). Only the memento type
        /// tells which setting a snapshot belongs to.
        /// </summary>
        private void ColumnPrefixMemento()
        {
            ColumnPrefixMementoData oMemento = (new ColumnPrefixMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.ColumnPrefix));
                
            PushMemento(oMemento);
        } 
         
        private void ColumnSuffixMemento()
        {
            ColumnSuffixMementoData oMemento = (new ColumnSuffixMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.ColumnSuffix));
                
            PushMemento(oMemento);
        } 
        
        private void VarNameMemento()
        {
            VarNameMementoData oMemento = (new VarNameMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.VarName));
                
            PushMemento(oMemento);
        } 
        
        private void VarIncrementMemento()
        {
            VarIncrementMementoData oMemento = (new VarIncrementMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.VarIncrement));
                
            PushMemento(oMemento);
        } 

        private void SupportMSMemento()
        {
            SupportMSMementoData oMemento = (new SupportMSMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.SupportMS));
                
            PushMemento(oMemento);
        }
        
        /// <summary>
        /// This builder is public, like DBFilePathMemento and StatusMemento, so it can also be
        /// called directly rather than only through DocPropertyChanging.
        /// </summary>
        public void IsRelativePathMemento()
        {
            RelativePathMementoData oMemento = (new RelativePathMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.IsRelativePath,
                Settings.DBFilePath));
                
            PushMemento(oMemento);
        } 

        public void DBFilePathMemento()
        {
            DBFilePathMementoData oMemento = (new DBFilePathMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.DBFilePath));
                
            PushMemento(oMemento);
        } 
      
        public void StatusMemento()
        {
            StatusMementoData oMemento = (new StatusMementoData(
                UndoableControls.IndexOf(Settings),
                Settings.Status,
                Settings.StatusRead,
                Settings.StatusWrite));
                
            PushMemento(oMemento);
        } 
        
        /// <summary>
        /// This builder reads the currentQuery field rather than a document property. It is keyed
        /// to the name-query combo box.
        /// </summary>
        private void NameQueryMemento()
        {
            NameQueryMementoData oMemento = (new NameQueryMementoData(
                UndoableControls.IndexOf(cbNameQuery),
                currentQuery));
                
            PushMemento(oMemento);
        } 
        
        /// <summary>
        /// The index is that of BControl, while the recorded value comes from dbDocument.Enable.
        /// </summary>
        private void EnableMemento()
        {
            EnableMementoData oMemento = (new EnableMementoData(
                UndoableControls.IndexOf(BControl),
                dbDocument.Enable));
                
            PushMemento(oMemento);
        }
        
        private void ActionMemento()
        {
            // The Action value is stored as its int value, not as the enum itself.
            ActionMementoData oMemento = (new ActionMementoData(
                UndoableControls.IndexOf(m_oComboboxActions),
                (int) (dbDocument.Action)));
                
            PushMemento(oMemento);
        } 
        
        private void RetryIntervalMemento()
        {
            // RetryInterval is stored as a string, just as TimeOut is.
            RetryIntervalMementoData oMemento = (new RetryIntervalMementoData(
                UndoableControls.IndexOf(m_oTextBoxRetryInterval),
                dbDocument.RetryInterval.ToString()));
                                        
            PushMemento(oMemento);
        }
        
        /// <summary>
        /// Every builder funnels through here, so the undo/redo guard and the ClearIsDirty call
        /// apply to every snapshot.
        /// </summary>
        private void PushMemento(Memento.IMemento<System.Collections.ArrayList> oMemento)
        {
            // While undoHistory is applying an undo or redo, property changes raised by restoring
            // values reach this point too. Skipping them keeps those restorations from being
            // pushed as new history entries.
            if (!this.undoHistory.InUndoRedo)
            {
                this.undoHistory.Do(oMemento);
                // This is reached only on the recording path, right after Do. It receives the same
                // document whose values were just snapshotted.
                this.undoHistory.ClearIsDirty(dbDocument);
            }
        }                    
        
        /// <summary>
        /// The query type and all four config columns are captured together in one memento. The
        /// index is the position of the query object itself in UndoableControls, so the query must
        /// be in that list for the snapshot to point at it.
        /// </summary>
        public void PushQueryTypeMemento(DBQuery oDBQuery)
        {
            QueryTypeMementoData oMemento = (new QueryTypeMementoData(
                UndoableControls.IndexOf(oDBQuery),
                oDBQuery.QueryType,
                oDBQuery.ConfigColumn1,
                oDBQuery.ConfigColumn2,
                oDBQuery.ConfigColumn3,
                oDBQuery.ConfigColumn4));

            PushMemento(oMemento);
        }
        
        /// <summary>
        /// Only the EnableQuery flag is captured here. It is keyed by the query object's index,
        /// just as in PushQueryTypeMemento.
        /// </summary>
        public void PushEnableQueryMemento(DBQuery oDBQuery)
        {
            EnableQueryMementoData oMemento = (new EnableQueryMementoData(
                UndoableControls.IndexOf(oDBQuery),
                oDBQuery.EnableQuery));

            PushMemento(oMemento);
        }
    }
}
