/*
 * Finds where the first token of a string ends. It returns the index of the first delimiter
 * character found outside quotes and square brackets, or the string length if there is none. A
 * small state machine tracks whether the scan is inside double quotes, single quotes or brackets.
 * The previous character is kept so that a backslash-escaped quote does not close a quoted run.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        private static int FindTokenEnd(object value)
        {
            // A non-string value makes this cast throw, and a null value makes text.Length throw.
            string text = (string)value;
            ScanState state = ScanState.Normal;
            char previous = '\0';
            // Declared outside the loop so its final value can be returned when no delimiter stops
            // the scan.
            int index;

            for (index = 0; index < text.Length; index++)
            {
                char current = text[index];

                switch (state)
                {
                    case ScanState.Normal:
                        {
                            switch (current)
                            {
                                case '\r':
                                case '\n':
                                case ' ':
                                case '!':
                                case '%':
                                case '&':
                                case '(':
                                case ')':
                                case '*':
                                case '+':
                                case ',':
                                case '-':
                                case '/':
                                case ';':
                                case '<':
                                case '=':
                                case '>':
                                case '?':
                                case '\\':
                                case ']':
                                case '^':
                                case '{':
                                case '|':
                                case '}':
                                    // The delimiter itself is excluded from the token. For
                                    // example, "abc+d" returns 3, and a leading delimiter returns
                                    // 0.
                                    return index;

                                case '"':
                                    state = ScanState.InDoubleQuotes;
                                    break;

                                case '\'':
                                    state = ScanState.InSingleQuotes;
                                    break;

                                case '[':
                                    state = ScanState.InBrackets;
                                    break;
                            }

                            break;
                        }

                    case ScanState.InBrackets:
                        {
                            // Brackets do not nest. In "[a[b]+c]" the first ']' at index 4 ends
                            // bracket mode, so the '+' at index 5 is returned.
                            if (current == ']')
                                state = ScanState.Normal;

                            break;
                        }

                    case ScanState.InSingleQuotes:
                        {
                            // A quote preceded by a backslash stays inside the quoted run.
                            if (current == '\'' && previous != '\\')
                                state = ScanState.Normal;

                            break;
                        }

                    case ScanState.InDoubleQuotes:
                        {
                            if (current == '"' && previous != '\\')
                                state = ScanState.Normal;

                            break;
                        }
                }

                // This is updated in every state, so the escape check always sees the character
                // just before.
                previous = current;
            }

            // Reached for an empty string (0), or when a quote or bracket is never closed.
            return index;
        }
    }
}
