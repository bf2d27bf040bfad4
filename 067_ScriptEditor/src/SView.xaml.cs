/*
 * Shows one service document in a WPF user control and keeps the script box, error banner and undo
 * history in step with it. Setting Document drops the previous document's handler and history,
 * builds a new history, subscribes to PropertyChanged, binds the fields, then fills in the logic,
 * name and error. Edits in the script box go into document.Logic, and Logic changes come back
 * through ShowLogic; updatingLogic stops the box from writing its own refresh back. A highlight
 * stored in LateHighlight is applied on Loaded and then cleared.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Messages;

namespace ScriptEditor
{
    /// <summary>
    /// The script view of a service document, which ScriptDock shows: the service's name, its
    /// description, enable expression, condition and interval (the trigger fields as the document
    /// shows them), and its logic in a script box. The fields are bound to the document; each change
    /// goes into the view's undo history (SDocumentHistory).
    /// </summary>
    public partial class SView : UserControl, IDisposable
    {
        public delegate void SelectDocPropertiesHandler();

        public event SelectDocPropertiesHandler SelectDocPropertiesEvent;

        private SDocument document;
        private SDocumentHistory history;
        private GenericDocProperty docProperty;
        private EditorReference lateHighlight;
        /// <summary>
        /// Set only while ShowLogic copies the document's logic into the script box, so
        /// ScriptBox_TextChanged doesn't write that text back as a new change.
        /// </summary>
        private bool updatingLogic;
        private bool disposed;

        public SView(SDocument document)
        {
            InitializeComponent();
            Document = document;
            scriptBox.TextChanged += ScriptBox_TextChanged;
            Loaded += SView_Loaded;
            PreviewMouseDown += SView_PreviewMouseDown;
        }

        public IDocument Document
        {
            get { return document; }
            set
            {
                // Unhooks the old document's handler and disposes its history, so the old
                // document's changes stop reaching this view; on the first set, document is null
                // and Release does nothing.
                Release();
                document = (SDocument)value;
                // Cleared so getPropertyForDoc builds a container for the new document instead of
                // returning the old one.
                docProperty = null;
                history = new SDocumentHistory(document);
                document.RegisterOnPropertyChanged(Document_PropertyChanged);
                DataContext = document;
                ShowLogic();
                ScriptReference = document.Name;
                ShowError();
            }
        }

        /// <summary>
        /// The name under which the view shows the service (the studio sets it again after a rename).
        /// </summary>
        public string ScriptReference
        {
            get { return txtReference.Text; }
            set { txtReference.Text = value; }
        }

        /// <summary>
        /// True while the view shows that the service's logic did not compile.
        /// </summary>
        public bool HasErrorMsg
        {
            get { return txtError.Visibility == Visibility.Visible; }
        }

        public FrameworkElement Container
        {
            get { return this; }
        }

        public int UndoCount
        {
            get { return history.UndoCount; }
        }

        public int RedoCount
        {
            get { return history.RedoCount; }
        }

        public EditorReference LateHighlight
        {
            get { return lateHighlight; }
            set { lateHighlight = value; }
        }

        public void MenuCommand(string cmd)
        {
            switch (cmd)
            {
                case "Save":
                case "SaveAll":
                    document.Save();
                    break;
                case "SaveAs":
                    document.SaveAs();
                    break;
                default:
                    return;
            }
            // Once saved, the saved state is where the history starts.
            if (!document.IsDirty)
                history.Clear();
        }

        public void Undo()
        {
            history.Undo();
            history.ClearIsDirty(document);
        }

        public void Redo()
        {
            history.Redo();
        }

        /// <summary>
        /// Selects what a message refers to: a tag in the enable expression, the condition or the
        /// trigger, or a line (from 1) and its columns in the logic.
        /// </summary>
        public void Highlight(EditorReference reference)
        {
            ScriptEditorReference script = reference as ScriptEditorReference;
            if (script == null)
                return;
            switch (script.GetReferenceInfo())
            {
                case "Enable":
                    Select(txtEnable, script);
                    return;
                case "Condition":
                    Select(txtExpression, script);
                    return;
                case "Trigger":
                    Select(txtTag, script);
                    return;
            }
            // Line counts from 1; a line outside 1..LineCount selects nothing.
            if (script.Line < 1 || script.Line > scriptBox.LineCount)
                return;
            // Start and length are clamped to the text, e.g. line offset 20, Column 4, Length 10,
            // text length 28: start 24 and length min(10, 28 - 24) = 4.
            int start = scriptBox.Document.GetLineByNumber(script.Line).Offset + Math.Max(script.Column, 0);
            start = Math.Min(start, scriptBox.Text.Length);
            scriptBox.Select(start, Math.Min(Math.Max(script.Length, 0), scriptBox.Text.Length - start));
            scriptBox.ScrollToLine(script.Line);
            scriptBox.Focus();
        }

        public IPropertyContainer getPropertyForDoc()
        {
            // Built once per document and cached until Document is set again.
            if (docProperty == null)
                docProperty = new GenericDocProperty(document);
            return docProperty;
        }

        public void Dispose()
        {
            // A second Dispose does nothing, so handlers are removed and the history is released
            // once.
            if (disposed)
                return;
            scriptBox.TextChanged -= ScriptBox_TextChanged;
            Loaded -= SView_Loaded;
            PreviewMouseDown -= SView_PreviewMouseDown;
            Release();
            disposed = true;
        }

        private void Release()
        {
            if (document == null)
                return;
            document.UnregisterOnPropertyChanged(Document_PropertyChanged);
            history.Dispose();
        }

        private static void Select(TextBox box, ScriptEditorReference reference)
        {
            // Same clamping as for the logic, e.g. Column 7 on the text "ab" gives start 2 and an
            // empty selection.
            int start = Math.Min(Math.Max(reference.Column, 0), box.Text.Length);
            box.Focus();
            box.Select(start, Math.Min(Math.Max(reference.Length, 0), box.Text.Length - start));
        }

        private void ShowLogic()
        {
            // A null logic counts as empty, so an empty box isn't rewritten for a document with no
            // logic, and an unchanged text raises no TextChanged.
            if (scriptBox.Text == (document.Logic ?? ""))
                return;
            updatingLogic = true;
            scriptBox.Text = document.Logic;
            updatingLogic = false;
        }

        private void ShowError()
        {
            // Only a result equal to false shows the banner; any other value clears its text and
            // collapses it.
            bool failed = document.ValidationResult == false;
            txtError.Text = failed ? string.Format(StringTable.Log_CompilationError_Service, document.Name) : "";
            txtError.Visibility = failed ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Logic")
                ShowLogic();
            else if (e.PropertyName == "ValidationResult")
                ShowError();
        }

        private void ScriptBox_TextChanged(object sender, EventArgs e)
        {
            // Changes made by ShowLogic are skipped; user edits set document.Logic, and that
            // change is recorded by the history.
            if (!updatingLogic)
                document.Logic = scriptBox.Text;
        }

        private void SView_Loaded(object sender, RoutedEventArgs e)
        {
            if (lateHighlight == null)
                return;
            Highlight(lateHighlight);
            // Cleared after use, so a later Loaded does not select the same reference again.
            lateHighlight = null;
        }

        private void SView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown tunnels down before the child controls see the press, so a click
            // anywhere in the view raises the event.
            SelectDocPropertiesEvent?.Invoke();
        }
    }
}
