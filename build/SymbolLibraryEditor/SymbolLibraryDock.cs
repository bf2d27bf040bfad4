using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using Editors;
using Kernel.Messages;

namespace SymbolLibraryEditor
{
    /// <summary>
    /// The library's pane in the studio: a tree of its categories with their symbols (file names without
    /// extension; the full path as tooltip).
    /// </summary>
    public class SymbolLibraryDock : DockableContent, IView, ISelectable
    {
        /// <summary>The studio's selection handler (Main.Add); the library selects nothing for the property grid.</summary>
        public event MouseButtonEventHandler Selected;

        private SymbolLibraryDocument document;
        private readonly TreeView tree = new TreeView();

        public IView CreateView(SymbolLibraryDocument libraryDocument)
        {
            document = libraryDocument;
            Title = libraryDocument.Editor.Name;
            Content = tree;
            Fill();
            return this;
        }

        private void Fill()
        {
            tree.Items.Clear();
            foreach (var category in document.Categories)
            {
                TreeViewItem categoryItem = new TreeViewItem { Header = category.Key };
                foreach (string symbol in category.Value)
                    categoryItem.Items.Add(new TreeViewItem { Header = Path.GetFileNameWithoutExtension(symbol), ToolTip = symbol });
                tree.Items.Add(categoryItem);
            }
        }

        public IDocument Document
        {
            get { return document; }
        }

        public EditorReference LateHighlight { get; set; }

        /// <summary>The library is only shown: no menu command applies to it.</summary>
        public void MenuCommand(string command)
        {
        }
    }

    public class SymbolLibraryViewFactory : IViewFactory
    {
        public IView Create(ref IDocument document)
        {
            return new SymbolLibraryDock().CreateView(document as SymbolLibraryDocument);
        }

        public Type ViewType
        {
            get { return typeof(SymbolLibraryDock); }
        }
    }
}
