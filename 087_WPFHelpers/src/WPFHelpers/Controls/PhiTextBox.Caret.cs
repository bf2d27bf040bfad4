namespace WPFHelpers.Controls
{
    /// <summary>
    /// The caret of the box and the text a grid cell starts its edit with (TagPicker's CaretIndex
    /// and SetText).
    /// </summary>
    public partial class PhiTextBox
    {
        /// <summary>
        /// The caret position in the text of the box; 0 before the box has its text box.
        /// </summary>
        public int CaretIndex
        {
            get { return TextBox != null ? TextBox.CaretIndex : 0; }
            set
            {
                if (TextBox != null)
                    TextBox.CaretIndex = value;
            }
        }

        /// <summary>
        /// Puts theString in the text at pos, in place of what followed, and the caret after it: a
        /// key pressed on a grid cell (pos 0) starts its edit with that character alone.
        /// </summary>
        public void ForceFirstChar(int pos, string theString)
        {
            string text = Text ?? "";
            if (pos > text.Length)
                pos = text.Length;
            Text = text.Substring(0, pos) + theString;
            CaretIndex = Text.Length;
        }
    }
}
