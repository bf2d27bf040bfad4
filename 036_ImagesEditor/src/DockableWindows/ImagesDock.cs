using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using AvalonDock;
using Editors;
using Kernel.Messages;

namespace ImagesEditor.DockableWindows
{
    /// <summary>
    /// The dock pane of the images editor: it holds one ImagesView (the view finds the pane as its
    /// parent when clicked) and hands the view's commands and selection on to the studio.
    /// </summary>
    public class ImagesDock : DockableContent, IView, ISelectable
    {
        private ImagesView imagesView;

        public event MouseButtonEventHandler Selected;

        /// <summary>
        /// Creates the view of the document, shows it in this pane and returns the pane.
        /// </summary>
        public IView CreateView(ImagesDocument document)
        {
            imagesView = new ImagesView(document);
            // The view's mode check boxes and its two lists' visibilities are bound to the document.
            imagesView.DataContext = document;
            imagesView.SelectDocPropertiesEvent += OnSelected;
            Content = imagesView;
            return this;
        }

        public IDocument Document
        {
            get { return imagesView?.Document; }
        }

        public FrameworkElement Container
        {
            get { return imagesView.Container; }
        }

        public EditorReference LateHighlight
        {
            get { return imagesView.LateHighlight; }
            set { imagesView.LateHighlight = value; }
        }

        public int UndoCount
        {
            get { return imagesView.UndoCount; }
        }

        public int RedoCount
        {
            get { return imagesView.RedoCount; }
        }

        public void MenuCommand(string command)
        {
            imagesView.MenuCommand(command);
        }

        public void Undo()
        {
            imagesView.Undo();
        }

        public void Redo()
        {
            imagesView.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            imagesView.Highlight(reference);
        }

        public void UpdateData()
        {
            imagesView.UpdateData();
        }

        /// <summary>
        /// Shows the images as a list with the selected one beside it (not as thumbnails).
        /// </summary>
        public void ActivateWindowsMode()
        {
            ((ImagesDocument)Document).IsWindows = true;
        }

        public void RefreshImages()
        {
            imagesView.RefreshImages();
        }

        /// <summary>
        /// Selects the image of the given file in the list, if the folder holds it.
        /// </summary>
        public void SelectImage(string path)
        {
            string wanted = Path.GetFullPath(path);
            foreach (WPFHelpers.Controls.Images.ImagesItem item in imagesView.lbxWindows.Items)
            {
                if (string.Equals(Path.GetFullPath(item.Path), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    imagesView.lbxWindows.SelectedItem = item;
                    imagesView.lbxWindows.ScrollIntoView(item);
                    return;
                }
            }
        }

        public void OnSelected()
        {
            Selected?.Invoke(imagesView.getPropertyForDoc(), null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && imagesView != null)
            {
                imagesView.SelectDocPropertiesEvent -= OnSelected;
                imagesView.Dispose();
                imagesView = null;
            }
            base.Dispose(disposing);
        }

        public override void Dispose()
        {
            Dispose(true);
        }
    }
}
