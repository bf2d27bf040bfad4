using WPFHelpers.Controls;

namespace OPCHDAClientEditor
{
    public partial class OPCHDAView
    {
        /// <summary>
        /// Finds the index entry of a position of itemList (HandleCloneHdaItem).
        /// </summary>
        private sealed class IndexMatcher
        {
            public int index;

            public bool MatchesIndex(IndexOPCHDAItemWrapper wrapper)
            {
                return wrapper != null && wrapper.Index == index;
            }
        }

        /// <summary>
        /// The item text box a browsed server item was written to; FocusCaret gives it the focus back,
        /// with the caret after the text (OnTreeNodeSelected).
        /// </summary>
        private sealed class SelectionContext
        {
            public PhiTextBox textBox;

            public void FocusCaret()
            {
                textBox.Focus();
                textBox.CaretIndex = (textBox.Text ?? "").Length;
            }
        }
    }
}
