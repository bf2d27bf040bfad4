// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Highlighting): a named colour of a syntax
// definition (foreground, background, weight, style).
using System.Windows;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public class HighlightingColor
    {
        public string Name { get; set; }

        public Brush Foreground { get; set; }

        public Brush Background { get; set; }

        public FontWeight? FontWeight { get; set; }

        public FontStyle? FontStyle { get; set; }

        public override string ToString()
        {
            return "[HighlightingColor " + Name + "]";
        }
    }
}
