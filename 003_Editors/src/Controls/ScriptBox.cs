using System.IO;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;

namespace Editors.Controls
{
    /// <summary>
    /// The text box of a script or expression: a text editor with line numbers, coloured by the
    /// definition this assembly embeds (Editors.CustomHighlighting.xshd, which the graphics'
    /// ScriptObject also reads through typeof(ScriptBox).Assembly).
    /// </summary>
    public class ScriptBox : TextEditor
    {
        private static IHighlightingDefinition highlighting;

        public ScriptBox()
        {
            ShowLineNumbers = true;
            SyntaxHighlighting = Highlighting;
        }

        /// <summary>
        /// The embedded definition, read once.
        /// </summary>
        private static IHighlightingDefinition Highlighting
        {
            get
            {
                if (highlighting == null)
                {
                    using (Stream s = typeof(ScriptBox).Assembly.GetManifestResourceStream("Editors.CustomHighlighting.xshd"))
                    using (XmlReader reader = new XmlTextReader(s))
                    {
                        highlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    }
                }
                return highlighting;
            }
        }
    }
}
