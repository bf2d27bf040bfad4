/*
 * Keeps the header menus of the tags list in step with the current sort and filter state. Menu
 * items register when loaded by storing their property name in Tag and joining menuItems.
 * UpdateSortIcons walks that list and picks each header image from tagsView's first sort
 * description and the keys of tagValues. Sort clicks toggle a per-item rectangle marker. Filter
 * buttons store a value through SetTagValue or restore one from tagValues, then close the
 * enclosing submenu.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows;
using WPFHelpers;
using WPFHelpers.Controls;
using Utilities;


namespace TagsEditor.Controls
{
	public partial class TagsObject : UserControl, IDisposable
	{
		void UpdateSortIcons()
		{
			// Only the first sort description counts, and with no view or no sorts every item gets
			// an unsorted icon.
			bool isSorting = tagsView != null && tagsView.SortDescriptions.Count > 0;

			foreach (MenuItem mnu in menuItems)
			{
				bool ascending = false;
				bool descending = false;
				bool filtered = false;

				if (mnu.Tag != null)
				{
					string name = mnu.Tag.ToString();

					if (isSorting)
					{
						string property = MapHeaderToProperty(name);

						SortDescription description = tagsView.SortDescriptions[0];

						// Sort descriptions name properties under Data, so the mapped header is
						// prefixed before comparing.
						if (description.PropertyName == "Data." + property)
						{
							ascending = (description.Direction == ListSortDirection.Ascending);
							descending = (description.Direction == ListSortDirection.Descending);
						}
					}

					filtered = tagValues != null && tagValues.ContainsKey(name);
				}

				Image image = mnu.Header as Image;

				if (image == null)
					continue;

				string icon;

				// Example: a descending sort with a stored filter gives filter_sort_desc.png,
				// while neither sorted nor filtered gives drop_down.png.
				if (filtered)
					icon = ascending ? "filter_sort_asc.png" : (descending ? "filter_sort_desc.png" : "filter.png");
				else
					icon = ascending ? "sort_asc.png" : (descending ? "sort_desc.png" : "drop_down.png");

				// The bitmap is replaced only when the current source does not already contain
				// this icon name, which avoids reloading it on each update.
				if (!image.Source.ToString().Contains("/" + icon))
					image.Source = new BitmapImage(new Uri("../Icons/" + icon, UriKind.RelativeOrAbsolute));
			}
		}

		private void OnSortAscendingClick(object sender, RoutedEventArgs e)
		{
			MenuItem mnu = sender as MenuItem;

			if (mnu == null)
				return;

			ApplySortIndicator(mnu, ListSortDirection.Ascending);
		}

		private void OnSortDescendingClick(object sender, RoutedEventArgs e)
		{
			MenuItem mnu = sender as MenuItem;

			if (mnu == null)
				return;

			ApplySortIndicator(mnu, ListSortDirection.Descending);
		}

		void ApplyFilter(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;

			if (btn == null)
				return;

			string name = GetPresenterText(btn);

			PhiTextBox itb = FindFilterTextBox(btn);

			// Without a filter text box nothing is stored, but the submenu still closes.
			if (itb != null)
				SetTagValue(name, itb.Valor);

			CloseSubmenus(btn);
		}

		void RestoreFilterValue(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;

			if (btn == null)
				return;

			string name = GetPresenterText(btn);

			PhiTextBox itb = FindFilterTextBox(btn);

			if (itb == null)
				return;

			string value;
			// The box shows the last stored value for this name, or an empty string when none
			// exists.
			if (tagValues != null && tagValues.TryGetValue(name, out value))
			{
				itb.Valor = value;
			}
			else
			{
				itb.Valor = "";
			}

			CloseSubmenus(btn);
		}

		#region Utilities
		/// <summary>
		/// Walks from the element through its templated ContentPresenter and MenuItem to that
		/// item's parent MenuItem and closes it. Any missing link ends the walk silently.
		/// </summary>
		void CloseSubmenus(FrameworkElement element)
		{
			if (element == null)
				return;

			ContentPresenter cp = element.TemplatedParent as ContentPresenter;

			if (cp == null)
				return;

			MenuItem mnu = cp.TemplatedParent as MenuItem;

			if (mnu == null)
				return;

			MenuItem prt = mnu.Parent as MenuItem;
			if (prt == null)
				return;

			prt.IsSubmenuOpen = false;
		}

		void ApplySortIndicator(MenuItem mnu, ListSortDirection direction)
		{
			if (mnu == null)
				return;

			string name = MenuItemToPropertyName(mnu);

			if (string.IsNullOrEmpty(name))
				return;

			if (tagsView == null)
				return;

			Grid grid = mnu.Icon as Grid;

			if (grid == null)
				return;

			Rectangle rect = WPFHelper.FindVisualChild<Rectangle>(grid);

			if (rect == null)
				return;

			if (tagsView.SortDescriptions.Count == 0)
			{
				rect.Visibility = System.Windows.Visibility.Collapsed;
				return;
			}

			name = MapHeaderToProperty(name);

			SortDescription desc = tagsView.SortDescriptions[0];
			// Direction and property must both match, so an ascending and a descending item for
			// one header cannot both show the marker.
			rect.Visibility = (desc.Direction == direction && desc.PropertyName == "Data." + name) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		}

		private void MenuMenuItemLoaded(object sender, RoutedEventArgs e)
		{
			MenuItem mnu = sender as MenuItem;

			if (mnu == null)
				return;

			string name = MenuItemToPropertyName(mnu);

			if (string.IsNullOrEmpty(name))
				return;

			// UpdateSortIcons reads this Tag back to match sorts and filters.
			mnu.Tag = name;

			menuItems.Add(mnu);
		}
		#endregion
	}
}
