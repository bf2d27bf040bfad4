/*
 * Returns the index where the first token of a string ends, where text inside quotes or square
 * brackets counts as part of the token.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

namespace Graphics {

    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler {
        /// <summary>
        /// The argument is cast to string, so a non-string argument throws InvalidCastException.
        /// </summary>
        private static int FindTokenEnd(object a) {
            const string delimiters = " !%&()*+,-/;<=>?\\]^{|}";
            string text = (string)a;
            ScanState state = ScanState.Normal;
            char previous = '\0';
            int index = 0;
            for (; index < text.Length; index++) {
                char current = text[index];
                switch (state) {
                    case ScanState.Normal:
                        // Line breaks end the token only in the Normal state, so a newline inside
                        // quotes or brackets is scanned past.
                        if (current == '\n' || current == '\r') {
                            return index;
                        }
                        if (current == '"') {
                            state = ScanState.DoubleQuoted;
                        } else if (current == '\'') {
                            state = ScanState.SingleQuoted;
                        } else if (current == '[') {
                            state = ScanState.Bracketed;
                        } else if (delimiters.IndexOf(current) >= 0) {
                            return index;
                        }
                        break;
                    case ScanState.Bracketed:
                        if (current == ']') {
                            state = ScanState.Normal;
                        }
                        break;
                    case ScanState.SingleQuoted:
                        // A quote right after a backslash does not close the quoted run.
                        if (current == '\'' && previous != '\\') {
                            state = ScanState.Normal;
                        }
                        break;
                    case ScanState.DoubleQuoted:
                        if (current == '"' && previous != '\\') {
                            state = ScanState.Normal;
                        }
                        break;
                }
                previous = current;
            }
            // If no end is found, the scan runs out and returns text.Length; for example, "a[b c"
            // returns 5.
            return index;
        }
    }
}
