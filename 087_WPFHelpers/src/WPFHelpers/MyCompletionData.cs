/*
 * Supplies AvalonEdit completion-list entries whose text also serves as their content and
 * description. The typed prefix is kept in static members shared by every entry, so the caller
 * must set CurrentString before a selection calls Complete. Complete inserts only the untyped rest
 * of the entry's text, then passes the whole document text to the static handler list kept by the
 * register and unregister methods.
 */
namespace WPFHelpers
{
    using ICSharpCode.AvalonEdit.CodeCompletion;
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Editing;
    using System;
    using System.Linq;
    using System.Windows.Media;

    public partial class MyCompletionData : ICompletionData, IComparable
    {
        private string _text;
        private static ITextEditor _objectInstance;
        /// <summary>
        /// Text typed so far; Complete skips as many leading characters of Text as this string has
        /// non-whitespace characters.
        /// </summary>
        private static string _currentString;
        private static int _currentStringOffset;
        public static CompleteMyCompletionDataHandler onCompleteMyCompletionDataEvent;

        public string Text
        {
            get => 
                this._text;
            private set => 
                this._text = value;
        }

        public static ITextEditor ObjectInstance
        {
            get => 
                _objectInstance;
            set => 
                _objectInstance = value;
        }

        public static string CurrentString
        {
            get => 
                _currentString;
            set => 
                _currentString = value;
        }

        public static int CurrentStringOffset
        {
            get => 
                _currentStringOffset;
            set => 
                _currentStringOffset = value;
        }

        public MyCompletionData(string text)
        {
            this.Text = text;
        }

        public ImageSource Image =>
            null;

        public object Content =>
            this.Text;

        public object Description =>
            this.Text;

        public double Priority =>
            0.0;

        public static void RegisterOnCompleteMyCompletionDataEvent(CompleteMyCompletionDataHandler handler)
        {
            // Removing any handler with the same method first means repeated registration leaves a
            // single copy.
            if (onCompleteMyCompletionDataEvent != null)
            {
                UnregisterOnCompleteMyCompletionDataEvent(handler);
            }
            onCompleteMyCompletionDataEvent += handler;
        }

        public static void UnregisterOnCompleteMyCompletionDataEvent(CompleteMyCompletionDataHandler handler)
        {
            if (onCompleteMyCompletionDataEvent != null)
            {
                foreach (CompleteMyCompletionDataHandler handler2 in onCompleteMyCompletionDataEvent.GetInvocationList())
                {
                    // Handlers match by method only, so a handler bound to a different target but
                    // using the same method is removed too.
                    if (handler2.Method == handler.Method)
                    {
                        onCompleteMyCompletionDataEvent -= handler2;
                    }
                }
            }
        }

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            if (!string.IsNullOrEmpty(CurrentString))
            {
                try
                {
                    // For CurrentString "  wri" and Text "WriteLine", three non-whitespace
                    // characters are counted and "teLine" is inserted; if the count exceeds Text's
                    // length, Substring throws and the catch leaves the document unchanged.
                    string str = this.Text.Substring(CurrentString.Count<char>(ch => !char.IsWhiteSpace(ch)));
                    textArea.Document.Insert(completionSegment.Offset, str);
                    // A local copy is taken so the null check and the call see the same handler
                    // list.
                    CompleteMyCompletionDataHandler onCompleteMyCompletionDataEvent = MyCompletionData.onCompleteMyCompletionDataEvent;
                    if (onCompleteMyCompletionDataEvent != null)
                    {
                        onCompleteMyCompletionDataEvent(textArea.Document.Text);
                    }
                }
                catch
                {
                }
            }
        }

        public int CompareTo(object obj)
        {
            MyCompletionData data = obj as MyCompletionData;
            if ((data == null) || (data.Content == null) || (this.Content == null))
            {
                return 1;
            }
            // The other entry is compared against this one, so sorting gives descending order; a
            // null or foreign object returns 1, placing this entry after it.
            return data.Content.ToString().CompareTo(this.Content.ToString());
        }
    }
}
