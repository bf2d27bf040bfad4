/*
 * Exposes the dgTags data grid through list-like selection members, so callers can treat
 * TagsObject as the grid itself. The grid can select by cell, so the selection getters read
 * SelectedCells and map each cell back to its row item, while setters write straight to the grid.
 * SetFocusTagName clears the selection, makes one row current and can open its first cell for
 * editing. On Return, a filter box's text is committed through UpdateCellValue, keyed by a caption
 * found by walking up from the box through templated parents to a menu or a column header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace TagsEditor.Controls
    #pragma warning disable 1591

    {
    	
    	public partial class TagsObject : System.Windows.Controls.UserControl, System.IDisposable {

        	/// <summary>
        	/// A new list is built on each read from the row items of the selected cells. Items
        	/// that are not DataWrapper&lt;TagWrapper&gt; are skipped, and each row is added once,
        	/// so a row with three selected cells appears a single time, in order of its first
        	/// cell. With no cells selected the list is empty, never null.
        	/// </summary>
        	public IList SelectedItems
        	{
            	get
            	{
                	List<DataWrapper<TagsList.TagWrapper>> selectionFilter = new List<DataWrapper<TagsList.TagWrapper>>();
                	if (this.dgTags.SelectedCells.Count > 0)
                	{
                    	foreach (System.Windows.Controls.DataGridCellInfo cell in this.dgTags.SelectedCells)
                    	{
                        	DataWrapper<TagsList.TagWrapper> element = cell.Item as DataWrapper<TagsList.TagWrapper>;
                        	if (element != null)
                        	{
                            	if (!selectionFilter.Contains(element))
                            	{
                                	selectionFilter.Add(element);
                            	}
                        	}
                    	}
                	}

                	return selectionFilter;
            	}
        	}

	        /// <summary>
	        /// Adds to the current selection instead of replacing it, then scrolls the row into
	        /// view and focuses the grid so the keyboard acts on it.
	        /// </summary>
	        public void Select(DataWrapper<TagWrapper> tagWrapper)
	        {
	            this.dgTags.SelectedItems.Add(tagWrapper);                       
	            this.dgTags.ScrollIntoView(tagWrapper);
	            this.dgTags.Focus();
	        }

	        public IEnumerable ItemsSource
	        {
	            get { return this.dgTags.ItemsSource; }
	            set { this.dgTags.ItemsSource = value; }
	        }

	        public ItemCollection Items
	        {
	            get { return this.dgTags.Items; }
	        }

	        public int SelectedIndex
	        {
	            get
	            {
	                // Required because selectedIndex does not work with selection cell mode
	                if (this.dgTags.SelectedIndex >= 0)
	                {
	                    return this.dgTags.SelectedIndex;
	                }
	                else
	                {
	                    // With cell selection the grid's own index stays -1, so the row of the
	                    // first selected cell is looked up in Items. For example, if that cell is
	                    // on the third row, the result is 2. IndexOf gives -1 if the item is not
	                    // in Items.
	                    if (this.dgTags.SelectedCells.Count > 0)
	                    {
	                        var curSelectedItem = this.dgTags.SelectedCells[0];
	                        if (curSelectedItem.Item != null)
	                        {
	                            int curSelectedIndex = this.dgTags.Items.IndexOf(curSelectedItem.Item);
	                            return curSelectedIndex;
	                        }
	                        else
	                        {
	                            return -1;
	                        }
	                    }
	                    else
	                    {
	                    	return -1;
	                	}
	            	}
	            }
	            // The setter goes straight to the grid and does not touch the cell selection.
	            set { this.dgTags.SelectedIndex = value; }
	        }

        	public System.Windows.Controls.ItemContainerGenerator ItemContainerGenerator
        	{
           		get
            	{
               		return this.dgTags.ItemContainerGenerator;
            	}
        	}

        	public void ScrollIntoView(object item)
        	{
            	this.dgTags.ScrollIntoView(item);
        	}

        	public void SelectAll()
        	{
            	this.dgTags.SelectAll();
        	}

        	/// <summary>
        	/// Row selection, cell selection and the SelectedCells collection are all cleared, so
        	/// no selection mode keeps stale entries.
        	/// </summary>
        	public void UnselectAll()
       		{
            	this.dgTags.UnselectAll();
            	this.dgTags.UnselectAllCells();
            	this.dgTags.SelectedCells.Clear();
        	}

        	/// <summary>
        	/// An index below zero or at or past Items.Count does nothing and leaves the selection
        	/// as it was.
        	/// </summary>
        	public void SetFocusTagName(int index, bool editCell = true)
        	{
            	if (index >= 0 && this.dgTags.Items.Count > index)
            	{
                	this.dgTags.UnselectAll();
                	this.dgTags.UnselectAllCells();

                	// Displays on datagrid
                	this.dgTags.SelectedItem = this.dgTags.Items[index];
                	this.dgTags.CurrentItem = this.dgTags.Items[index];

                	this.dgTags.Focus();

                	if (editCell)
                	{
                    	if (this.dgTags.CurrentItem != null)
                    	{
                        	// Gets the cell in column 0 of the current row. If this yields null,
                        	// no edit starts and the row selection set above stays in place.
                        	DataGridCell currentCell =  DataGridHelper.GetCell(
                            	this.dgTags, 
                            	this.dgTags.Items.IndexOf(this.dgTags.CurrentItem), 
                            	0);

                        	if (currentCell != null)
                        	{
                            	BeginCellEdit(currentCell);

                            	// Once editing begins, the selection is reduced to the
                            	// first-column cell of this row, so the cell-based reads of
                            	// SelectedIndex and SelectedItems still report this row.
                            	if (this.dgTags.Columns.Count > 0)
                            	{
                                	var selectedCell = new DataGridCellInfo(this.dgTags.Items[index], this.dgTags.Columns[0]);
                                	this.dgTags.SelectedCells.Clear();
                                	this.dgTags.SelectedCells.Add(selectedCell);
                            	}
                        	}
                    	}
                	}
            	}
        	}

        	/// <summary>
        	/// Escape sends focus back to the grid and Return commits the filter text. Both are
        	/// marked handled, and every other key passes through untouched.
        	/// </summary>
        	private void OnTagsKeyDown(object sender, KeyEventArgs e)
        	{
            	WPFHelpers.Controls.PhiTextBox tagFilterBox = sender as WPFHelpers.Controls.PhiTextBox;

            	if (e.Key == Key.Escape)
            	{
                	this.dgTags.Focus();
					e.Handled = true;
                	return;
            	}

            	if (e.Key == Key.Return)
            	{
                	// If the sender is not a PhiTextBox or has no inner TextBox, nothing is
                	// committed, but Return is still marked handled.
                	if (tagFilterBox != null)
                    	if (tagFilterBox.TextBox != null)
                        	UpdateCellValue(GetElementText(tagFilterBox), tagFilterBox.TextBox.Text);

                	e.Handled = true;
                	return;
            	}
        	}

	        /// <summary>
	        /// Returns the caption linked to the element through its templated ContentPresenter, or
	        /// null if there is no such presenter.
	        /// </summary>
	        private string GetElementText(FrameworkElement sender)
	        {
	            if (sender != null)
	            {
	                ContentPresenter templatedParent = sender.TemplatedParent as ContentPresenter;
	                if (templatedParent != null)
	                {
	                    return GetPresenterText(templatedParent);
	                }
	            }

	            return null;
	        }

	        /// <summary>
	        /// A MenuItem parent is tried before a column header. A header gives the ToString of
	        /// its Content, and a header with null Content gives null.
	        /// </summary>
	        private string GetPresenterText(ContentPresenter conPresenter)
	        {
	            if (conPresenter != null)
	            {
	                MenuItem menuItem = conPresenter.TemplatedParent as MenuItem;
	                if (menuItem != null)
	                {
	                    return GetMenuItemText(menuItem);
	                }

	                DataGridColumnHeader dgCH = conPresenter.TemplatedParent as DataGridColumnHeader;
	                if (dgCH != null)
	                {
	                    if (dgCH.Content != null)
	                    {
	                        return dgCH.Content.ToString();
	                    }
	                }
	            }

	            return null;
	        }

        	/// <summary>
        	/// Handles an item placed directly in a Menu or nested one level below another
        	/// MenuItem. The Menu must sit in a Grid whose first child is a TextBlock, and that
        	/// text is the caption. Any other layout gives null.
        	/// </summary>
        	private string GetMenuItemText(MenuItem menuItem)
        	{
            	if (menuItem == null)
                	return null;

            	Menu menuParent = null;
            	MenuItem parentItem = menuItem.Parent as MenuItem;

            	if (parentItem != null)
                	menuParent = parentItem.Parent as Menu;
            	else
                	menuParent = menuItem.Parent as Menu;

            	if (menuParent == null)
                	return null;

            	Grid tempo = menuParent.Parent as Grid;
            	if (tempo != null && tempo.Children.Count > 0)
            	{
                	TextBlock txtBlock = tempo.Children[0] as TextBlock;
                	if (txtBlock != null)
                	{
                   		return txtBlock.Text;
                	}
            	}

            	return null;
        	}

        	/// <summary>
        	/// Looks up the element named ptbFilter in the content template of the sender's
        	/// templated ContentPresenter. It returns null if the sender or presenter is missing,
        	/// or if that element is not a PhiTextBox.
        	/// </summary>
        	private WPFHelpers.Controls.PhiTextBox FindFilterBox(FrameworkElement sender)
        	{
            	if (sender == null)
                	return null;

            	ContentPresenter templatedParent = sender.TemplatedParent as ContentPresenter;
            	if (templatedParent == null)
                	return null;

            	return templatedParent.ContentTemplate.FindName("ptbFilter", templatedParent) as WPFHelpers.Controls.PhiTextBox;
        	}
		}
	}
	#pragma warning restore 1591
