/*
 * DBView is a scrollable editor view for a database document. It exposes the document as Settings
 * together with its Enable flag, records undo mementos for each field of a DBQuery, and tracks one
 * selected query at a time. Selecting a query registers it in UndoableControls and subscribes to
 * its change notifications, so any edit marks the document dirty. PropertyChanged subscriptions
 * use a lock-free compare-and-swap loop, and the advanced query dialog is opened through
 * MockHelper's notification object.
 */
namespace DatabaseEditor {
    using Editors;
    using Kernel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using WPFHelpers;


    /// <summary>Interaction logic for DBView.xaml</summary>
    public partial class DBView : ScrollViewer, ICommunicationView, INotifyPropertyChanged {

        public void PushDatabaseTableMemento( DBQuery oDBQuery ) {
            // The index comes from UndoableControls, so the query must already be in that list;
            // SelectedQuery adds it there. Unlike the single-field mementos below, this one stores
            // the table together with all four config column values.
            var oMemento = new TableMemento(UndoableControls.IndexOf(oDBQuery), oDBQuery.Table, oDBQuery.ConfigColumn1, oDBQuery.ConfigColumn2, oDBQuery.ConfigColumn3, oDBQuery.ConfigColumn4);
            PushMemento(oMemento);
        }
        public void PushConfigColumn1Memento( DBQuery oDBQuery ) {
            var oMemento = new Column1Memento(UndoableControls.IndexOf(oDBQuery), oDBQuery.ConfigColumn1);
            PushMemento(oMemento);
        }
        public void PushConfigColumn2Memento( DBQuery oDBQuery ) {
            var oMemento = new Column2Memento(UndoableControls.IndexOf(oDBQuery), oDBQuery.ConfigColumn2);
            PushMemento(oMemento);
        }
        public void PushConfigColumn3Memento( DBQuery oDBQuery ) {
            var oMemento = new Column3Memento(UndoableControls.IndexOf(oDBQuery), oDBQuery.ConfigColumn3);
            PushMemento(oMemento);
        }
        public void PushConfigColumn4Memento( DBQuery oDBQuery ) {
            var oMemento = new Column4Memento(UndoableControls.IndexOf(oDBQuery), oDBQuery.ConfigColumn4);
            PushMemento(oMemento);
        }
        /// <summary>
        /// Each Push*Memento records the query's position in UndoableControls and the current value of
        /// one field; it should be called before that field is changed.
        /// </summary>
        public void PushSQLQueryMemento( DBQuery oDBQuery ) {
            var oMemento = new SqlQueryMemento(UndoableControls.IndexOf(oDBQuery), oDBQuery.SQLQuery);
            PushMemento(oMemento);
        }
        public void PushSQLUpdateMemento( DBQuery oDBQuery ) {
            var oMemento = new SqlUpdateMemento(UndoableControls.IndexOf(oDBQuery), oDBQuery.SQLUpdate);
            PushMemento(oMemento);
        }
        public void PushSimultaneousUpdatesMemento( DBQuery oDBQuery ) {
            var oMemento = new SimultaneousUpdatesMemento(UndoableControls.IndexOf(oDBQuery), oDBQuery.SimultaneousUpdates);
            PushMemento(oMemento);
        }
        public void PushPoolingRateMemento( DBQuery oDBQuery ) {
            var oMemento = new PoolingRateMemento(UndoableControls.IndexOf(oDBQuery), oDBQuery.PoolingRate);
            PushMemento(oMemento);
        }
        public string EnableControlName {
            get {
                // A name starting with a digit gets an underscore prefix, so "3Pumps" becomes
                // "_3Pumps_Enable". A null or empty name yields just "_Enable".
                string sValue = Kernel.Helpers.Paths.ReturnCompiledGroupName(dbDocument.FullName, dbDocument.Editor.DocDirectory);
                if(!string.IsNullOrEmpty(sValue))
                    if(Char.IsDigit(sValue[0])) sValue = "_" + sValue;
                return sValue + "_Enable";
            }
        }

        public DBDocument Settings {
            get {
                return dbDocument;
            }
        }
        /// <summary>
        /// Returns the same document instance as Settings.
        /// </summary>
        public DBDocument SettingsForCombo {
            get {
                return dbDocument;
            }
        }
        public string Enable {
            get {
                return dbDocument.Enable;
            }
            set {
                // The undo step is recorded only when the value differs and before it is assigned,
                // so assigning the current value adds no undo entry.
                if(dbDocument.Enable != value) EnableMemento();
                dbDocument.Enable = value;
            }
        }
        public FrameworkElement Container {
            get {
                return this;
            }
        }
        public IDocument Document {
            get {
                return dbDocument;
            }
            set {
                // The "as" cast leaves dbDocument null when the document is not a DBDocument.
                dbDocument = value as DBDocument;
            }
        }

        public void UpdateData() {
            // This only moves keyboard focus to the view; no document data is written here.
            Keyboard.Focus( this );
        }
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                // Read the current handler and build the combined delegate. Then swap it in only
                // if the field still holds what was read; if another thread changed it meanwhile,
                // retry with the newer value.
                PropertyChangedEventHandler current = propertyChangedHandler, previous;
                do {
                    previous = current;
                    var combined = (PropertyChangedEventHandler)Delegate.Combine( previous, value );
                    current = Interlocked.CompareExchange( ref propertyChangedHandler, combined, previous );
                } while(current != previous);
            }
            remove {
                PropertyChangedEventHandler current = propertyChangedHandler, previous;
                do {
                    previous = current;
                    // Same retry loop as add, using Delegate.Remove on the latest handler.
                    var reduced = (PropertyChangedEventHandler)Delegate.Remove( previous, value );
                    current = Interlocked.CompareExchange( ref propertyChangedHandler, reduced, previous );
                } while(current != previous);
            }
        }

        private void RaisePropertyChanged( string pMember ) {
            if(propertyChangedHandler != null) propertyChangedHandler( this, new PropertyChangedEventArgs( pMember ) );
        }

        public DBQuery SelectedQuery {
            get {
                return currentQuery;
            }
            set {
                // Unsubscribe from the outgoing query so that its later edits no longer mark this
                // document dirty.
                if(currentQuery != null) {
                    currentQuery.PropertyChanged -= OnQueryPropertyChanged;
                }

                currentQuery = value;

                if(currentQuery != null) {
                    // Each selection adds the query to UndoableControls, whose position the
                    // Push*Memento methods use to identify the query.
                    UndoableControls.Add( currentQuery );
                    currentQuery.SetView( dbDocument, this );
                }

                // Settings and Tables are raised although their getters did not change, so
                // bindings that depend on the selected query are refreshed.
                RaisePropertyChanged( "SelectedQuery" );
                RaisePropertyChanged( "TableQueryVisibility" );
                RaisePropertyChanged( "FreeQueryVisibility" );
                RaisePropertyChanged( "QueryPropertiesVisibility" );
                RaisePropertyChanged( "Settings" );
                RaisePropertyChanged( "QueryType" );
                RaisePropertyChanged( "Tables" );

                // The list is cleared first, so it shows only the current selection.
                lstQueries.Items.Clear();
                lstQueries.Items.Add( currentQuery );

                if(currentQuery != null) {
                    currentQuery.PropertyChanged += OnQueryPropertyChanged;
                }
            }
        }

        private void OnQueryPropertyChanged( object sender, PropertyChangedEventArgs e ) {
            // Any property change on the selected query, whichever property it is, marks the
            // document dirty.
            dbDocument.IsDirty = true;
        }

        private void ShowAdvancedQueryDialog( object sender, RoutedEventArgs e ) {
            // The using declaration disposes the window once the modal dialog returns.
            using var win = new DBQueryAdvanced( SelectedQuery ) {
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The window and its owner must be set on the notification object before
            // GenericShowDialog is called, which shows the window with MainWindow as owner.
            MockHelper.Mock.notification.genericWindow = win;
            MockHelper.Mock.notification.genericWOwner = MockHelper.Mock.MainWindow;
            MockHelper.Mock.notification.GenericShowDialog();
        }
    }
}
