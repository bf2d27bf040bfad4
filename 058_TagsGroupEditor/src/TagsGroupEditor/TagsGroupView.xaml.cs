/*
 * A WPF content control that shows a tags group document's tags in the dgTags grid and handles
 * editor menu commands for it. The constructor keeps the document and builds a list holding the
 * document's ViewTags collection and its AlarmNotification, which seeds the undo/redo history. It
 * then binds the tags, wires the grid's edit, selection and key handlers, selects the first row
 * and takes focus once when the grid loads. MenuCommand dispatches Save, SaveAll, SaveAs, Undo,
 * Redo, Export, DeleteGroups and Import, and both save paths clear the undo history afterwards.
 */
using Editors;
using Kernel.Messages;
using Memento;
using PropertyContainers;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TagsGroupEditor
{
    /// <summary>
    /// Interaction logic for TagsGroupView.xaml
    /// </summary>
    public partial class TagsGroupView : ContentControl, INotifyPropertyChanged
    {
        static TagsGroupView currentView;
        readonly String TagsGridHeaderValue = "Tag Name";
        readonly String columnNames = "Alias;IsEnabled;LoLo;Lo;Hi;HiHi;Deviation;Freeze;WatchDog;True;False;Email/WhatsApp";

        TagsGroupDocument document;

        UndoRedoHistory<ArrayList> undoHistory;
        ArrayList editableItems;
        DataGridCell editingCell;
        EditorReference lateHighlight;
        TagsGroupDocumentProperty propertyContainer;
        int columnCount = 2;
        bool isDisposed;

        public ObservableCollection<TagsGroupItem> GroupTags
        {
            get
            {
                // Yields null when no document is set, so bindings to GroupTags see null rather
                // than an exception.
                return document?.ViewTags;
            }
        }

        public TagsGroupView(TagsGroupDocument document)
        {
            this.document = document;

            InitializeComponent();

            editableItems = new ArrayList();
            editableItems.Add(GroupTags);
            editableItems.Add(document.AlarmNotification);

            undoHistory = new UndoRedoHistory<ArrayList>(editableItems);

            BindGroupTags();

            this.dgTags.BeginningEdit += HandleBeginningEdit;
            this.dgTags.CellEditEnding += OnCellEditEnding;
            this.dgTags.SelectedCellsChanged += GridView_SelectedCellsChanged;
            this.dgTags.PreviewKeyDown += HandleGridKeyDown;

            // Guards the Items[0] access, which would throw on an empty grid.
            if (this.dgTags.Items.Count > 0)
                this.dgTags.SelectedItem = this.dgTags.Items[0];

            this.dgTags.Loaded += OnGridLoaded;
        }

        void OnGridLoaded(Object sender, RoutedEventArgs e)
        {
            this.dgTags.Focus();

            // Unsubscribing limits the grab of focus to the first Loaded event, since Loaded can
            // fire again if the grid is re-added to the visual tree.
            this.dgTags.Loaded -= OnGridLoaded;
        }

        TagsGroupItem selectedTag;
        public TagsGroupItem SelectedTag
        {
            get { return this.selectedTag; }
            set
            {
                this.selectedTag = value;
                RaisePropertyChanged("SelectedTag");
            }
        }

        TagsGroupItem selectedTagCopy;
        public TagsGroupItem SelectedTagCopy
        {
            get { return this.selectedTagCopy; }
            set
            {
                this.selectedTagCopy = value;
                RaisePropertyChanged("SelectedTagCopy");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void RaisePropertyChanged(string info)
        {
            // With no subscribers the event delegate is null, so invoking it unchecked would
            // throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public FrameworkElement Container
        {
            get { return this; }
        }

        public IDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                // A document that is not a TagsGroupDocument becomes null here, after which
                // GroupTags also returns null.
                document = value as TagsGroupDocument;
            }
        }
        public void MenuCommand(string cmd)
        {
            if (String.IsNullOrEmpty(cmd))
                return;

            // Null or empty commands already returned above, so cmd[0] is safe; the first
            // character only narrows the case and the full string must still match, e.g. "Sort"
            // enters case 'S' but does nothing.
            switch (cmd[0])
            {
                case 'S':
                    if (cmd == "Save" || cmd == "SaveAll")
                    {
                        // Focus moves to the view before saving, as described in UpdateData.
                        this.UpdateData();
                        this.Document.Save();

                        // After a save the history is emptied, so UndoCount and RedoCount both
                        // read zero and no undo reaches past the saved state.
                        undoHistory.Clear();
                    }
                    else if (cmd == "SaveAs")
                    {
                        this.UpdateData();

                        // Save as a new document.
                        this.Document.SaveAs();

                        undoHistory.Clear();
                    }
                    break;
                case 'U':
                    if (cmd == "Undo")
                        Undo();
                    break;
                case 'R':
                    if (cmd == "Redo")
                        Redo();
                    break;
                case 'E':
                    if (cmd == "Export")
                        Export();
                    break;
                case 'D':
                    if (cmd == "DeleteGroups")
                        this.DeleteGroups();
                    break;
                case 'I':
                    if (cmd == "Import")
                        Import();
                    break;
                default: break;
            }
        }

        public void UpdateData()
        {
            // Make the content stationary by setting focus to the Content, which 
            // has the side effect that a possible binding of an IsFocused property to the 
            // content gets updated.
            Keyboard.Focus(this);
        }

        public Int32 UndoCount { get { return undoHistory.UndoCount; } }
        public Int32 RedoCount { get { return undoHistory.RedoCount; } }

        /// <summary>
        /// Method to undo an action
        /// </summary>
        public void Undo()
        {
            if (undoHistory.CanUndo)
                undoHistory.Undo();
            else
                return;

            // Runs only after a real undo; the history decides whether the document is still
            // dirty, unlike Redo, which always marks it dirty.
            undoHistory.ClearIsDirty(document);
        }

        public void Redo()
        {
            if (undoHistory.CanRedo)
            {
                undoHistory.Redo();
                // Any redone change differs from the saved state here, so the document is flagged
                // dirty without asking the history.
                document.IsDirty = true;
            }
            else
                return;
        }

        public EditorReference LateHighlight
        {
            get { return lateHighlight; }
            set { lateHighlight = value; }
        }
    }
}
