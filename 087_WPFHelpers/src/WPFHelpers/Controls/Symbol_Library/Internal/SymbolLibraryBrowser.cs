/*
 * Shows a modal picker: the combo box lists the subfolders of the symbol library in name order,
 * and the list shows the loadable XAML symbols of the chosen folder by their Title. Choosing a
 * category reloads the list through LoadCategory. The constructor wires that handler before it
 * selects the starting category, so the symbol list is already filled when the starting symbol is
 * looked up by its path. OK and double-click close the window with a true DialogResult only while
 * a symbol is selected, which the caller then reads from SelectedSymbol.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kernel.Helpers;

namespace WPFHelpers.Controls.Symbol_Library.Internal
{
    /// <summary>
    /// The symbol picker of the property grid (written from its caller, 005's PropertyGrid.OnSymbolBrowseClick):
    /// the categories are the folders of the symbol library (Paths.SymbolLibraryPath), each holding its symbols'
    /// XAML files; the symbol chosen with OK is SelectedSymbol. It opens on the category and symbol given.
    /// </summary>
    public class SymbolLibraryBrowser : Window
    {
        private readonly ComboBox categories = new ComboBox { Margin = new Thickness(4) };
        private readonly ListBox symbols = new ListBox { Margin = new Thickness(4) };

        public SymbolLibraryBrowser(string selectedPath, string selectedCategory)
        {
            Title = "Symbol Library";
            Width = 480;
            Height = 420;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            symbols.DisplayMemberPath = "Title";

            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(4), IsDefault = true };
            Button cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(4), IsCancel = true };
            ok.Click += (s, e) => { if (symbols.SelectedItem != null) DialogResult = true; };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(categories, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(categories);
            panel.Children.Add(buttons);
            // Added last so the DockPanel gives the symbol list the space left between the
            // category box at the top and the buttons at the bottom.
            panel.Children.Add(symbols);
            Content = panel;

            string root = Paths.SymbolLibraryPath;
            // A missing library folder gives an empty category list, so no symbols are loaded and
            // OK cannot close the dialog.
            categories.ItemsSource = Directory.Exists(root)
                ? Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n).ToList()
                : new System.Collections.Generic.List<string>();
            categories.SelectionChanged += (s, e) => LoadCategory(root, categories.SelectedItem as string);
            // Setting the selection fires SelectionChanged and loads the symbols. A category that
            // is not in the list leaves the selection null, so the first category is taken
            // instead.
            categories.SelectedItem = selectedCategory;
            if (categories.SelectedItem == null && categories.Items.Count > 0)
                categories.SelectedIndex = 0;
            // Matched by full file path; no match leaves nothing selected.
            symbols.SelectedItem = symbols.Items.OfType<SymbolItem>().FirstOrDefault(i => i.Path == selectedPath);
            symbols.MouseDoubleClick += (s, e) => { if (symbols.SelectedItem != null) DialogResult = true; };
        }

        /// <summary>The symbol chosen (null until one is).</summary>
        public SymbolItem SelectedSymbol
        {
            get { return symbols.SelectedItem as SymbolItem; }
        }

        private void LoadCategory(string root, string category)
        {
            // Cleared first so a category change never mixes symbols from two folders; a null or
            // empty category leaves the list empty.
            symbols.Items.Clear();
            if (string.IsNullOrEmpty(category))
                return;
            foreach (string file in Directory.GetFiles(Path.Combine(root, category), "*.xaml").OrderBy(f => f))
            {
                SymbolItem item = new SymbolItem(file, category);
                // Files are taken in order of full path, and files whose SymbolItem reports Error
                // are left out.
                if (!item.Error)
                    symbols.Items.Add(item);
            }
        }
    }
}
