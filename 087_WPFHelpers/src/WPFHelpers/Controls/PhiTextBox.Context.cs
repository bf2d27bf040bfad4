using System.Collections.Generic;
using System.Windows.Input;
using ConfigSuite.Configuration;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// The screen tags the box offers and whether its text may hold reserved words.
    /// </summary>
    public partial class PhiTextBox
    {
        private Dictionary<string, string> screenTagContext;

        /// <summary>
        /// The screen tags (name, type name) the box completes after '#': when the box takes the
        /// keyboard focus they become ConfigHelper.AutoCompleteScreenTags, the list the completion
        /// reads, as the script editors put theirs there when they take the focus. Null leaves
        /// the list as it is.
        /// </summary>
        public Dictionary<string, string> ScreenTagContext
        {
            get { return screenTagContext; }
            set
            {
                if (screenTagContext == null && value != null)
                    PreviewGotKeyboardFocus += ApplyScreenTagContext;
                else if (screenTagContext != null && value == null)
                    PreviewGotKeyboardFocus -= ApplyScreenTagContext;
                screenTagContext = value;
            }
        }

        /// <summary>
        /// Whether the text may hold reserved words (a message or an expression, not a name); set
        /// by the editors on the boxes of such properties, as on TagPicker.
        /// </summary>
        public bool AcceptReservedWords { get; set; }

        private void ApplyScreenTagContext(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (screenTagContext != null)
                ConfigHelper.AutoCompleteScreenTags = screenTagContext;
        }
    }
}
