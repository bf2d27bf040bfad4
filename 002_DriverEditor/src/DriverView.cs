/*
 * Builds the editor view for one driver document: the constructor reads the driver's JSON
 * description to show or hide panels, add tag-grid columns and hook assembly resolution, then
 * binds the grid, change events and undo history. Combo boxes inside generated columns share one
 * stored selection handler, which forwards each choice with its row and column to the asynchronous
 * item update, and which can later be removed from a column's element factory.
 */
using Editors.Controls;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using Memento;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WPFHelpers.Controls;
using WPFHelpers.Json;
using static ConfigSuite.Internationalization.StringTable;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView
    {
        #region Constructor

        public DriverView(DriverDocument doc)
        {
            Document = doc;
            m_oDocument = doc;
            // A document whose file does not exist yet is treated as a plain driver, so a new
            // document always takes the JSON-driven setup below.
            if (!File.Exists(doc.Path))
            {
                doc.Type = DriverTypes.Driver;
            }
            ViewUpdater.RegisterUpdateOpenedViewGridEvent(RemoveItemsByTag);
            // The named controls used below are created here, so every visibility change must
            // follow this call.
            InitializeComponent();

            if (m_oDocument.Type == DriverTypes.Driver)
            {
                gbInfo.Visibility = m_oDocument.IsDriverDevice ? Visibility.Visible : Visibility.Collapsed;
                // When no JSON description is found, no driver columns and no default Div/Add
                // columns are added to the grid.
                JObject jsonDoc = JsonHelper.GetJsonDoc(m_oDocument.FullName);
                if (jsonDoc != null)
                {
                    hasTagIntegration = JsonHelper.CheckProperty(jsonDoc, "tagIntegration");
                    isReadOnly = JsonHelper.CheckProperty(jsonDoc, "tagIntegrationOffline");
                    var structureInfo = JsonHelper.CheckStructureInfo(jsonDoc);
                    hasStructureTags = structureInfo.Item1;
                    spStructureTagChanged.Visibility = hasStructureTags ? Visibility.Visible : Visibility.Collapsed;

                    // Tag integration needs the driver assemblies from the install folder
                    if (hasTagIntegration || isReadOnly)
                        AssemblyLoadContext.Default.Resolving += AssemblyLoadHandler;

                    // Grouped read/write drivers hide the separate write group, and they also hide
                    // the read-only-on-screen option and force it off.
                    isReadWriteGrouped = JsonHelper.CheckProperty(jsonDoc, "isReadWriteGrouped");
                    if (isReadWriteGrouped)
                    {
                        gbWrite.Visibility = Visibility.Collapsed;
                    }
                    if (isReadWriteGrouped || JsonHelper.CheckProperty(jsonDoc, "hideReadOnlyOnScreen"))
                    {
                        ckReadOnlyOnScreen.Visibility = Visibility.Collapsed;
                        m_oDocument.ReadOnlyOnScreen = false;
                    }
                    if (!JsonHelper.CheckStatus(jsonDoc))
                    {
                        tbStatus.Visibility = Visibility.Collapsed;
                        tpStatus.Visibility = Visibility.Collapsed;
                    }
                    disabledColumnValues = JsonHelper.GetDisabledItems(jsonDoc);
                    LoadDriverConfiguration(jsonDoc);

                    // The delegate is kept in a field so the same instance can later be detached
                    // in RemoveHandlerFrameworkElementFactory.
                    selectionChangedHandler = new SelectionChangedEventHandler(OnComboSelectionChanged);
                    // tagNames is passed by reference and filled by the column builder, so it must
                    // not be null here.
                    if (tagNames == null)
                        tagNames = new List<string>();
                    foreach (DataGridTemplateColumn column in JsonHelperWpf.GetItemsProperties(jsonDoc, ref defaultItemName, ref tagNames, selectionChangedHandler))
                    {
                        gridTags.Columns.Add(column);
                    }
                    // Runs after the JSON columns, so Div and Add always sit at the end of the
                    // grid.
                    AddDefaultColumns();
                }
            }

            // Runs after all columns exist, so the grid is filled against its final layout.
            InitializeGrid(Document.FullNameDocument);
            m_oDocument.RegisterOnPropertyChanging(HandleDriverPropertyChanging);
            PreviewMouseDown += OnDockMouseDownActivate;

            DataGridFix tagsGrid = GetTagsGrid();
            // Without a tags grid, the editing handlers are skipped and no grid enters the undo
            // cache.
            if (tagsGrid != null)
            {
                tagsGrid.SelectedCellsChanged += OnSelectedCellsChanged;
                tagsGrid.BeginningEdit += dgDebugLog_BeginningEdit;
                tagsGrid.CellEditEnding += OnCellEditEnding;
            }

            RegisterRefreshEvent(RefreshGrid2);
            TagManager.RegisterOnTagManagerReloaded(ScheduleRefresh);
            m_oDocument.RegisterFillViewEvent(LoadDocument);

            if (!doc.ShowPort)
            {
                btnHelp.Visibility = Visibility.Visible;
            }
            if (!doc.IsNotABSiemensGE)
            {
                ckbRefreshTime.Content = Driver_Data_Changed;
                tbIp.Text = Driver_RoutePath;
            }

            foreach (var property in m_oDocument.PropsDocument)
            {
                property.RegisterOnPropertyChanging(OnItemPropertyChanging);
                property.RegisterOnPropertyChanged(OnItemPropertyChanged);
            }

            #region Undo / Redo
            // The cached objects are added in a fixed order (control, document, items, then the
            // grid if present) after the history is created on the list.
            arrayListCache = new ArrayList();
            undoHistory = new UndoRedoHistory<ArrayList>(arrayListCache);
            arrayListCache.Add(BControl);
            arrayListCache.Add(Document);
            arrayListCache.Add(Items);
            if (tagsGrid != null)
                arrayListCache.Add(tagsGrid);
            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resolves a missing assembly by its simple name from the install folder, e.g. a request
        /// for Foo loads InstallPath/Foo.dll; returning null leaves the load unresolved by this
        /// handler.
        /// </summary>
        private Assembly AssemblyLoadHandler(AssemblyLoadContext a, AssemblyName d)
        {
            var os = Path.Combine(Paths.InstallPath, d.Name + ".dll");
            if (File.Exists(os))
                return a.LoadFromAssemblyPath(os);
            return null;
        }

        private void AddDefaultColumns()
        {
            // The column index is the current column count, so after five JSON columns Div gets
            // index 5 and Add gets 6.
            DataGridTemplateColumn column = JsonHelperWpf.CreateDatagridColumn(false, "Div", "textbox", null, "75", gridTags.Columns.Count, null, null, null);
            gridTags.Columns.Add(column);
            column = JsonHelperWpf.CreateDatagridColumn(false, "Add", "textbox", null, "75", gridTags.Columns.Count, null, null, null);
            gridTags.Columns.Add(column);
        }

        public void RemoveHandlerFrameworkElementFactory(FrameworkElementFactory factory)
        {
            if (factory == null)
                return;

            // Only combo-box factories carry the stored handler; a null factory, another control
            // type, or a handler never created leaves nothing to remove.
            if (factory.Type == typeof(ComboBox) && selectionChangedHandler != null)
            {
                factory.RemoveHandler(Selector.SelectionChangedEvent, selectionChangedHandler);
            }
        }

        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            DependencyObject parent = sender as DependencyObject;
            if (parent == null)
                return;

            // Walk up the visual tree until the row holding the combobox is found
            while (parent != null && !(parent is DataGridRow))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            DataGridRow currentRow = parent as DataGridRow;
            if (currentRow == null || comboBox == null || comboBox.SelectedItem == null || comboBox.Tag == null)
                return;

            // The combo box's Tag holds its column index as text; a missing or non-numeric Tag
            // stops the update.
            int columnIndex;
            if (!int.TryParse(comboBox.Tag.ToString(), out columnIndex))
                return;

            // The index is shifted by one, so Tag "2" passes 3; the last flag is true when the
            // change deselected nothing, i.e. the combo had no previous selection.
            UpdateComboboxItemsEventAsync(comboBox.SelectedItem.ToString(), currentRow, currentRow.Item as TagsGridDriverItem, columnIndex + 1, e.RemovedItems.Count == 0);
        }

        #endregion
    }
}
