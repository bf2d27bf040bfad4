/*
 * Implements saving, undo/redo, group filtering and selection for a WPF ScrollViewer that edits a
 * list of TunItem rows, each linking a tag of a source editor to a tag of a destination editor.
 * Save checks every row and logs problems through Logger without stopping, then clears the undo
 * history unless the document marked the save as cancelled. Undo and Redo wrap the history call in
 * the document's InUndoRedo flag, update the dirty state, reapply the group filter and rebuild the
 * view. GroupFrom and GroupTo hold the filter strings; a change re-filters Settings and raises
 * PropertyChanged through the private delegate behind the explicit event.
 */
using Editors;
using Kernel;
using System;
using System.Collections.Generic;
using System.Windows;
using WPFHelpers;

using Kernel.Messages;
using Kernel.Helpers;
using WPFHelpers.Controls;
using Memento;
using System.ComponentModel;
using ConfigSuite;
using ConfigSuite.ProjectSettings.LogLevel;
using System.Windows.Input;
using System.Collections;
using ConfigSuite.Internationalization;
using System.Windows.Controls;

using System.Windows.Documents;

namespace TunnelingEditor
{
    /// <summary>
    /// Logica di interazione per TunView.xaml
    /// </summary>
    public partial class TunView : ScrollViewer, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Intercetta l'evento di modifica di una proprieta'
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are stored in the private propertyChanged delegate, which OnPropertyChanged
            // invokes.
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        #endregion

        #region ModificaMaterialiView: Save, Undo, Redo, CanModifyGroups, FromGroups, ToGroups, GroupFrom, GroupTo

        /// <summary>
        /// Metodo di salvataggio documento
        /// </summary>
        public void Save()
        {
            #region Controllo integrità dati

            // Every row is checked, but a failed check only logs an error with a reference back to
            // this editor; the save itself is never aborted here.
            foreach (TunItem x in Settings.Items)
                if (Settings.Items.IndexOf(x) == Settings.Items.Count - 1)
                {
                    // The last row is accepted only when both tags are empty; any tag on it logs
                    // an error.
                    if (String.IsNullOrEmpty(x.TagLeft) && String.IsNullOrEmpty(x.TagRight))
                        continue;

                    Logger.Log(MessageSeverity.Error, new MessageData(StringTable.InvalidItem, Document.FullNameDocument, (Document as TunDocument).GetEditorReference()));
                }
                else
                    if (x.Direction != TunDirection.None && (String.IsNullOrEmpty(x.TagLeft) || String.IsNullOrEmpty(x.TagRight)))
                {
                    // Any row other than the last is invalid when it has a direction but is
                    // missing either tag. With Direction None, missing tags are accepted.
                    Logger.Log(MessageSeverity.Error, new MessageData(StringTable.InvalidItem, Document.FullNameDocument, (Document as TunDocument).GetEditorReference()));
                }

            #endregion

            // History survives a cancelled save, so the user can still undo edits that were not
            // written.
            if ((Document as TunDocument).SaveCancel == false)
                this.undoHistory.Clear();
        }
        /// <summary>
        /// Metodo per l'operazione di undo
        /// </summary>
        public void Undo()
        {
            if (this.undoHistory.CanUndo == false)
                return;

            // The flag is true only during the history call, so the document can tell replayed
            // changes from user edits.
            tunDocument.InUndoRedo = true;

            this.undoHistory.Undo();

            tunDocument.InUndoRedo = false;
            // After an undo the dirty state is recomputed from the history against Settings, while
            // Redo below always marks the document dirty.
            this.undoHistory.ClearIsDirty(Settings);

            // The filter is reapplied before Rebuild(false) so the rebuilt grid shows restored
            // rows that match the current group selection.
            tunDocument.Filter(From, this.GroupFrom, To, this.GroupTo);
            this.Rebuild(false);
        }
        /// <summary>
        /// Metodo per l'operazione di redo
        /// </summary>
        public void Redo()
        {
            if (this.undoHistory.CanRedo == false)
                return;

            this.tunDocument.InUndoRedo = true;

            this.undoHistory.Redo();

            this.tunDocument.InUndoRedo = false;
            // A redo always reapplies a change, so the document is marked dirty unconditionally.
            this.tunDocument.IsDirty = true;

            this.tunDocument.Filter(this.From, this.GroupFrom, this.To, this.GroupTo);
            this.Rebuild(false);
        }

        /// <summary>
        /// Proprieta di accesso per modificare se il lista di discendenza ha gruppi
        /// </summary>
        public bool CanModifyGroups
        {
            get
            {
                return this.canModifyGroups;
            }
            set
            {
                this.canModifyGroups = value;
            }
        }

        /// <summary>
        /// Proprieta' per ottenere la lista dei gruppi dell'editor origine
        /// </summary>
        public IList<string> FromGroups
        {
            get
            {
                if (From == null)
                    return new List<string>();

                // A new list is built on each read: the all-editors name first, then the source
                // editor's groups. For groups A and B it returns three entries.
                List<String> Answer = new List<string>() { StringTable.AllEditor_Name };
                Answer.AddRange(From.Groups);

                return Answer;
            }
        }
        /// <summary>
        /// Proprieta' per ottenere la lista dei gruppi dell'editor destinatario
        /// </summary>
        public IList<string> ToGroups
        {
            get
            {
                // With no destination editor the list is empty, not just the all-editors entry.
                if (To == null)
                    return new List<string>();

                List<String> Answer = new List<string>() { StringTable.AllEditor_Name };
                Answer.AddRange(To.Groups);

                return Answer;
            }
        }

        /// <summary>
        /// Proprieta' del gruppo filtro dell'editor d' origine
        /// </summary>
        public string GroupFrom
        {
            get
            {
                return this.groupFromValue;
            }
            set
            {
                Boolean RefreshTag;

                // A null value, or a source editor equal to the all-editors entry, resets the
                // group to the empty string, meaning no group filter.
                if (value != null && this.fromEditor != FindEditorByName(StringTable.AllEditor_Name))
                {
                    // Refresh only on a real change, so setting the same group twice filters once.
                    RefreshTag = !this.groupFromValue.Equals(value);
                    this.groupFromValue = value;
                }
                else
                {
                    RefreshTag = !this.groupFromValue.Equals("");
                    this.groupFromValue = "";
                }

                if (RefreshTag == true)
                {
                    // Settings is filtered before listeners are notified.
                    this.Settings.Filter(this.From, this.GroupFrom, this.To, this.GroupTo);
                    this.OnPropertyChanged("GroupFrom");
                }
            }
        }

        /// <summary>
        /// Proprieta' del gruppo filtro dell'editor di finale
        /// </summary>
        public string GroupTo
        {
            get
            {
                return this.groupToValue;
            }
            set
            {
                Boolean RefreshTag;

                // Same rule as GroupFrom, checked against the destination editor.
                if (value != null && this.toEditor != FindEditorByName(StringTable.AllEditor_Name))
                {
                    RefreshTag = !this.groupToValue.Equals(value);
                    this.groupToValue = value;
                }
                else
                {
                    RefreshTag = !this.groupToValue.Equals("");
                    this.groupToValue = "";
                }

                if (RefreshTag == true)
                {
                    // Here listeners are notified before Settings is filtered, the reverse of
                    // GroupFrom.
                    this.OnPropertyChanged("GroupTo");
                    this.Settings.Filter(this.From, this.GroupFrom, this.To, this.GroupTo);
                }
            }
        }

        #endregion

        #region ModificaMaterialiView: SelectedTunItem, SelectedItem, EditingItem, OldEditingItem

        public TunItem SelectedTunItem
        {
            get
            {
                return this.SelectedItem as TunItem;
            }
            set
            {
                // This setter writes currentItem directly, so it overrides the grid's current row
                // just as SelectedItem does.
                this.currentItem = value;
            }
        }
        /// <summary>
        /// Proprieta' che restituisce l'oggetto selezionato
        /// </summary>
        public object SelectedItem
        {
            get
            {
                // An explicitly set item takes precedence over the grid's current row. Clearing
                // currentItem makes the getter fall back to the grid again.
                if (this.currentItem != null)
                    return this.currentItem;

                return this.dgTunItem.CurrentItem;
            }
            set
            {
                // A value that is not a TunItem stores null, so the getter returns the grid's
                // current row instead.
                this.currentItem = value as TunItem;
            }
        }
        /// <summary>
        /// Proprieta' dell'oggetto in modifica
        /// </summary>
        public TunItem EditingItem
        {
            get
            {
                return this.editingTunItem;
            }
            set
            {
                this.editingTunItem = value;
            }
        }

        /// <summary>
        /// Proprieta' che restituisce la vecchia oggetto in modifica
        /// </summary>
        public TunItem OldEditingItem
        {
            get
            {
                // Backed by the same field used for the dragged row.
                return this.draggedItem;
            }
            set
            {
                this.draggedItem = value;
            }
        }

        #endregion

        #region Inizializzazioni: Container, Document
        public FrameworkElement Container
        {
            get
            {
                // The view itself is the element hosted by the caller.
                return this;
            }
        }

        public IDocument Document
        {
            get
            {
                return this.tunDocument;
            }

            set
            {
                // Any document that is not a TunDocument leaves tunDocument null, which later
                // Undo, Redo and Save calls dereference.
                this.tunDocument = value as TunDocument;
            }
        }
        #endregion

        #region ModificaMaterialiView: UpdateData

        /// <summary>
        /// Metodo per riaggiornare la schermata
        /// </summary>
        public void UpdateData()
        {
            // Refreshing only moves keyboard focus to the view; no data is reloaded here.
            Keyboard.Focus(this);
        }

        #endregion

        #region Richiesta evidenziazione mezzo da Messaggio

        /// <summary>
        /// Setta il chiamante
        /// </summary>
        public EditorReference LateHighlight
        {
            get
            { return editorReference; }
            set
            {
                // The reference is only stored here; the getter returns it unchanged.
                editorReference = value;
            }
        }

        #endregion

        #region Notifiche

        void OnPropertyChanged(String propertyName)
        {
            // Without subscribers no event args are created.
            if (this.propertyChanged == null)
                return;

            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            this.propertyChanged.Invoke(this, args);
        }

        #endregion
    }
}
