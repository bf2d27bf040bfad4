using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using Editors.Controls.Validation;
using Kernel;
using Kernel.Helpers;
using Editors.Controls;

namespace Editors.Controls
{
    public partial class TagsGrid : WPFHelpers.Controls.DataGridFix, IDisposable
    {
        #region GLOBAL VARIABLES

        public TagsListItem ItemOldValue{ get { return itemOldValue; } set { itemOldValue = value; } }

        public List<TagsListItem> UpdatedItems { get { return updatedItems; } set { updatedItems = value; } }

        /// <summary>
        /// Get stored value of previous selected index to set selectedItem back on re-order
        /// </summary>
        public int OldSelectedIndex { get { return oldSelectedIndex; } set { oldSelectedIndex = value; } }

        /// <summary>
        /// Gets Index of row currently in edit.
        /// </summary>
        public int EditingIndex { get { return this.Items.IndexOf(EditingItem); } }

        /// <summary>
        /// Get binary if grid is self is currently in edit
        /// </summary>
        public bool IsEditingCell { get { return isEditingCell; } }

        /// <summary>
        /// Gets TagListItem that is currently in edit
        /// </summary>
        public TagsListItem EditingItem { get { return editingItem; } set { editingItem = value; } }
        #endregion GLOBAL VARIABLES

        public TagsGrid() : base()
        {
            //set Id on STARTUP
            gridGroup = "";
            gridServer = default(ServerType).ToString();

            InitializeComponent();

            //Do NOT reloadTags, as this current instance of grid does not have a specific set of tags yet.

            //borders are useless.. turn them off to make room for other columns
            this.BorderBrush = System.Windows.Media.Brushes.Transparent;
            this.GridLinesVisibility = DataGridGridLinesVisibility.All;

            //enable virtual rows for performance
            this.EnableRowVirtualization = true;

            // The data context is bound to the list before any tags are loaded, so the rows appear
            // once the list is filled.
            this.DataContext = oTagsList;

            this.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(TagsGrid_BeginningEdit);
            this.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(TagsGrid_CellEditEnding);
            this.PreviewKeyDown += new KeyEventHandler(dataGrid_KeyDown);
            this.CurrentCellChanged += new EventHandler<EventArgs>(TagsGrid_CurrentCellChanged);
            // The handler is detached before it is attached again, so TagsGrid_BeginningEdit runs
            // once for each edit.
            this.BeginningEdit -= new EventHandler<DataGridBeginningEditEventArgs>(TagsGrid_BeginningEdit);
            this.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(TagsGrid_BeginningEdit);

            ViewUpdater.RegisterUpdateOpenedViewGridEvent(new ViewUpdater.UpdateOpenedViewGrid(TagsGrid_UpdateOpenedTagsGridEvent));
        }

        #region Events
        /// <summary>
        /// Static event shared by every grid. Subscribers stay alive until they are removed, so
        /// register through RegisterUpdateView to avoid stacking duplicates.
        /// </summary>
        public static event UpdateView UpdateViewEvent
        {
            add { updateViewEvent += value; }
            remove { updateViewEvent -= value; }
        }

        /// <summary>
        /// Static event shared by every grid. Register through RegisterInsertNewTag so that each
        /// grid keeps a single handler.
        /// </summary>
        public static event InsertNewTag InsertNewTagEvent
        {
            add { insertNewTagEvent += value; }
            remove { insertNewTagEvent -= value; }
        }

        #region Global Static Events

        #region UpdateView
        /// <summary>
        /// Method to register any OpenedViews with UpdateView event
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterUpdateView(UpdateView handler)
        {
            // Any earlier matching delegate is removed before the handler is added, which keeps at
            // most one UpdateView listener per grid Id or target.
            if (updateViewEvent == null)
            {
                UpdateViewEvent += handler;
            }
            else
            {
                UnregisterUpdateView(handler);
                UpdateViewEvent += handler;
            }
        }

        /// <summary>
        /// Method to Unregister any TagsMenuControl with UpdateView event
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterUpdateView(UpdateView handler)
        {
            // Removes every delegate in the invocation list that matches the handler, so
            // duplicates left by earlier registrations are all dropped together. A null or empty
            // event is left untouched.
            if (updateViewEvent != null)
            {
                // Copies the invocation list first, because each removal replaces the multicast
                // delegate while the loop is running.
                Delegate[] delegates = updateViewEvent.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];

                    // Two delegates match on the same method, and they also match on the same
                    // target. When both targets are grids, they match when their Id strings are
                    // equal, so a grid holding the same Id as another can remove that other grid's
                    // handler.
                    if (d.Method == handler.Method)
                    {
                        if (handler.Target is TagsGrid && d.Target is TagsGrid
                            && (d.Target as TagsGrid).gridGroup == (handler.Target as TagsGrid).gridGroup)
                        {
                            UpdateViewEvent -= (TagsGrid.UpdateView)d;
                        }
                        else if (handler.Target == d.Target)
                        {
                            UpdateViewEvent -= (TagsGrid.UpdateView)d;
                        }
                    }
                }
            }
        }
        #endregion UpdateView
        #region InsertNewTag
        /// <summary>
        /// Method to register any OpenedViews with InsertNewTag event
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterInsertNewTag(InsertNewTag handler)
        {
            // Any earlier matching delegate is removed before the handler is added, which keeps at
            // most one InsertNewTag listener per grid Id or target.
            if (insertNewTagEvent == null)
            {
                InsertNewTagEvent += handler;
            }
            else
            {
                UnregisterInsertNewTag(handler);
                InsertNewTagEvent += handler;
            }
        }

        /// <summary>
        /// Method to Unregister any TagsMenuControl with InsertNewTag event
        /// </summary>
        /// <param name="handler"></param>
        public static void UnregisterInsertNewTag(InsertNewTag handler)
        {
            if (insertNewTagEvent != null)
            {
                Delegate[] delegates = insertNewTagEvent.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];

                    // Uses the same matching rule as UnregisterUpdateView. Grids are compared by
                    // Id, and other targets are compared by reference.
                    if (d.Method == handler.Method)
                    {
                        if (handler.Target is TagsGrid && d.Target is TagsGrid
                            && (d.Target as TagsGrid).gridGroup == (handler.Target as TagsGrid).gridGroup)
                        {
                            InsertNewTagEvent -= (TagsGrid.InsertNewTag)d;
                        }
                        else if (handler.Target == d.Target)
                        {
                            InsertNewTagEvent -= (TagsGrid.InsertNewTag)d;
                        }
                    }
                }
            }
        }
        #endregion InsertNewTag
        #endregion Global Static Events
        #endregion Events

        /// <summary>
        /// Selects the row whose tag name matches the given name
        /// </summary>
        /// <param name="tagName"></param>
        public void TagsGrid_Highlight(string tagName)
        {
            foreach (TagsListItem item in oTagsList)
            {
                // The comparison ignores case, so "Tag1" selects the row "TAG1". Only the first
                // match is selected. If tagName or a row's Tag is null, this throws.
                if (item.Tag.ToUpper().Equals(tagName.ToUpper()))
                {
                    int index = oTagsList.IndexOf(item);
                    // The flag is cleared while the selection changes and set again afterwards. If
                    // no row matches, the selection and the flag stay as they were.
                    updateTreeOnSelection = false;
                    this.UnselectAllCells();
                    this.SelectedIndex = index;
                    updateTreeOnSelection = true;
                    return;
                }
            }
        }
    }
}
