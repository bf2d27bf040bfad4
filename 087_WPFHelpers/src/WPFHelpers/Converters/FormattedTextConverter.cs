/*
 * Turns a string with bracket tags into WPF inlines for a binding. Convert splits the text into
 * non-empty lines and walks each line one character at a time. A current Span acts as the top of a
 * stack: it moves into each new formatting span and back up through Parent on a closing tag.
 * GetValueFromTag maps a tag name to an InlineStyle, and GetValueFromTagOperator builds the
 * matching Span subclass. Each line becomes one span followed by a LineBreak in the returned
 * array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using System.Windows.Documents;

namespace WPFHelpers.Converters
{
    [ValueConversion( typeof( string ), typeof( IEnumerable<Inline> ) )]
    public class FormattedTextConverter : ValueConverter
    {
        /// <summary>
        /// Convert a object to other object
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="targetType">The Type</param>
        /// <param name="parameter">The aditional conditions</param>
        /// <param name="culture">The culture</param>
        /// <returns></returns>
        public override object? Convert( object? value , Type targetType , object? parameter , CultureInfo culture )
        {
            string? text = (string?) value;
            List<Inline> inlines = new List<Inline>();

            #region Verify if de result is empty
            // Null or empty input returns Binding.DoNothing, which leaves the binding target
            // unchanged, instead of returning an empty array.
            if ( string.IsNullOrEmpty( text ) )
                return Binding.DoNothing;

            // Splitting on both '\r' and '\n' with RemoveEmptyEntries treats "\r\n" as one break
            // and drops blank lines, so "a\r\n\r\nb" gives two lines, not three.
            String[] lines = text.Split( new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries );
            #endregion

            #region Create all nexted spans that will be need
            for ( int i = 0 ; i < lines.Length ; i++ )
            {
                string line = lines[ i ];
                StringBuilder textBuilder = new StringBuilder();
                // The root span of the line; currentSpan moves into nested spans as tags open.
                Span currentSpan = new Span();
                int j = 0;
                while ( j < line.Length )
                {
                    char c = line[ j ];
                    // Null at the last character, so a '[' that ends the line is read as the start
                    // of a tag.
                    char? next = j + 1 < line.Length ? line[ j + 1 ] : null;

                    //Solve when new span is created
                    if ( c == '[' && next != '[' )
                    {
                        string pending = textBuilder.ToString();
                        textBuilder = new StringBuilder();
                        bool closing = next == '/';
                        j += closing ? 2 : 1;
                        // The tag text runs to the next ']' or to the end of the line, and
                        // textBuilder is reused to collect it.
                        while ( j < line.Length && line[ j ] != ']' )
                        {
                            textBuilder.Append( line[ j ] );
                            j++;
                        }

                        // Text before the tag is flushed into the span that was current before the
                        // tag changes it.
                        if ( pending.Length > 0 )
                            currentSpan.Inlines.Add( pending );

                        // A closing tag moves up only when the span has a parent; the name after
                        // the slash is not checked against the open span.
                        if ( closing && currentSpan.Parent != null )
                            currentSpan = (Span) currentSpan.Parent;
                        else
                        {
                            // Only the first word names the tag and the second is its argument.
                            // Later words are ignored, and an unknown name drops the tag with no
                            // output.
                            String[] query = textBuilder.ToString().Split( new char[] { ' ' } , StringSplitOptions.RemoveEmptyEntries );
                            if ( query.Length > 0 )
                            {
                                // The trailing '/' is trimmed, so "[nl/]" and "[nl]" both add a
                                // LineBreak.
                                InlineStyle style = GetValueFromTag( query[ 0 ].TrimEnd( '/' ) );
                                if ( style == InlineStyle.LineBreak )
                                    currentSpan.Inlines.Add( new LineBreak() );
                                else if ( style != InlineStyle.None )
                                {
                                    string? argument = query.Length > 1 ? query[ 1 ] : null;
                                    Span span = GetValueFromTagOperator( style , argument );
                                    currentSpan.Inlines.Add( span );
                                    currentSpan = span;
                                }
                            }
                        }

                        textBuilder = new StringBuilder();
                        // Steps past the ']', or past the end of the line for an unterminated tag.
                        j++;
                        continue;
                    }

                    textBuilder.Append( c );
                    // A doubled "[[" emits one '[' and skips the second, so "a[[b" gives "a[b". A
                    // lone ']' outside a tag stays as text.
                    j += c == '[' ? 2 : 1;
                }

                if ( textBuilder.Length > 0 )
                    currentSpan.Inlines.Add( textBuilder.ToString() );
                // The span that is current when the line ends is added, then a LineBreak, so the
                // array always ends with a LineBreak.
                inlines.Add( currentSpan );
                inlines.Add( new LineBreak() );
            }

            return inlines.ToArray();
            #endregion
        }
        private enum InlineStyle
        {
            None = 0,
            LineBreak = 1,
            Hyperlink = 2,
            Bold = 3,
            Italic = 4,
            Underline = 5
        }
        private static InlineStyle GetValueFromTag( object? tag )
        {
            // Names match case-sensitively, so "B" or "bold" give None.
            return ( string? ) tag == "b" ? InlineStyle.Bold : ( string? ) tag == "i" ? InlineStyle.Italic : ( string? ) tag == "u" ? InlineStyle.Underline : ( string? ) tag == "h" ? InlineStyle.Hyperlink : ( string? ) tag == "nl" ? InlineStyle.LineBreak : InlineStyle.None;
        }

        private static Span GetValueFromTagOperator( InlineStyle style , object? argument )
        {
            Span? span = null;
            switch ( style )
            {
                case InlineStyle.Hyperlink:
                    Hyperlink? hp = new Hyperlink();
                    // Without an absolute URI argument the hyperlink is still created but has no
                    // NavigateUri. A relative value such as "docs/a" fails TryCreate here.
                    if ( Uri.TryCreate( ( string? ) argument , UriKind.Absolute , out Uri? res ) )
                        hp.NavigateUri = res;
                    span = hp;
                    break;
                case InlineStyle.Bold:

                    span = new Bold();
                    break;
                case InlineStyle.Italic:

                    span = new Italic();
                    break;
                case InlineStyle.Underline:

                    span = new Underline();
                    break;
                // Convert never passes None or LineBreak, so it never reaches this branch.
                default:
                    span = new Span();
                    break;
            }
            return span;
        }
    }
}
