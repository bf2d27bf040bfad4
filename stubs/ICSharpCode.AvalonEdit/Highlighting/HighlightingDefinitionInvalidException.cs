// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting): thrown when a syntax definition
// cannot be read.
using System;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public class HighlightingDefinitionInvalidException : Exception
    {
        public HighlightingDefinitionInvalidException(string message) : base(message)
        {
        }
    }
}
