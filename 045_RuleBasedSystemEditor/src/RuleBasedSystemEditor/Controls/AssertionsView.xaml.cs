/*
 * Shows the assertions of an AssertionsConfig in a DataGrid through a filtered, sortable
 * ListCollectionView, and lets the user add, edit, delete and reload those assertions. Changes
 * that touch several items are wrapped in CompoundDoEvent calls, with true before the change and
 * false after, so subscribers can treat the batch as one step. Each column header menu has a
 * filter text box and sort items. Per-column filter text is stored in columnFilterValues, keyed by
 * the localized header text, and the view's Filter predicate applies it as a wildcard pattern.
 * UpdateFilterImage refreshes the header icons of the menus that TooltipMenu_Loaded has registered
 * in selectedMenus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Kernel;
using Kernel.Collections;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEditor.Dialogs;
using ConfigSuite.Internationalization;
using WPFHelpers.Controls;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Interaction logic for AssertionsView.xaml
    /// </summary>
    public partial class AssertionsView : UserControl
    {
		#region Compound

		/// <summary>
		/// Receives true just before a group of related changes and false just after it, so a
		/// listener can treat the group as a single step.
		/// </summary>
		public delegate void CompoundDoHandler(Boolean begin);

		public event CompoundDoHandler CompoundDoEvent;

		/// <summary>
		/// Removes any subscriber with the same method before adding the handler, so calling this
		/// repeatedly does not stack duplicate subscriptions.
		/// </summary>
		public void RegisterCompoundDo(CompoundDoHandler handler)
		{
			if (CompoundDoEvent != null)
				UnregisterCompoundDo(handler);
			CompoundDoEvent += handler;
		}

		public void UnregisterCompoundDo(CompoundDoHandler handler)
		{
			if (CompoundDoEvent != null)
			{
				// Walks the current invocation list and runs -= once for each entry whose method
				// matches the handler's method.
				Delegate[] invocationList = CompoundDoEvent.GetInvocationList();
				for (int i = 0; i < invocationList.Length; i++)
				{
					if (invocationList[i].Method == handler.Method)
					{
						CompoundDoEvent -= handler;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Registered in the static constructor under the name "AssertionsConfiguration". Its
		/// default is one AssertionsConfig instance held in the metadata, which WPF shares across
		/// every control that never sets the property.
		/// </summary>
		public static readonly DependencyProperty AssertionsProperty;

		/// <summary>
		/// Maps localized column header text, as returned by GetDynamicFilterLabel, to the raw
		/// filter pattern for that column. SetFilter creates it on first use; while it is null, no
		/// filter applies.
		/// </summary>
		private Dictionary<string, string> columnFilterValues;
		/// <summary>
		/// Holds the header menu items registered by TooltipMenu_Loaded; UpdateFilterImage swaps
		/// their icons. Because it is a set, a menu that raises Loaded more than once is stored
		/// only once.
		/// </summary>
		private HashSet<MenuItem> selectedMenus;
		/// <summary>
		/// Set by FillDataGrid. Until then it is null, and the sort handlers return without doing
		/// anything.
		/// </summary>
		private ListCollectionView assertionsView;

        public AssertionsView()
        {
            InitializeComponent();
            selectedMenus = new HashSet<MenuItem>();
			Loaded += AssertionsView_Loaded;
		}

		private void AssertionsView_Loaded(object sender, RoutedEventArgs e)
		{
			// The handler unsubscribes itself, so the grid is filled only on the first Loaded. A
			// later Loaded does not rebuild the view or drop the current sort.
			Loaded -= AssertionsView_Loaded;
			if (AssertionsConfiguration != null)
				FillDataGrid(AssertionsConfiguration.Assertions);
		}

        #region Assertions Configuration

        static AssertionsView()
        {
            AssertionsProperty = DependencyProperty.Register("AssertionsConfiguration", typeof(AssertionsConfig), typeof(AssertionsView), new PropertyMetadata(new AssertionsConfig()));
        }

        public AssertionsConfig AssertionsConfiguration
        {
            get { return (AssertionsConfig)GetValue(AssertionsProperty); }
            set { SetValue(AssertionsProperty, value); }
        }

		#endregion

		#region New/Edit/Delete

		/// <summary>
		/// The button's Tag holds a template assertion. A clone is appended, so the template stays
		/// unchanged and each click adds a separate object.
		/// </summary>
		private void addToolbar_Click(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;
			if (btn != null)
			{
				Assertion obj = btn.Tag as Assertion;
				if (obj != null)
				{
					Assertion assertion = obj.Clone();

					AssertionsConfiguration.Assertions.Add(assertion);
				}
			}
		}

		private void editButton_Click(object sender, RoutedEventArgs commandExecutedEventArgs)
		{
			Button btn = sender as Button;
			if (btn != null)
			{
				Assertion assertion = btn.Tag as Assertion;
				if (assertion != null)
				{
					// The dialog works on its own object, so Cancel leaves the assertion
					// untouched. Only after OK is the original updated through Copy, inside one
					// begin/end compound pair.
					NewAssertionDlg dlg = new NewAssertionDlg(assertion);
					dlg.ShowDialog();
					bool? ok = dlg.DialogResult;
					if (ok.HasValue && ok.Value)
					{
						// Copying the event into a local before the null check means an
						// unsubscribe between the check and the call cannot cause a null
						// invocation.
						CompoundDoHandler handler = CompoundDoEvent;
						if (handler != null)
							handler(true);

						assertion.Copy(dlg.NewAssertion);

						handler = CompoundDoEvent;
						if (handler != null)
							handler(false);
					}
				}
			}
		}

		private void delButton_Click(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;
			if (btn != null)
			{
				Assertion replacedObj = btn.Tag as Assertion;
				if (replacedObj != null)
				{
					// A single-row delete goes through the list overload, so it gets the same
					// confirmation and compound bracketing as a multi-row delete.
					List<Assertion> l = new List<Assertion>() { replacedObj };
					Delete(l);
				}
			}
		}

		private void gridAssertions_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Collects every selected item that is an Assertion and skips any other object in the
			// selection. The key event is not marked handled, so the grid still receives it.
			if (e.Key == Key.Delete)
			{
				List<Assertion> toDelete = new List<Assertion>();
				foreach (object item in gridAssertions.SelectedItems)
				{
					Assertion assertion = item as Assertion;
					if (assertion != null)
						toDelete.Add(assertion);
				}
				// Runs even when nothing was collected, so the confirmation still appears for an
				// empty selection.
				Delete(toDelete);
			}
		}

		private void Delete(List<Assertion> toDelete)
		{
			// The user is asked once for the whole batch. On Yes, every removal happens between
			// one begin and end notification; on No, nothing changes.
			if (CustomMessageBox.Show(StringTable.RBS_Facts_SureDelete, StringTable.RBS_Assertions_Assertion, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				CompoundDoHandler handler = CompoundDoEvent;
				if (handler != null)
					handler(true);

				foreach (Assertion assertion in toDelete)
				{
					Delete(assertion);
				}

				handler = CompoundDoEvent;
				if (handler != null)
					handler(false);
			}
		}

		private void Delete(Assertion assertion)
		{
			if (assertion == null)
				return;

			AssertionsConfiguration.Assertions.Remove(assertion);
		}
		#endregion

		#region Main Commands

		private void newToolbar_Click(object sender, RoutedEventArgs e)
		{
			// Resetting is delegated to the document. Nothing happens unless DataContext is an
			// RBSView whose Document is an RBSDocument.
			RBSView rbsView = DataContext as RBSView;
			if (rbsView != null)
			{
				RBSDocument document = rbsView.Document as RBSDocument;
				if (document != null)
				{
					document.TryResetAssertions();
				}
			}
		}

		private void openToolbar_Click(object sender, RoutedEventArgs e)
		{
			RBSView rbsView = DataContext as RBSView;
			if (rbsView != null)
			{
				RBSDocument document = rbsView.Document as RBSDocument;
				if (document != null)
				{
					// Always reads the fixed file name Assertions.ast from the document's folder.
					// If that file does not exist, the list is left as it is.
					string filename = System.IO.Path.Combine(document.Folder, "Assertions.ast");

					if (File.Exists(filename))
					{
						CompoundDoHandler handler = CompoundDoEvent;
						if (handler != null)
							handler(true);

						// Clears the list by repeatedly selecting and removing the first item. The
						// clearing and the loading that follows sit inside the same compound
						// group.
						while (AssertionsConfiguration.Assertions.Count > 0)
						{
							gridAssertions.SelectedItem = AssertionsConfiguration.Assertions[0];
							AssertionsConfiguration.Assertions.RemoveAt(0);
						}

						using (StreamReader sr = new StreamReader(filename))
						{
							// Each line becomes one assertion of Type "Text" with its statement
							// trimmed. For example, the lines "A" and "  B " give the statements
							// "A" and "B". A blank line gives an empty statement.
							string txt = sr.ReadLine();

							while (txt != null)
							{
								try
								{
									Assertion newAssertion = new Assertion();

									newAssertion.Type = "Text";
									newAssertion.Statement = txt.Trim();

									AssertionsConfiguration.Assertions.Add(newAssertion);
								}
								catch 
								{
								}
								finally
								{
									// An exception while building one line is swallowed. The
									// finally block still reads the next line, so the loop keeps
									// going and ends at end of file.
									txt = sr.ReadLine();
								}
							}

						}
						
						handler = CompoundDoEvent;
						if (handler != null)
							handler(false);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Wraps the list in a new ListCollectionView with Filter as its predicate. A new view
		/// starts with no sort, but the stored column filters still apply through Filter. A null
		/// list leaves the grid untouched.
		/// </summary>
		public void FillDataGrid(PHIObservableCollection<Assertion> list)
        {
            if (list != null)
            {
                assertionsView = new ListCollectionView(list);
                assertionsView.Filter = new Predicate<object>(Filter);
                gridAssertions.ItemsSource = assertionsView;
            }
        }

        #region DataGrid Header Filtering

        /// <summary>
        /// Follows the template parents: from the element to its ContentPresenter, then to either a
        /// MenuItem (resolved by GetHeaderText) or a DataGridColumnHeader (its content as a
        /// string). The text it returns is the localized header used as the filter key; it returns
        /// null for any other layout.
        /// </summary>
        private string GetDynamicFilterLabel(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                ContentPresenter cp = element.TemplatedParent as ContentPresenter;
                if (cp != null)
                {
                    MenuItem mnuSortAsc = cp.TemplatedParent as MenuItem;
                    if (mnuSortAsc != null)
                    {
                        return GetHeaderText(mnuSortAsc);
                    }
                    else
                    {
                        System.Windows.Controls.Primitives.DataGridColumnHeader cnHeader = cp.TemplatedParent as System.Windows.Controls.Primitives.DataGridColumnHeader;
                        if (cnHeader != null)
                        {
                            if (cnHeader.Content != null)
                                return cnHeader.Content.ToString();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs from the menu item, or from its parent MenuItem when it is nested, to the Menu
        /// and then the Grid above it. The header text is taken from a TextBlock that is the Grid's
        /// first child.
        /// </summary>
        private string GetHeaderText(MenuItem mnuItems)
        {
            if (mnuItems == null)
                return null;

            Menu itemsContainer = mnuItems.Parent as Menu;
            MenuItem sortByMenu = mnuItems.Parent as MenuItem;
            Grid itemPanelTemplateRoot = null;

            if (sortByMenu != null)
                itemsContainer = sortByMenu.Parent as Menu;

            if (itemsContainer != null)
                itemPanelTemplateRoot = itemsContainer.Parent as Grid;

            if (itemPanelTemplateRoot != null)
            {
                if (itemPanelTemplateRoot.Children.Count > 0)
                {
                    TextBlock header = itemPanelTemplateRoot.Children[0] as TextBlock;
                    if (header != null)
                    {
                        return header.Text;
                    }
                }
            }
            return null;
        }

        private PhiTextBox GetFilterTextBox(FrameworkElement element)
        {
            if (element != null)
            {
                ContentPresenter cp = element.TemplatedParent as ContentPresenter;
                if (cp != null)
                {
                    // Looks up the element named ptbFilter inside the ContentTemplate applied by
                    // the presenter that templates this element.
                    return cp.ContentTemplate.FindName("ptbFilter", cp) as PhiTextBox;
                }
            }
            return null;
        }

        private void CloseFilterMenu(FrameworkElement element)
        {
            if (element == null)
                return;

            ContentPresenter cp = element.TemplatedParent as ContentPresenter;
            if (cp == null)
                return;

            // Closes the submenu that contains the filter item, so the filter panel disappears
            // once it has been used.
            MenuItem filterItem = cp.TemplatedParent as MenuItem;
            if (filterItem == null)
                return;

            MenuItem parentMenu = filterItem.Parent as MenuItem;
            if (parentMenu != null)
                parentMenu.IsSubmenuOpen = false;
        }

        private void ptbFilter_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter applies the text box content as the filter for its column. Escape only returns
            // focus to the grid and leaves the filter unchanged. Both keys are marked handled so
            // the grid does not also act on them.
            if (e.Key == Key.Enter)
            {
                PhiTextBox filterTextBox = sender as PhiTextBox;
                if (filterTextBox != null && filterTextBox.TextBox != null)
                {
                    string columnTag = GetDynamicFilterLabel(filterTextBox);

                    SetFilter(columnTag, filterTextBox.TextBox.Text);
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                gridAssertions.Focus();

                e.Handled = true;
            }
        }

        private void SetFilter(string columnTag, string filter)
        {
            // Commits an active cell edit first, because a ListCollectionView refuses Refresh
            // during an EditItem or AddNew transaction.
            if (gridAssertions != null && gridAssertions.CurrentItem != null)
            {
                DataGridCell currentCell = DataGridHelper.GetCell(gridAssertions,
                    gridAssertions.Items.IndexOf(gridAssertions.CurrentItem), gridAssertions.CurrentColumn.DisplayIndex);

                if (currentCell != null && currentCell.IsEditing)
                {
                    currentCell.IsEditing = false;
                    gridAssertions.CommitEdit();
                }
            }

            if (columnFilterValues == null)
                columnFilterValues = new Dictionary<string, string>();

            // A null or empty filter removes the column's entry; any other text adds or replaces
            // it. For example, setting "" on a filtered column clears its filter.
            if (columnFilterValues.ContainsKey(columnTag))
            {
                if (string.IsNullOrEmpty(filter))
                    columnFilterValues.Remove(columnTag);
                else
                    columnFilterValues[columnTag] = filter;
            }
            else
            {
                if (!string.IsNullOrEmpty(filter))
                    columnFilterValues.Add(columnTag, filter);
            }

            // Refresh runs Filter again for every item, then the header icons are updated to show
            // the filtered state.
            assertionsView.Refresh();
            gridAssertions.Focus();
            UpdateFilterImage();
        }

        /// <summary>
        /// An item passes only when it matches every stored filter, so filters on several columns
        /// combine with AND. Keys are compared with the localized Statement and Type headers, and
        /// any other key is ignored. Both sides are upper-cased, which makes the match
        /// case-insensitive. Items that are not an Assertion always pass.
        /// </summary>
        private bool Filter(object o)
        {
            Assertion assertion = o as Assertion;
            bool match = true;

            if (columnFilterValues != null && assertion != null)
            {
                foreach (KeyValuePair<string, string> filter in columnFilterValues)
                {
                    if (filter.Key == StringTable.RBS_Assertions_Statement)
                    {
                        match = match && DoesFilterMatch(filter.Value.ToUpper(), assertion.Statement.ToUpper());
                    }
                    else if (filter.Key == StringTable.RBS_Assertions_Type)
                    {
                        string val = filter.Value.ToUpper();
                        match = match && DoesFilterMatch(val, assertion.Type.ToUpper());
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Turns a wildcard pattern into an anchored regex: * becomes .*, ? becomes ., and every
        /// other character is escaped. A pattern with no wildcard is wrapped in *, which makes it a
        /// substring match. For example, "AB" becomes ^.*AB.*$ and matches "XABY", while "A?C"
        /// becomes ^A.C$ and matches "ABC" but not "ABCD". A null value returns false, so the item
        /// is filtered out.
        /// </summary>
        private bool DoesFilterMatch(string filter, string value)
        {
            if (filter == null || value == null)
                return false;

            if (!filter.Contains("*") &&
                !filter.Contains("?"))
            {
                filter = "*" + filter + "*";
            }

            string text = "^";
            int counter = 0;

            while (counter < filter.Length)
            {
                Char c = filter[counter];

                if (c == '*')
                {
                    text += ".*";
                }
                else if (c == '?')
                {
                    text += ".";
                }
                else
                {
                    text += Regex.Escape(c.ToString());
                }

                counter++;
            }

            text += "$";

            Regex regex = new Regex(text);
            return regex.IsMatch(value);
        }
        #endregion

		#region Sort

		private void SortAscendingOverlay_Click(object sender, RoutedEventArgs e)
		{
			if (assertionsView == null)
				return;

			FrameworkElement element = sender as FrameworkElement;
			if (element == null)
				return;

			string filterName = GetDynamicFilterLabel(element);
			if (string.IsNullOrEmpty(filterName))
				return;

			// Edits are cancelled or committed before the sort changes, because changing
			// SortDescriptions refreshes the view, and a refresh is not allowed while an add or
			// edit is pending.
			gridAssertions.CancelEdit();
			gridAssertions.UnselectAll();
			gridAssertions.UnselectAllCells();

			if (assertionsView.IsAddingNew)
				assertionsView.CommitNew();
			if (assertionsView.IsEditingItem)
				assertionsView.CommitEdit();

			// Clear current sort descriptions
			assertionsView.SortDescriptions.Clear();

			// Add the new sort description
			assertionsView.SortDescriptions.Add(new SortDescription(GetTranslatedFilterName(filterName), ListSortDirection.Ascending));

			UpdateFilterImage();

			// After sorting, the grid scrolls back to its first row.
			if (gridAssertions.Items.Count > 0)
				gridAssertions.ScrollIntoView(gridAssertions.Items[0]);
		}

		private void SortDescendingOverlay_Click(object sender, RoutedEventArgs e)
		{
			// Does the same as the ascending handler, with the direction set to Descending.
			if (assertionsView == null)
				return;

			FrameworkElement element = sender as FrameworkElement;
			if (element == null)
				return;

			string filterName = GetDynamicFilterLabel(element);
			if (string.IsNullOrEmpty(filterName))
				return;

			gridAssertions.CancelEdit();
			gridAssertions.UnselectAll();
			gridAssertions.UnselectAllCells();

			if (assertionsView.IsAddingNew)
				assertionsView.CommitNew();
			if (assertionsView.IsEditingItem)
				assertionsView.CommitEdit();

			// Clear current sort descriptions
			assertionsView.SortDescriptions.Clear();

			// Add the new sort description
			assertionsView.SortDescriptions.Add(new SortDescription(GetTranslatedFilterName(filterName), ListSortDirection.Descending));

			UpdateFilterImage();

			if (gridAssertions.Items.Count > 0)
				gridAssertions.ScrollIntoView(gridAssertions.Items[0]);
		}

		/// <summary>
		/// For each registered menu, the Tag holds the header text. Ascending or descending comes
		/// from the single sort description when it names this column, and filtered means the
		/// column has a stored filter. A filter icon takes priority and carries the sort direction
		/// when there is one; otherwise a sort icon or the plain drop-down is used. An image is
		/// reloaded only when its current source path lacks the target file name.
		/// </summary>
		private void UpdateFilterImage()
		{
			bool sorted = false;
			if (assertionsView != null && assertionsView.SortDescriptions.Count > 0)
				sorted = true;

			Image img;

			foreach (MenuItem menu in selectedMenus)
			{
				bool isAscending = false;
				bool isDescending = false;
				bool isFiltered = false;

				if (menu.Tag != null)
				{
					string filterName = menu.Tag.ToString();

					if (sorted)
					{
						SortDescription sort = assertionsView.SortDescriptions[0];
						if (sort.PropertyName == GetTranslatedFilterName(filterName))
						{
							isAscending = sort.Direction == ListSortDirection.Ascending;
							isDescending = sort.Direction == ListSortDirection.Descending;
						}
					}

					if (columnFilterValues != null && columnFilterValues.ContainsKey(filterName))
						isFiltered = true;
				}

				// Menus whose Header is not an Image are skipped.
				img = menu.Header as Image;
				if (img == null)
					continue;

				string currentSource = img.Source.ToString();

				if (isFiltered)
				{
					if (isAscending)
					{
						if (!currentSource.Contains("/filter_sort_asc.png"))
							img.Source = WPFHelpers.Res.LoadBmpPackedImage("/Icons/filter_sort_asc.png", "TagsEditor");
					}
					else if (isDescending)
					{
						if (!currentSource.Contains("/filter_sort_desc.png"))
							img.Source = WPFHelpers.Res.LoadBmpPackedImage("/Icons/filter_sort_desc.png", "TagsEditor");
					}
					else if (!currentSource.Contains("/filter.png"))
						img.Source = WPFHelpers.Res.LoadBmpPackedImage("/Icons/filter.png", "TagsEditor");
				}
				else if (isAscending)
				{
					if (!currentSource.Contains("/sort_asc.png"))
						img.Source = WPFHelpers.Res.LoadBmpPackedImage("/Icons/sort_asc.png", "TagsEditor");
				}
				else if (isDescending)
				{
					if (!currentSource.Contains("/sort_desc.png"))
						img.Source = WPFHelpers.Res.LoadBmpPackedImage("/Icons/sort_desc.png", "TagsEditor");
				}
				else if (!currentSource.Contains("/drop_down.png"))
					img.Source = WPFHelpers.Res.LoadBmpPackedImage("/Icons/drop_down.png", "TagsEditor");
			}
		}

		private void SortAscending_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mnu = sender as MenuItem;

			// The loop always breaks after one pass, so it works as a null check on the sender.
			while (mnu != null)
			{
				UpdateSortIndicator(mnu, ListSortDirection.Ascending);
				break;
			}
		}

		private void SortDescending_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mnu = sender as MenuItem;

			while (mnu != null)
			{
				UpdateSortIndicator(mnu, ListSortDirection.Descending);
				break;
			}
		}

		/// <summary>
		/// Shows the Rectangle found inside the menu item's Icon grid only when the current sort
		/// has this direction and names this column, and collapses it otherwise. It returns without
		/// changing anything when there is no header text, no view or no sort.
		/// </summary>
		private void UpdateSortIndicator(MenuItem mnuItem, ListSortDirection direction)
		{
			if (mnuItem == null)
				return;

			string filterName = GetHeaderText(mnuItem);
			if (string.IsNullOrEmpty(filterName))
				return;

			if (assertionsView == null || assertionsView.SortDescriptions.Count == 0)
				return;

			Grid grdHeader = mnuItem.Icon as Grid;
			if (grdHeader == null)
				return;

			Rectangle rectSortDirection = WPFHelper.FindVisualChild<Rectangle>(grdHeader);
			if (rectSortDirection == null)
				return;

			filterName = GetTranslatedFilterName(filterName);
			SortDescription sort = assertionsView.SortDescriptions[0];

			if (sort.Direction == direction && sort.PropertyName == filterName)
				rectSortDirection.Visibility = Visibility.Visible;
			else
				rectSortDirection.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Maps the localized Type and Statement headers to the property names "Type" and
		/// "Statement". Any other text, and null or empty input, comes back unchanged. The loop
		/// runs at most once.
		/// </summary>
		private string GetTranslatedFilterName(string filter)
		{
			while (!string.IsNullOrEmpty(filter))
			{
				if (filter == StringTable.RBS_Assertions_Type)
				{
					filter = "Type";
					break;
				}
				else if (filter == StringTable.RBS_Assertions_Statement)
				{
					filter = "Statement";
					break;
				}
				break;
			}

			return filter;
		}
		#endregion

		private void ApplyFilter_Click(object sender, RoutedEventArgs e)
		{
			// Reads Valor from the filter text box in the same template, stores it as the column's
			// filter and then closes the submenu.
			var button = sender as Button;
			if (button != null)
			{
				string columnTag = GetDynamicFilterLabel(button);
				var filterTextBox = GetFilterTextBox(button);
				if (filterTextBox != null)
				{
					SetFilter(columnTag, filterTextBox.Valor);
					CloseFilterMenu(button);
				}
			}
		}

		/// <summary>
		/// Fills the text box with the column's stored filter, or with an empty string when there
		/// is none. The variable tag first holds the column key and is then overwritten by the out
		/// value of TryGetValue.
		/// </summary>
		private void ptbFilter_Loaded(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var filterTextBox = GetFilterTextBox(button);
                if (filterTextBox != null)
                {
                    string tag;

                    tag = GetDynamicFilterLabel(button);

                    bool filterFound = false;
                    if (tag != null)
                        filterFound = columnFilterValues != null && columnFilterValues.TryGetValue(tag, out tag);

                    if (filterFound)
                    {
                        filterTextBox.Valor = tag;
                    }
                    else
                    {
                        filterTextBox.Valor = "";
                    }

                    CloseFilterMenu(button);
                }
            }
        }

        #region Clear filters
        private void ClearFilters_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var filterTextBox = GetFilterTextBox(button);
                if (filterTextBox != null)
                {
                    // Only empties the text box. The stored filter stays in place until it is
                    // applied again.
                    filterTextBox.Valor = "";
                }
            }
        }
		#endregion

		#region Tools duplicate, del

		private void TooltipMenu_Loaded(object sender, RoutedEventArgs e)
		{
			// Hides the Menu when its Tag matches the localized Duplicate, Edit or Delete label.
			// Otherwise it stores the header text in the item's Tag and registers the item for
			// icon updates. An item with no header text is not registered.
			MenuItem mnu = sender as MenuItem;
			Menu menu;
			string add;

			if (mnu == null)
				return;

			menu = mnu.Parent as Menu;
			if (menu == null)
				return;

			if (menu.Tag != null)
			{
				if (menu.Tag.ToString() == StringTable.RBS_Assertions_Duplicate)
				{
					menu.Visibility = Visibility.Collapsed;
					return;
				}
				else if (menu.Tag.ToString() == StringTable.RBS_Assertions_Edit)
				{
					menu.Visibility = Visibility.Collapsed;
					return;
				}
				else if (menu.Tag.ToString() == StringTable.RBS_Assertions_Delete)
				{
					menu.Visibility = Visibility.Collapsed;
					return;
				}
			}

			add = GetHeaderText(mnu);

			if (!string.IsNullOrEmpty(add))
			{
				mnu.Tag = add;
				selectedMenus.Add(mnu);
			}
		}

		#endregion
	}

}
