using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Folding;
using Kernel.Messages;
using ZentaDex.Objects.Properties;

namespace FunctionLibrary
{
    /// <summary>
    /// The members the pieces of the view use and no piece declares: its fields, its constructor
    /// (the view of FunctionLibraryView.xaml over one document), the commands of the dock's menu
    /// (each run by HandleCommand off the user interface thread) and the handlers the constructor
    /// hooks on the text editor.
    /// </summary>
    public partial class FunctionLibraryView
    {
        public delegate void SelectDocPropertiesHandler();

        /// <summary>
        /// Raised when the view is clicked, so the dock selects the document's properties.
        /// </summary>
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent;

        /// <summary>
        /// Raised after a save has compiled the user functions.
        /// </summary>
        public event EventHandler DocumentSaved;

        /// <summary>
        /// The validation progress of the user functions (the studio's progress bar).
        /// </summary>
        public static event UpdateValidatingProgressBarHandler UpdateValidatingProgressBarEvent;

        /// <summary>
        /// True while a view saves and compiles the user functions; the studio's file watcher waits for it.
        /// </summary>
        public static bool IsSavingUserFunction;

        private FunctionLibraryDocument currentDocument;
        private PropertyChangedEventHandler propertyChanged;
        private MouseButtonEventHandler selectedHandler;
        private EventHandler savedHandler;
        private EditorReference lateHighlight;
        private FunctionLibDocProperty functionLibDocProperty;
        private CompletionWindow completionWindow;
        private FoldingManager foldingManager;
        private AbstractFoldingStrategy foldingStrategy;
        public CancellationTokenSource cancellationTokenSource;
        private bool? saveDialogResult;
        private bool documentDirty;
        private bool skipCaretSync;
        private bool isDisposed;
        private int pendingLine = -1;

        public FunctionLibraryView(FunctionLibraryDocument document)
        {
            InitializeComponent();
            DataContext = this;
            currentDocument = document;
            textEditor.Text = document.SourceCode ?? "";
            textEditor.Document.UndoStack.ClearAll();

            foldingStrategy = new PHIBraceFoldingStrategy();
            foldingManager = FoldingManager.Install(textEditor.TextArea);
            foldingStrategy.UpdateFoldings(foldingManager, textEditor.Document);

            textEditor.TextArea.PreviewKeyUp += OnKeyUpHandler;
            textEditor.TextArea.PreviewMouseUp += OnMouseUpHandler;
            textEditor.TextArea.TextEntered += textEditor_TextEntered;
            textEditor.TextArea.TextEntering += textEditor_TextEntering;
            PreviewMouseDown += Grid_RightClick;
            currentDocument.RegisterOnPropertyChanged(OnUpdateEditorHandler);

            LoadFunctionLibrary(currentDocument);
            IsHaveError(currentDocument.HasError);
            FunctionLibraryManager.m_oViews[GetHashCode()] = this;
        }

        public int UndoCount
        {
            get { return textEditor.CanUndo ? 1 : 0; }
        }

        public int RedoCount
        {
            get { return textEditor.CanRedo ? 1 : 0; }
        }

        /// <summary>
        /// Runs a command of the dock's menu (Save, SaveAs, SaveAll, Verify, ExportUserFunction,
        /// ImportUserFunction) through HandleCommand on a worker (the save of a library that has no file
        /// yet as SaveAs, whose dialog HandleCommand opens on the UI thread); Undo and Redo run here; a
        /// command given while another one of this view runs, and any other command, is ignored.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            if ((cmd == "Save" || cmd == "SaveAll") && currentDocument?.HasFile == false)
                cmd = "SaveAs";
            switch (cmd)
            {
                case "Undo":
                    Undo();
                    return;
                case "Redo":
                    Redo();
                    return;
                case "Save":
                case "SaveAs":
                case "SaveAll":
                case "Verify":
                case "ExportUserFunction":
                case "ImportUserFunction":
                    break;
                default:
                    return;
            }

            FunctionLibraryManager.CallingEditor caller;
            lock (FunctionLibraryManager.callingEditors)
            {
                if (!FunctionLibraryManager.callingEditors.TryGetValue(GetHashCode(), out caller))
                    FunctionLibraryManager.callingEditors[GetHashCode()] = caller = new FunctionLibraryManager.CallingEditor();
                if (caller.CallingObj != null)
                    return;
                caller.CallingObj = cmd;
            }

            cancellationTokenSource = new CancellationTokenSource();
            Task.Run(() => HandleCommand(cmd));
        }

        /// <summary>
        /// Before a save: the document takes no answer of an earlier save dialog.
        /// </summary>
        private void UpdateSaveState()
        {
            currentDocument.SaveCancel = false;
        }

        /// <summary>
        /// Before a save: the document takes the editor's text.
        /// </summary>
        private void PrepareSave()
        {
            SyncDocumentSource(this, null);
        }

        /// <summary>
        /// Save as: the editor's text goes to the document, which asks for its new file.
        /// </summary>
        private void RequestSaveAs()
        {
            PrepareSave();
            currentDocument.SaveAs();
        }

        private void UpdateSaveAsState()
        {
            saveDialogResult = !currentDocument.SaveCancel;
        }

        private void SaveUserFunBtn(object sender, RoutedEventArgs e)
        {
            Export();
        }

        private void ImportUserFunction()
        {
            Import();
        }

        /// <summary>
        /// After an import: the document is read again from its file and the editor shows it.
        /// </summary>
        private void RefreshLibraries()
        {
            if (currentDocument.HasFile && System.IO.File.Exists(currentDocument.Path))
            {
                FunctionLibraryDocument read = new FunctionLibraryDocument { Editor = currentDocument.Editor };
                read = read.Open(currentDocument.Path) as FunctionLibraryDocument;
                if (read != null)
                    currentDocument.SourceCode = read.SourceCode;
            }
            textEditor.Text = currentDocument.SourceCode ?? "";
            LoadFunctionLibrary(currentDocument);
        }

        /// <summary>
        /// Shows under the editor whether the document's functions compile.
        /// </summary>
        private void IsHaveError(bool hasError)
        {
            Visibility visibility = hasError ? Visibility.Visible : Visibility.Hidden;
            txtValidationResult.Text = hasError ? string.Format(StringTable.FunctionLibrary_Error, currentDocument.FullNameDocument) : "";
            txtValidationResult.Visibility = visibility;
            ScriptValidationResult.Visibility = visibility;
        }

        private void textEditor_TextEntered(object sender, TextCompositionEventArgs e)
        {
            SyncDocumentSource(sender, null);
        }

        private void OnKeyUpHandler(object sender, KeyEventArgs e)
        {
            OnEditorKeyDown(sender, e);
        }

        private void OnMouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            RebuildFunctionIndex();
        }

        /// <summary>
        /// A click in the view selects the document's properties; the right button also builds the
        /// context menu at the clicked point.
        /// </summary>
        private void Grid_RightClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
                BuildContextMenu(sender, e);
            SelectDocPropertiesEvent?.Invoke();
        }

        /// <summary>
        /// One command of the view: the document it works on, whether it succeeded, and what the view
        /// shows when it is complete.
        /// </summary>
        private class SaveState
        {
            public FunctionLibraryView View;
            public FunctionLibraryDocument Document;
            public bool Succeeded;

            /// <summary>
            /// Records whether the view's document compiled and shows it for a few seconds.
            /// </summary>
            public void Complete()
            {
                FunctionLibraryManager.CompiledUnits[View.GetHashCode()] = new FunctionLibraryManager.CompiledUnit { DocumentValid = Succeeded, Editor = true };
                View.IsHaveError(!Succeeded);
                if (Succeeded)
                {
                    View.txtValidationResult.Text = StringTable.Verify_Complete;
                    View.txtValidationResult.Visibility = Visibility.Visible;
                    View.ScriptValidationResult.Visibility = Visibility.Visible;
                }
                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
                timer.Tick += View.timer_Tick;
                timer.Start();
            }
        }
    }
}
