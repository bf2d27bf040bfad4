/*
 * Sets up an editor view for a history document. The constructor subscribes to the document's
 * fill-view and property events. It then gathers the editable controls and the document's default
 * item into one list, which it hands to an undo/redo history. If the document has no default item,
 * one is created, and the document is saved when its file already exists. Keyboard, mouse and grid
 * edit events go to handlers, and the HistoryItem type is given this view's GetItemIndex.
 */
using Editors;
using HistoryEditor.Objects.Properties;
using Kernel.Messages;
using Memento;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Controls;
namespace HistoryEditor
{
    /// <summary>
    /// Interaction Logic For HistoryView.
    /// </summary>
    public partial class HistoryView : ScrollViewer
    {
        private UndoRedoHistory<ArrayList> undoHistory;

        public delegate void SelectDocPropertiesHandler();

        public event SelectDocPropertiesHandler SelectDocPropertiesEvent
        {
            add { this.selectDocProperties += value; }
            remove { this.selectDocProperties -= value; }
        }


        private ArrayList gridItemList;

        private SelectDocPropertiesHandler selectDocProperties;

        private bool ignoreFocusLoss;

        private HistoryDocument document;

        private ObservableCollection<HistoryItem> historyItems;

        /// <summary>
        /// Stays -1 unless the document's default item asks for a saved timestamp format, in which
        /// case it holds that item's TsFormatIndex.
        /// </summary>
        private int formatIndex = -1;

        private bool dirty;

        private bool isFilling;

        private EditorReference editorReference;

        private HistoryDocProperty docProperty;

        private bool isDisposed;

        public HistoryView(HistoryDocument doc)
        {
            document = doc;

            this.formatIndex = this.document == null || this.document.DefaultItem == null || !this.document.DefaultItem.SaveTsFormatted ? -1 : this.document.DefaultItem.TsFormatIndex;

            document.RegisterFillViewEvent(new HistoryDocument.FillView(OnDocumentChanged));

            InitializeComponent();

            gridItemList = new ArrayList();

            // The history gets the list before it is filled; the lines below add the controls and
            // then the default item.
            undoHistory = new UndoRedoHistory<ArrayList>(gridItemList);

            gridItemList.Add(EnableControl);
            gridItemList.Add(m_oTagPickerTrigger);
            gridItemList.Add(dgHistoryItems);
            gridItemList.Add(cbTableType);
            gridItemList.Add(ptbTableName);
            gridItemList.Add(ckbStoreQuality);

            document.RegisterOnPropertyChanging(this.OnPropertyChanging);

            document.RegisterOnPropertyChanged(this.HandlePropertyChanged);

            // A new document has no default item yet. The save runs only when the file is already
            // on disk.
            if (this.document.DefaultItem == null)
            {
                this.document.DefaultItem = new HistoryItem();

                if (File.Exists(this.document.Path))
                {
                    this.document.Save();
                }
            }
            // Flagging and subscribing to the default item happens whether it was loaded or just
            // created.
            this.document.DefaultItem.IsDefaultItem = true;

            this.document.DefaultItem.ChangeVState();

            this.document.DefaultItem.RegisterOnPropertyChanged(this.HandlePropertyChanged);

            this.document.DefaultItem.RegisterOnPropertyChanging(this.OnPropertyChanging);

            gridItemList.Add(this.document.DefaultItem);

            this.PreviewKeyDown += new KeyEventHandler(HandleGridKeyDown);

            this.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(OnHeaderMouseDown);

            // The view listens to its own event, so every raise also calls SelectOwningDock.
            this.SelectDocPropertiesEvent += SelectOwningDock;

            this.dgHistoryItems.BeginningEdit += HandleBeginningEdit;
            this.dgHistoryItems.CellEditEnding += HandleCellEditEnding;

            // Registered through the HistoryItem type, not through one item.
            HistoryItem.RegisterGetItemIndex(new HistoryItem.GetItemIndexHandler(GetItemIndex));
        }


        public void UpdateConnectionItems()
        {
            // Needs DefaultItem to be set, which the constructor ensures.
            this.cbConnItems.ItemsSource = this.document.DefaultItem.ConnectionItems;
            this.cbConnItems.SelectedItem = this.document.DefaultItem.DatabaseConnection;
        }
    }
}
