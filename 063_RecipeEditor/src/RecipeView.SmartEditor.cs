/*
 * Backs the smart text editor side of the recipe view: it raises property-change notifications,
 * pushes undo mementos of the smart config and recipe items, loads the recipe file into the rich
 * text box, checks tag names in grid cells and handles a few editor and grid events.
 * UpdateSmarteditor resolves the recipe path, rejects Word and help files and missing files, then
 * either reads the file as plain text or restores the XAML content stored in SmartConfig. Both
 * memento methods key their snapshot by the document's index in referencedElements.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using Editors;
using Editors.Controls;
using Kernel.Helpers;
using Kernel.Messages;
using Memento;
using RecipeEditor.Mementos;
using RecipeEditor.Objects;
using RecipeEditor.Objects.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace RecipeEditor
{
    /// <summary>
    /// Interaction logic for RecipeView.xaml
    /// </summary>
    public partial class RecipeView : ScrollViewer, Editors.IView, INotifyPropertyChanged
    {
        /// <summary>
        /// Subscriptions are forwarded to the PropertyChangedEventHandler delegate, which
        /// RaisePropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { PropertyChangedEventHandler += value; }
            remove { PropertyChangedEventHandler -= value; }
        }

        private void RaisePropertyChanged(String info)
        {
            // The delegate is null while nobody is subscribed, and invoking it then would throw a
            // NullReferenceException.
            if (PropertyChangedEventHandler != null)
            {
                PropertyChangedEventHandler(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Memento

        /// <summary>
        /// Save a smart settings memento
        /// </summary>
        private void SaveSmart()
        {
            // The document index tells the memento which document to restore. The Clone result is
            // cast with as, so anything other than a SmartConfig would be stored as null.
            RecipeSmartItemsMemento mementoSmartItems = new RecipeSmartItemsMemento(this.referencedElements.IndexOf(Document), (Settings.SmartConfig.Clone() as SmartConfig));

            PushRecipeMemento(mementoSmartItems); 
        }

        /// <summary>
        /// Save a items memento
        /// </summary>
        private void SaveItemsRec()
        {
            // The index and clone work as in SaveSmart, but the snapshot here is the recipe item
            // collection instead of the smart config.
            RecipeItemsMemento mementoRecipeItems = new RecipeItemsMemento(this.referencedElements.IndexOf(Document), (Settings.RecipeViewItems.Clone() as PHIObservableCollectionWpf<RcpItem>));
            PushRecipeMemento(mementoRecipeItems); 
        }

        #endregion
         
        #region Anchors

        /// <summary>
        /// Notifies that the anchor options may have changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateAnchors(object sender, RoutedEventArgs e)
        {
            // Bound controls re-read these four enable states. The event arguments are not used,
            // so any routed event can trigger a refresh.
            this.RaisePropertyChanged("AddFirstAnchorIsEnabled");
            this.RaisePropertyChanged("AddSecondAnchorIsEnabled");
            this.RaisePropertyChanged("AddThirdAnchorIsEnabled");
            this.RaisePropertyChanged("ValueAnchorIsEnabled");
        }

        #endregion 

        #region Text Editor

        /// <summary>
        /// Load the recipe document into the smart editor
        /// </summary>
        /// <param name="force"></param>
        private void UpdateSmarteditor(bool force = false)
        {
            string path = Settings.RecipePath;

            // A relative recipe path resolves against Settings.Folder, and any other path resolves
            // against Paths.ProjectPath. Under Uri rules the base's last segment is kept only if
            // it ends with a separator: base C:\Proj\ with recipes\a.txt gives
            // C:\Proj\recipes\a.txt.
            if (Settings.IsRelativePath)
            {
                path = new Uri(new Uri(Settings.Folder), path).LocalPath;
            }
            else
            {
                path = new Uri(new Uri(Paths.ProjectPath), path).LocalPath;
            }

            // Takes the text after the last dot and upper-cases it, so recipe.docx gives DOCX. A
            // path with no dot gives -1 + 1 = 0, which makes the whole path the extension.
            string extension = path.Substring(path.LastIndexOf('.') + 1).ToUpper();
            if ((extension == "DOC") || (extension == "DOCX") || (extension == "CHM")) //can't edit word docs or help files
            {
                Logger.Log(MessageSeverity.Error, StringTable.Recipe_Path_WrongExtension);
                return;
            }

            //doesn't exist 
            if (File.Exists(path) == false)
            {
                // A missing file is only a runtime warning, and the editor keeps whatever content
                // it already shows.
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.SmartView, StringTable.RecipeDocument_ErrorFileNotFound);
                return;
            }

            MemoryStream mem = null;

            try
            {
                StreamReader sr = null;

                TextRange textRange = new TextRange(
                    // TextPointer to the start of content in the RichTextBox.
                    rtbSmartEditor.Document.ContentStart,
                    // TextPointer to the end of content in the RichTextBox.
                    rtbSmartEditor.Document.ContentEnd
                    );

                // A plain-text read from disk with the default ANSI encoding happens when forced
                // or when the file's write time differs from the stored ModifiedDate. Otherwise
                // the saved formatted content is reused.
                if (force || File.GetLastWriteTime(path) != settings.SmartConfig.ModifiedDate)
                {
                    sr = new StreamReader(path, Encoding.Default);
                    textRange.Text = sr.ReadToEnd();
                    sr.Close();
                    sr.Dispose();
                    sr = null;
                }
                else
                {
                    // SmartContent holds XAML. It is turned into bytes with the same default
                    // encoding and loaded into the whole document range, which replaces the
                    // current content.
                    byte[] buffer = Encoding.Default.GetBytes(settings.SmartConfig.SmartContent);

                    mem = new MemoryStream();
                    mem.Write(buffer, 0, buffer.Length);
                    mem.Seek(0, SeekOrigin.Begin);
                    textRange.Load(mem, DataFormats.Xaml);
                    mem.Close();
                    mem.Dispose();
                    mem = null;
                }

                // The same test is run again, so FixItemsLine runs only after a plain-text reload,
                // never on restored XAML.
                if (force || File.GetLastWriteTime(path) != settings.SmartConfig.ModifiedDate)
                {
                    settings.FixItemsLine(this.rtbSmartEditor);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or parsing is logged as critical, with the path
                // formatted into the message.
                Logger.Log(MessageSeverity.Critical, string.Format(StringTable.RecipeView_SaveDocException, path));
            }
        }
        #endregion

        /// <summary>
        /// Validate tag name with recipe parameters.
        /// </summary>
        /// <param name="row"></param>
        private void ValidateTagName(DataGridCell gridcell, int row = -1)
        {
            // Selects the grid row that holds the cell's RcpItem before the cell enters edit mode.
            dgTags.SelectedIndex = dgTags.Items.IndexOf((gridcell.Content as ContentPresenter).Content as RcpItem);
            if (!gridcell.IsSelected)
            {
                gridcell.IsSelected = true;
            }
            gridcell.IsEditing = true;

            ContentPresenter presenter = gridcell.Content as ContentPresenter;
            // Applying the template and updating the layout builds the editing visual tree, so
            // FindVisualChild can locate the TagPicker.
            presenter.ApplyTemplate();
            presenter.UpdateLayout();

            TagPicker picker = WPFHelpers.MockHelper.Mock.FindVisualChild<TagPicker>(presenter);

            if (picker != null)
            {
                picker.GetFocus();
                // With the default row of -1 the picker is only focused and no validation takes
                // place.
                if (row == -1)
                {
                    return;
                }

                string ProjectPath = WPFHelper.GetActiveView();
                string path = WPFHelper.GetActiveViewPath();

                // A valid tag name at RecipeItems[row] takes the cell out of edit mode and
                // returns. An invalid one keeps the cell editing and refreshes its layout. The row
                // must be a valid index into RecipeItems.
                bool deleteInvalidTags = !picker.ValidateNameTag(this.RecipeItems[row].TagName, ProjectPath, path);

                gridcell.IsEditing = deleteInvalidTags;
                if (!deleteInvalidTags)
                {
                    return;
                }

                gridcell.IsEditing = true;
                presenter.ApplyTemplate();
                //force update
                presenter.UpdateLayout();
            }
        }

        #region Events

        /// <summary>
        /// Triggered when the active document changes view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rv_SmartConfigUpdate(object sender, RoutedEventArgs e)
        {
            // Forcing the reload skips the write-time check. The anchors are then recoloured with
            // the flag set to false.
            this.UpdateSmarteditor(true);
            this.settings.ColorAnchors(false, this.rtbSmartEditor);
        }

        /// <summary>
        /// Prevents the default comboboxes to show up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewKeyDown(object sender, RoutedEventArgs e)
        {
            // Marks every preview key event as handled, so keys never reach the grid's default
            // handling.
            e.Handled = true;
        }

        /// <summary>
        /// Fix caret issues
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rtbSmartEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // When the editor has lost focus but still holds a selection, the selection collapses
            // to its start, which leaves a caret with no highlighted text.
            if (!WPFHelpers.MockHelper.Mock.IsElementFocused(this.rtbSmartEditor) &&
                    !rtbSmartEditor.Selection.IsEmpty)
            {
                this.rtbSmartEditor.Selection.Select(this.rtbSmartEditor.Selection.Start, this.rtbSmartEditor.Selection.Start);
            }
        }
        #endregion

    }
}
