/*
 * Shows a tunneling document's items in a WPF data grid and guards against duplicate items. The
 * constructor binds the document, rebuilds the item list and builds an undo history over three
 * sources: the bool control, the document's internal items and its items. A mouse press anywhere
 * in the view activates the enclosing dock and raises the document-properties event. Each item
 * gets two hooks through HookExpressionBoxes: a direction check, and extra validation on the
 * expression boxes in grid columns 1 and 3. Both hooks test the item against the other entries in
 * Settings.Items with TunItem.Compare.
 */
using ConfigSuite.Internationalization;
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Messages;
using Memento;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TunnelingEditor.DockableWindows;
using TunnelingEditor.Objects.Properties;
using WPFHelpers.Controls;
using WPFHelpers.MockHelper;

namespace TunnelingEditor
{
    public partial class TunView : ScrollViewer, INotifyPropertyChanged
    {
        private TunDocument tunDocument;

        private IEditor fromEditor;

        private IEditor toEditor;

        private TunItem currentItem;

        private TunItem activeItem;

        private bool canModifyGroups;

        private string groupFromValue;

        private string groupToValue;

        private TunItem editingTunItem;

        private TunItem draggedItem;

        private SelectDocPropertiesHandler selectDocPropertiesDelegate;

        /// <summary>
        /// The add and remove accessors keep handlers in the private delegate, which
        /// OnPreviewMouseDown calls with no arguments.
        /// </summary>
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent
        {
            add { selectDocPropertiesDelegate += value; }
            remove { selectDocPropertiesDelegate -= value; }
        }
   
        private UndoRedoHistory<ArrayList> undoHistory;

        private ArrayList itemSources;

        private PropertyChangedEventHandler propertyChanged;

        protected EditorReference editorReference;

        private TunDocProperty docProperty;

        private bool suppressNotifications;

        internal BoolControl BControl;

        internal ComboBox m_oComboBoxFrom;

        internal ComboBox m_oComboBoxTo;

        internal ComboBox m_oComboBoxGroupFrom;

        internal ComboBox m_oComboBoxGroupTo;

        internal DataGridFix dgTunItem;

        private bool isInitialized;

        public TunView(TunDocument document)
        {
            activeItem = new TunItem();

            // Group values start as empty strings, not null.
            groupFromValue = "";
            groupToValue = "";

            tunDocument = document;

            InitializeComponent();

            CanModifyGroups = true;

            RebuildItemList();

            // When the document reports that it inserted items that were not yet added, the view
            // refreshes through HandleUpdate(true).
            if (tunDocument.InsertNonAddedItems())
            {
                HandleUpdate(true);
            }

            itemSources = new ArrayList();

            // The history is given the list before it is filled, so it sees the three sources
            // added below, in this order.
            undoHistory = new UndoRedoHistory<ArrayList>(itemSources);

            itemSources.Add(BControl);

            itemSources.Add(Settings.InternalItems);

            itemSources.Add(Settings.Items);
            
            PreviewMouseDown += OnPreviewMouseDown;

            tunDocument.SetNotificationChange();

            // The property-changing callback is registered last, after the view and the undo
            // history are fully set up.
            tunDocument.RegisterOnPropertyChanging(DocPropertyChanging);
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The dock is either the direct parent or the parent of an intermediate Grid. If
            // neither is a TunnelingDock, the press is ignored and no event is raised.
            TunnelingDock item;
            if (!(this.Parent is Grid))
            {
                item = this.Parent as TunnelingDock;
            }
            else
            {
                item = (this.Parent as Grid).Parent as TunnelingDock;
            }

            if (item == null)
            {
                return;
            }

            item.Activate();
            item.Manager.SelectDocument(item);

            // The delegate is null when nobody has subscribed to SelectDocPropertiesEvent.
            if (selectDocPropertiesDelegate != null)
            {
                selectDocPropertiesDelegate();
            }
        }

        private IEditor FindEditorByName(string name)
        {
            foreach (IEditor item in TunEditor.SupportedEditors)
            {
                // The match ignores case and the first editor found wins. Null is returned when no
                // supported editor has that name.
                if (string.Compare(item.Name, name, ignoreCase: true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        public TunDocument Settings
        {
            get { return tunDocument; }
        }

        public IList<IEditor> SupportedEditors
        {
            get
            {
                return TunEditor.SupportedEditors;
            }
        }

        private void AssignItemRows()
        {
            // Rows are numbered from zero in Items order; for example, three items get rows 0, 1
            // and 2.
            int row = -1;

            foreach (TunItem item in Settings.Items)
            {
                row++;
                item.ItemRow = row;
            }
        }

        private void HookExpressionBoxes(TunItem item)
        {
            if (item == null)
            {
                return;
            }

            item.RegisterOnCanConfigureDirection(CanConfigureDirection);

            // Applying the template and running layout lets the grid create row containers before
            // the lookups below. If there is still no row for the item, no expression box is
            // hooked.
            dgTunItem.ApplyTemplate();
            dgTunItem.UpdateLayout();

            if (Mock.GetRow(dgTunItem, Settings.Items.IndexOf(item)) == null)
            {
                return;
            }

            // The expression boxes sit in columns 1 and 3. A missing cell or box in column 1 does
            // not stop column 3 from being hooked.
            DataGridCell cell = Mock.GetCell(dgTunItem, Settings.Items.IndexOf(item), 1);
            if (cell != null)
            {
                ExpressionBox fromBox = Mock.FindVisualChild<ExpressionBox>(cell);
                if (fromBox != null)
                {
                    fromBox.RegisterOnAditionalValidateExpression(ValidateExpression);
                }
            }

            cell = Mock.GetCell(dgTunItem, Settings.Items.IndexOf(item), 3);
            if (cell == null)
            {
                return;
            }

            ExpressionBox toBox = Mock.FindVisualChild<ExpressionBox>(cell);
            if (toBox != null)
            {
                toBox.RegisterOnAditionalValidateExpression(ValidateExpression);
            }
        }

        private bool CanConfigureDirection(TunItem item, TunDirection direction)
        {
            TunItem candidate;
            // The candidate copies the item's tags and row but takes the requested direction. The
            // direction is allowed only if no item in Settings.Items compares equal to this
            // candidate.
            candidate = new TunItem();
            candidate.TagLeft = item.TagLeft;
            candidate.Direction = direction;
            candidate.TagRight = item.TagRight;
            candidate.ItemRow = item.ItemRow;
            return !Settings.Items.ToList().Exists((TunItem existing) => candidate.Compare(existing));
        }

        private void ValidateExpression(ExpressionBox expressionBox, string expression, ref StringBuilder errors)
        {
            DataGridCell dataGridCell;
            dataGridCell = Mock.GetVisualParent<DataGridCell>(expressionBox);
            if (dataGridCell == null)
            {
                return;
            }

            if (!(dataGridCell.DataContext is TunItem))
            {
                return;
            }

            TunItem tunItem = (TunItem)dataGridCell.DataContext;

            // Reference inequality excludes the edited item itself. When no duplicate is found,
            // the item's own ValidateTunnellingItem runs instead.
            if (Settings.Items.ToList().Exists((TunItem other) => other != tunItem && tunItem.Compare(other)))
            {
                // A separator is added only when earlier errors are already present, so the first
                // message has no leading break.
                if (errors.Length > 0)
                {
                    errors.Append("\n\r");
                }
                errors.Append(string.Format(StringTable.TunView_ItemAlreadyConfigured, tunItem.ToString()));
                // The same message is also stored on the item as a visible warning. The method
                // then returns without running the item's own validation.
                tunItem.Warning = string.Format(StringTable.TunView_ItemAlreadyConfigured, tunItem.ToString());
                tunItem.WarningVisibility = Visibility.Visible;
                return;
            }

            ((TunItem)dataGridCell.DataContext).ValidateTunnellingItem();
        }
    }
}
