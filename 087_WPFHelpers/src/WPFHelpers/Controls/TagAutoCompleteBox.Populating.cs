using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace WPFHelpers.Controls
{
    public partial class TagAutoCompleteBox
    {
        /// <summary>
        /// Fills the suggestion list of the inner box for the text before the caret: the members of
        /// the tag path being typed ("@Tank1.Le" offers Tank1's members starting with "Le"), the
        /// tags whose name starts with a bare name being typed, or, when no tag is being typed, the
        /// functions of the library name being typed. Raised by the box as the user types (e) and
        /// by Populate (e null, e.g. Ctrl+Space).
        /// </summary>
        private void acTextBox_Populating(object sender, PopulatingEventArgs e)
        {
            // The list is made here; the box is told when it is ready.
            if (e != null)
                e.Cancel = true;

            // A deletion edits the text without proposing anything, unless asked for.
            bool afterDelete = _KeyDeletePressed;
            _KeyDeletePressed = false;
            if ((afterDelete && !_PopulatingCalled) || _IsSelectingSuggestion)
                return;

            if (Text != acTextBox.Text)
                Text = acTextBox.Text;
            _TextBeforLostFocus = Text ?? string.Empty;

            List<AutoCompleteItem> suggestions = new List<AutoCompleteItem>();
            string tag = FindEditingTag();
            if (!string.IsNullOrEmpty(tag))
            {
                string typed = new string(tag.Where(ch => !char.IsWhiteSpace(ch)).ToArray());
                bool isScreenTag = typed.StartsWith("#");
                string path = typed.StartsWith("@") || isScreenTag ? typed.Substring(1) : typed;

                if (path.Contains('.'))
                {
                    string[] tokens = path.Split('.');
                    string[] atomicTokens = tokens.Select(token => token.Split('[')[0].Trim()).ToArray();
                    string fullTag = path.Substring(0, path.LastIndexOf('.'));
                    suggestions = GetSuggestions(atomicTokens[0], fullTag, path, tokens, atomicTokens, Filter, isScreenTag);
                }
                else
                {
                    suggestions = Sort(GetSuggestions(path, path, _UseTagInitiator, Filter));
                }
                _AcceptedTextSuggestion = tag;
            }
            else if (AcceptsLib && TextBox != null)
            {
                string library = FindLib();
                if (!string.IsNullOrEmpty(library))
                {
                    suggestions = RetrieveFunctionsSuggestion(library);
                    _AcceptedTextSuggestion = library;
                    _CaretIndexBeforUpdate = TextBox.CaretIndex - library.Length;
                }
            }

            acTextBox.ItemsSource = suggestions;
            acTextBox.PopulateComplete(ShowPopup && suggestions.Count > 0);
        }
    }
}
