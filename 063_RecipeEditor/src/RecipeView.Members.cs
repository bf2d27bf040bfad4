using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace RecipeEditor
{
    /// <summary>
    /// The members the pieces of the view call and none declares, written from their callers.
    /// </summary>
    public partial class RecipeView
    {
        /// <summary>The view itself (RecipeDock.Container; the studio casts it back to RecipeView).</summary>
        public FrameworkElement Container
        {
            get { return this; }
        }

        /// <summary>
        /// Marks the rows whose tag is not valid (the studio calls it once the grid is loaded).
        /// </summary>
        public void ValidateRows()
        {
            for (int i = 0; i < RecipeItems.Count; i++)
            {
                if (!RecipeItems[i].hasError)
                    continue;

                DataGridCell cell = WPFHelpers.MockHelper.Mock.GetCell(dgTags, i, 0);
                if (cell != null)
                    ValidateTagName(cell, i);
            }
        }

        /// <summary>The selected row stays in sight when the grid is resized.</summary>
        private void dgTags_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (dgTags.SelectedItem != null)
                dgTags.ScrollIntoView(dgTags.SelectedItem);
        }

        /// <summary>A copy of the item about to be edited: the undo step of the edit gives its name back.</summary>
        private void dgTags_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            SelectedTagCopy = (e.Row.Item as RcpItem)?.Clone() as RcpItem;
        }

        /// <summary>An edited tag name is an undo step and a change of the document.</summary>
        private void dgTags_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit)
                return;

            int row = RecipeItems.IndexOf(e.Row.Item as RcpItem);
            if (row < 0)
                return;

            PushEditingTagMemento(row);
            Document.IsDirty = true;
        }

        private void dgTags_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            SelectedTag = dgTags.SelectedItem as RcpItem;
        }

        /// <summary>Delete removes the selected item (an undo step), unless its cell is being edited.</summary>
        private void dgTags_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A cell being edited has the focus inside its editor, not on the cell.
            if (e.Key != Key.Delete || !(e.OriginalSource is DataGridCell) || !(dgTags.SelectedItem is RcpItem item))
                return;

            int index = RecipeItems.IndexOf(item);
            if (index < 0)
                return;

            PushItemsRemoveMemento(index, true);
            RecipeItems.RemoveAt(index);
            Document.IsDirty = true;
            e.Handled = true;
        }

        /// <summary>
        /// A right click with nothing selected puts the caret under the mouse, so the anchor commands
        /// of the context menu take the text clicked.
        /// </summary>
        private void rtbSmartEditor_MouseButton(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right || e.ButtonState != MouseButtonState.Pressed || !rtbSmartEditor.Selection.IsEmpty)
                return;

            TextPointer position = rtbSmartEditor.GetPositionFromPoint(e.GetPosition(rtbSmartEditor), true);
            if (position != null)
                rtbSmartEditor.CaretPosition = position;
        }

        /// <summary>The document asks the view to show its items again.</summary>
        private void FillView(RecipeDocument document)
        {
            dgTags.Items.Refresh();
        }

        /// <summary>The view opens at the bottom of its undo history, with the document unchanged.</summary>
        private void GeneralUndo(RecipeDocument document)
        {
            history.Clear();
            history.ClearIsDirty(document);
        }

        /// <summary>
        /// Whether the property window shows the document (a recipe of tags) or the smart
        /// configuration; a smart recipe's text is shown in the editor.
        /// </summary>
        private void InitDocProp(bool docProps)
        {
            isDocProps = docProps;
            if (!docProps)
                UpdateSmarteditor();
        }

        /// <summary>The recipe changed its type: the view and the property window follow.</summary>
        private void TypeChange()
        {
            InitDocProp(settings.TypeIndex == (int)RecipeDocument.TypeRecipe.DocProperties);
            rtbLoad(this, null);
        }

        /// <summary>The line (paragraph) of the smart editor's caret; -1 without one.</summary>
        private int GetRecipeCaret()
        {
            Paragraph paragraph = rtbSmartEditor.Selection.Start.Paragraph;
            return paragraph == null ? -1 : rtbSmartEditor.Document.Blocks.ToList().IndexOf(paragraph);
        }

        /// <summary>The text marked in the smart editor.</summary>
        private string GetRecipeAnchor()
        {
            return rtbSmartEditor.Selection.Text.Trim();
        }

        /// <summary>
        /// The token (counted from 1, as RecipeDocument.GetElementAt counts) and the character
        /// offset where the mark starts on its line; empty when the line holds no paragraph.
        /// </summary>
        private int[] GetRecipeInfoAndOffset(int line, string anchor)
        {
            var blocks = rtbSmartEditor.Document.Blocks.ToList();
            if (line < 0 || line >= blocks.Count || !(blocks[line] is Paragraph paragraph))
                return new int[0];

            TextPointer start = rtbSmartEditor.Selection.Start;
            string before = new TextRange(paragraph.ContentStart, start).Text;
            string rest = new TextRange(start, paragraph.ContentEnd).Text;
            int token = settings.CountTokensInLine(before + (rest.Length > 0 ? rest.Substring(0, 1) : ""));

            return new[] { token, before.Length };
        }

        /// <summary>Tells the listeners of the grid of smart items that one of them changed.</summary>
        private static void OnUpdateRecipeDatagrid(int index)
        {
            if (updateItemDatagrid != null)
                updateItemDatagrid();
        }

        /// <summary>A click outside the grid ends the editing of its row.</summary>
        private void setExit()
        {
            if (!dgTags.IsMouseOver)
                dgTags.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
