/*
 * A modal window for picking a folder or files on the remote target, querying it through the
 * client. The constructor builds the tree, the file list and the buttons in code, reads the top
 * level once, and adds a start folder when one is given. Each folder node gets a placeholder child
 * so it shows an expander. Expanding it calls Browse, which replaces the placeholder with real
 * subfolders once. Selecting a node lists its files when files are shown, and OK turns the
 * selection into SelectedPath and closes with a true result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ConfigSuite.Internationalization;
using Suite.RemoteTools;

namespace Suite.Dialogs
{
    /// <summary>
    /// Browses the target's folders through RemoteToolsClient.BrowseRemotePc (written from the remote tools dialog's
    /// calls, declared nowhere). The tree holds RemoteItem folders, each browsed when first expanded; with showFiles
    /// the files of the selected folder are listed beside it, filtered by extensions. SelectedPath is the chosen
    /// folder or file; with multiSelect several chosen files come quoted ("a" "b"), as the dialog's fetchFiles reads.
    /// </summary>
    public class RemoteOpenFileDialog : Window
    {
        private readonly RemoteToolsClient client;
        private readonly bool showFiles;
        private readonly bool filesOnly;
        private readonly string[] extensions;
        private readonly TreeView tree = new TreeView();
        private readonly ListBox files = new ListBox();

        /// <summary>
        /// Starts empty and stays empty when the dialog is cancelled or when OK finds nothing it
        /// may return.
        /// </summary>
        public string SelectedPath { get; private set; } = "";

        public RemoteOpenFileDialog(RemoteToolsClient client, string path, bool showFiles, bool filesOnly, string[] extensions = null, bool multiSelect = false)
        {
            this.client = client;
            this.showFiles = showFiles;
            this.filesOnly = filesOnly;
            this.extensions = extensions;
            Title = StringTable.Browse;
            Width = 640;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is whichever application window is active. With no active window, or no
            // Application, the owner stays null.
            Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            HierarchicalDataTemplate template = new HierarchicalDataTemplate(typeof(RemoteItem)) { ItemsSource = new Binding(nameof(RemoteItem.Items)) };
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(RemoteItem.Name)));
            template.VisualTree = text;
            tree.ItemTemplate = template;
            // Expanded bubbles up from whichever TreeViewItem opened, so one handler on the tree
            // serves every level. OriginalSource is that item, and its DataContext is the
            // RemoteItem to browse.
            tree.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((s, e) => Browse((e.OriginalSource as TreeViewItem)?.DataContext as RemoteItem)));
            tree.SelectedItemChanged += (s, e) => ListFiles(tree.SelectedItem as RemoteItem);
            files.SelectionMode = multiSelect ? SelectionMode.Extended : SelectionMode.Single;
            files.DisplayMemberPath = nameof(RemoteItem.Name);

            Button ok = new Button { Content = "OK", MinWidth = 75, IsDefault = true, Margin = new Thickness(4) };
            ok.Click += (s, e) => Accept();
            Button cancel = new Button { Content = StringTable.Cancel, MinWidth = 75, IsCancel = true, Margin = new Thickness(4) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            Grid grid = new Grid { Margin = new Thickness(8) };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // With showFiles off, the file column gets zero width, so the list still exists but
            // takes no space.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = showFiles ? new GridLength(1, GridUnitType.Star) : new GridLength(0) });
            grid.Children.Add(tree);
            Grid.SetColumn(files, 1);
            grid.Children.Add(files);
            Grid.SetRow(buttons, 1);
            Grid.SetColumnSpan(buttons, 2);
            grid.Children.Add(buttons);
            Content = grid;

            // The tree starts at the target's top (its drives, or "/"), and at the given folder when it has one.
            string firstNode = "";
            // BrowseRemotePc maps each entry's path to a flag. Only entries flagged true become
            // folder nodes, here and in Browse, while ListFiles keeps the false ones as files. The
            // empty path asks for the top level, and firstNode, passed by ref, becomes the root's
            // name and path.
            Dictionary<string, bool> top = client.BrowseRemotePc("", false, ref firstNode);
            // A root whose query returned no entries keeps NeedBrowseChild set, so expanding it
            // later asks the target again.
            RemoteItem root = new RemoteItem(false) { Name = firstNode, FullPath = firstNode, NeedBrowseChild = top.Count == 0 };
            foreach (KeyValuePair<string, bool> node in top.Where(n => n.Value))
                root.Items.Add(Folder(node.Key));
            tree.ItemsSource = new[] { root };
            if (!string.IsNullOrEmpty(path))
            {
                RemoteItem start = Folder(path);
                Browse(start);
                // The start folder is browsed at once and shown as a second top-level node beside
                // the root, not placed inside it.
                tree.ItemsSource = new[] { root, start };
            }
        }

        private static RemoteItem Folder(string fullPath)
        {
            // Trailing separators are trimmed first, so a path ending in a slash still yields its
            // last name. For a drive such as C:\ the trimmed text C: has no file name, so the full
            // path is shown instead.
            string name = Path.GetFileName(fullPath.TrimEnd('\\', '/'));
            RemoteItem item = new RemoteItem(false) { FullPath = fullPath, Name = string.IsNullOrEmpty(name) ? fullPath : name, NeedBrowseChild = true };
            // The placeholder child makes the tree draw an expander before the folder has been
            // read; Browse clears it on first expansion.
            item.Items.Add(new RemoteItem(false) { Name = "..." });
            return item;
        }

        /// <summary>The folder's subfolders, asked of the target once, when it is first opened.</summary>
        private void Browse(RemoteItem folder)
        {
            if (folder == null || !folder.NeedBrowseChild)
                return;
            // Cleared before the query runs, so each folder is asked only once, even when the call
            // returns nothing.
            folder.NeedBrowseChild = false;
            folder.Items.Clear();
            string firstNode = "";
            foreach (KeyValuePair<string, bool> node in client.BrowseRemotePc(folder.FullPath, false, ref firstNode).Where(n => n.Value))
                folder.Items.Add(Folder(node.Key));
        }

        private void ListFiles(RemoteItem folder)
        {
            files.ItemsSource = null;
            if (!showFiles || folder == null || string.IsNullOrEmpty(folder.FullPath))
                return;
            string firstNode = "";
            // Files are the entries flagged false whose path ends with one of the extensions,
            // ignoring case; a null extensions array keeps every file.
            files.ItemsSource = client.BrowseRemotePc(folder.FullPath, true, ref firstNode)
                .Where(n => !n.Value && (extensions == null || extensions.Any(x => n.Key.EndsWith(x, StringComparison.OrdinalIgnoreCase))))
                .Select(n => new RemoteItem(true) { FullPath = n.Key, Name = Path.GetFileName(n.Key) })
                .ToList();
        }

        private void Accept()
        {
            List<string> chosen = files.SelectedItems.Cast<RemoteItem>().Select(i => i.FullPath).ToList();
            // Several files are joined as quoted paths separated by spaces, for example "/a/x.txt"
            // "/a/y.txt". One file is returned bare. With no file chosen, the selected tree folder
            // is used unless filesOnly is set.
            if (chosen.Count > 1)
                SelectedPath = string.Join(" ", chosen.Select(p => "\"" + p + "\""));
            else if (chosen.Count == 1)
                SelectedPath = chosen[0];
            else if (!filesOnly && tree.SelectedItem is RemoteItem folder && !string.IsNullOrEmpty(folder.FullPath))
                SelectedPath = folder.FullPath;
            else
                return;
            // Reached only when a path was set. Returning earlier leaves the dialog open; setting
            // DialogResult closes it and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
