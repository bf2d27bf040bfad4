/*
 * Shows a function library document's source code in a read-only AvalonEdit editor, with brace
 * folding and syntax highlighting loaded from an embedded definition, optionally extended with a
 * rule that colors each type name from an external numerics assembly. When the caret moves onto a
 * line whose trimmed text equals an element's trimmed signature, the Selected event is raised with
 * that element. Highlight does the reverse: it finds the line for a reference's signature and
 * selects it, waiting for the editor's Loaded event if the editor is not loaded yet. A mouse press
 * activates and selects the enclosing dock. Changes to the document's IsSubscribed are passed on
 * as IsToolbarVisible change notifications, and Dispose unhooks the handlers and disposes the
 * document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Editors;

using Kernel;
using Kernel.Messages;
using Kernel.Helpers;

using ZentaDex.Objects;
using ZentaDex.Objects.Properties;
using ZentaDex.DockableWindows;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Highlighting;

using System.Xml;
using System.Reflection;
using System.IO;

using System.Text.RegularExpressions;
using ConfigSuite.ProjectSettings;
using System.Windows.Media.Effects;

namespace ZentaDex
{
    /// <summary>
    /// Interaction logic for ZentaDexView.xaml
    /// </summary>
    public partial class ZentaDexView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region Event

        public delegate void SelectDocPropertiesHandler();
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent;

        #endregion

        #region Private Fields

        private PHIFunctionLibraryDocument m_Document;

        private FoldingManager foldingManager;
        private AbstractFoldingStrategy foldingStrategy;

        /// <summary>
        /// A value of -1 means no selection is pending; otherwise this holds a zero-based line
        /// index that Highlight stored before the editor was loaded, for TextEditor_Loaded to use
        /// and then reset.
        /// </summary>
        private int LateHighlightTargetLine = -1;

        private EditorReference m_Reference = null;

        private PHIFunctionLibDocProperty hdsProperty;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event MouseButtonEventHandler Selected;

        /// <summary>
        /// Hides the inherited Loaded member with accessors that do nothing, so handlers added
        /// through this event are never stored or called; Saved behaves the same way.
        /// </summary>
        public new event EventHandler Loaded { add { } remove { } }
        public event EventHandler Saved { add { } remove { } }

        #endregion

        #region Initialization

        public ZentaDexView(PHIFunctionLibraryDocument document)
        {
            InitializeComponent();

            Document = document;

            // Both subscriptions are removed again in Dispose(bool).
            m_Document.PropertyChanged += OnDocPropertyChanged;
            PreviewMouseDown += PHILibraryExplorerOverview_PreviewMouseDown;

            textEditor.IsReadOnly = true;

            textEditor.Text = m_Document.SourceCode;

            textEditor.TextArea.Caret.PositionChanged += CaretPositionChanged;

            foldingStrategy = new PHIBraceFoldingStrategy();
            // UpdateFoldings runs once, after the text is set, so the folds reflect the initial
            // source; in this class nothing recomputes them later.
            foldingManager = FoldingManager.Install(textEditor.TextArea);

            foldingStrategy.UpdateFoldings(foldingManager, textEditor.Document);

            IHighlightingDefinition definition;

            using (Stream s = typeof(ZentaDexView).Assembly.GetManifestResourceStream("ZentaDex.CustomHighlighting.xshd"))
            {
                // A missing embedded highlighting resource aborts construction.
                if (s == null)
                    throw new InvalidOperationException("Could not find embedded resource");
                using (XmlReader reader = new XmlTextReader(s))
                {
                    definition = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }

                // Each constructed view registers the definition again under the same name and
                // extension.
                HighlightingManager.Instance.RegisterHighlighting("Custom Highlighting", new string[] { ".cool" }, definition);

                // Builds one alternation regex of whole-word type names. For example, types A and
                // B give "\bA\b|\bB\b|"; the trailing bar is then cut and "$" appended, producing
                // "\bA\b|\bB\b$".
                if (ProjectSettingsHandler.UseNumericDll && File.Exists(Paths.DotNumericsPath))
                {
                    Assembly dotnumericsAssembly = System.Reflection.Assembly.LoadFile(Paths.DotNumericsPath);

                    var highlightingRule = new HighlightingRule();
                    // Type names are drawn with the color that the definition names "class".
                    highlightingRule.Color = definition.GetNamedColor("class");

                    var pattern = "";
                    var dotnumericsNamespaces = new List<string>();

                    foreach (var type in dotnumericsAssembly.GetTypes())
                    {
                        if (!dotnumericsNamespaces.Contains(type.Namespace))
                            dotnumericsNamespaces.Add(type.Namespace);

                        pattern += $"\\b{type.Name}\\b|";
                    }

                    pattern = pattern.Substring(0, pattern.Length - 1) + "$";
                    highlightingRule.Regex = new Regex(pattern);
                    definition.MainRuleSet.Rules.Add(highlightingRule);
                }

                textEditor.SyntaxHighlighting = definition;
            }
        }
        #endregion

        #region Event Handler

        private void CaretPositionChanged(object sender, EventArgs e)
        {
            // Caret.Line is one-based while the Lines collection is zero-based, hence the
            // subtraction.
            var currentLine = textEditor.Document.Lines[this.textEditor.TextArea.Caret.Line - 1];

            if (currentLine == null)
                return;

            var lineText = textEditor.Document.GetText(currentLine);
            // Signatures are compared after trimming both sides; if several elements share a
            // signature, the first one wins.
            var funcLibElement = m_Document.FunctionLibraryElements.FirstOrDefault(oElement => oElement.Signature.Trim().Equals(lineText.Trim()));

            if (funcLibElement == null)
                return;

            // Selected is raised with the matched element as sender and null event arguments.
            if (Selected == null) return;

            Selected(funcLibElement, null);
        }

        private void PHILibraryExplorerOverview_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ZentaDexDock dock;

            // The view may sit directly in the dock or inside a Grid within it; any other host
            // makes the mouse press do nothing.
            if (Parent is Grid)
                dock = ((Grid)Parent).Parent as ZentaDexDock;
            else
                dock = Parent as ZentaDexDock;

            if (dock == null)
                return;

            dock.Activate();
            dock.Manager.SelectDocument(dock);

            if (SelectDocPropertiesEvent != null)
                SelectDocPropertiesEvent();
        }

        #endregion

        [HidePropertyAttribute]
        public bool IsSubscribed
        {
            get { return m_Document.IsSubscribed; }
        }

        [HidePropertyAttribute]
        public Visibility IsToolbarVisible
        {
            // The toolbar is collapsed while the document is subscribed and visible otherwise; the
            // setter ignores assigned values.
            get
            {
                if (IsSubscribed)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
            set
            {
            }
        }

        private void OnDocPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSubscribed is relayed, because IsToolbarVisible is derived from it.
            if (e.PropertyName == "IsSubscribed")
                NotifyPropertyChange("IsToolbarVisible");
        }

        #region Custom Code

        public EditorReference LateHighlight
        {
            get
            {
                return m_Reference;
            }
            set
            {
                m_Reference = value;
            }
        }

        /// <summary>
        /// Highlights the given item within the model
        /// </summary>
        public void Highlight(EditorReference reference)
        {
            // The empty catch at the end swallows any exception, including one from a reference
            // that is not a PHILibraryEditorReference, so Highlight then does nothing.
            try
            {
                var document = this.textEditor.Document;
                var typedReference = reference as PHILibraryEditorReference;

                if (string.IsNullOrEmpty(typedReference.m_sSignature))
                    return;

                // A plain substring check rejects missing signatures before the text is split.
                if (document.Text.IndexOf(typedReference.m_sSignature) < 0)
                    return;

                // Lines are split on any line ending and trimmed, so indexes match the zero-based
                // document.Lines. For example, signature "void F()" does not match the line "
                // public void F()" exactly but does match on the second, "public "-prefixed
                // attempt.
                var lines = Regex.Split(document.Text, "\r\n|\r|\n").Select(item => item.Trim()).ToList();
                int lineIndex = Array.IndexOf(lines.ToArray(), typedReference.m_sSignature);

                if (lineIndex < 0)
                    lineIndex = Array.IndexOf(lines.ToArray(), $"public {typedReference.m_sSignature}");

                if (lineIndex < 0)
                    lineIndex = Array.IndexOf(lines.ToArray(), $"public static {typedReference.m_sSignature}");

                if (lineIndex < 0 || lineIndex >= document.Lines.Count)
                    return;

                if (this.textEditor.IsLoaded)
                {
                    SelectItemAtLine(lineIndex);
                }
                else
                {
                    // If the editor is not loaded, only the most recent target line is kept,
                    // because each call overwrites the field.
                    this.textEditor.Loaded += TextEditor_Loaded;
                    LateHighlightTargetLine = lineIndex;
                }
            }
            catch { }
        }

        private void TextEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // The field is reset to -1 afterward, so later Loaded events do not reselect the line.
            if (LateHighlightTargetLine > -1)
                SelectItemAtLine(LateHighlightTargetLine);

            LateHighlightTargetLine = -1;
        }

        private void SelectItemAtLine(int lineIndex)
        {
            if (lineIndex <= -1)
                return;

            DocumentLine targetLine = this.textEditor.Document.Lines[lineIndex];

            if (targetLine == null)
                return;

            // The caret moves to the start of the line, ScrollToLine takes the one-based
            // LineNumber, and the selection covers the line's text without its line ending.
            this.textEditor.CaretOffset = targetLine.Offset;
            this.textEditor.ScrollToLine(targetLine.LineNumber);
            this.textEditor.Select(targetLine.Offset, targetLine.Length);
        }

        private void NotifyPropertyChange(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion Custom Code

        [HidePropertyAttribute]
        public Editors.IDocument Document
        {
            get
            {
                return m_Document;
            }
            set
            {
                // Any document that is not a PHIFunctionLibraryDocument makes this cast throw.
                m_Document = (PHIFunctionLibraryDocument)value;
            }
        }

        public void OnSelected()
        {
            if (Selected != null)
            {
                // Selected is raised with the document's property container as sender, unlike
                // CaretPositionChanged, which passes a library element.
                Selected(getPropertyForDoc(), null);
            }
        }

        public void OnSelected(BoolEventArgs e)
        {
        }

        public void UpdateData()
        {
            Keyboard.Focus(this);
        }

        public void MenuCommand(string cmd)
        {
        }

        public Editors.IPropertyContainer getPropertyForDoc()
        {
            // The property container is created on first request and reused afterward.
            if (hdsProperty == null)
                hdsProperty = new PHIFunctionLibDocProperty(m_Document);
            return hdsProperty;
        }

        public FrameworkElement Container
        {
            get { return this; }
        }

        public void Undo()
        {
        }

        public void Redo()
        {
        }
        /// <summary>
        /// Undo and Redo do nothing, and both counts report -1, since the editor is read-only.
        /// </summary>
        public int UndoCount
        {
            get { return -1; }
        }
        public int RedoCount
        {
            get { return -1; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool bIsDisposed = false;
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls no-ops; a call with disposing false only sets the
            // flag.
            if (!bIsDisposed)
            {
                if (disposing)
                {
                    m_Document.PropertyChanged -= OnDocPropertyChanged;
                    PreviewMouseDown -= PHILibraryExplorerOverview_PreviewMouseDown;

                    textEditor.TextArea.Caret.PositionChanged -= CaretPositionChanged;

                    // The view disposes the document it was given, so the document must not be
                    // used after the view is disposed.
                    m_Document.Dispose();
                    m_Document = null;

                    foldingStrategy = null;
                }
            }

            bIsDisposed = true;
        }

        #endregion
    }
}
