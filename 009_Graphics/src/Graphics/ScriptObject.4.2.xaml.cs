namespace Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Xml;
    using ConfigSuite.ProjectSettings;
    using Editors.Controls;
    using ICSharpCode.AvalonEdit;
    using ICSharpCode.AvalonEdit.CodeCompletion;
    using ICSharpCode.AvalonEdit.Highlighting;
    using ICSharpCode.AvalonEdit.Highlighting.Xshd;
    using Graphics.Objects;
    using Kernel.Helpers;
    using SYROZA.SymbolFactory.API;
    using WPFHelpers;

    public partial class ScriptObject : UserControl, ITextEditor
    {
#if false // repeat of ScriptObject.4.xaml.cs
        /// <summary>
        /// The list, oSelectedObj and isSaving parameters are not used in this method. Only the
        /// first call sets up highlighting and handlers; every call refreshes Visibility_Validate.
        /// </summary>
        public void InitializeEditor(IList<object> list, IGraphicObject oSelectedObj, bool isSaving)
        {
            // isCaretUpdating acts as a run-once flag for editor setup. It is set at the end of
            // this block, so the highlighting load and every += below happen on the first call
            // only. Without the flag, each call would add another copy of every handler to each
            // editor, and each event would then fire its handler several times.
            if (!isCaretUpdating)
            {
                // The stream comes from the assembly that holds ScriptBox, so the .xshd file must
                // stay embedded there under exactly this resource name.
                using (Stream s = typeof(ScriptBox).Assembly.GetManifestResourceStream("Editors.CustomHighlighting.xshd"))
                {
                    if (s == null)
                        throw new InvalidOperationException("Could not find embedded resource");
                    using (XmlReader reader = new XmlTextReader(s))
                    {
                        // The definition is built once and shared by all ten editors below, so the
                        // numeric rule added next shows up in every one of them.
                        IHighlightingDefinition customHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                        //This is not set in the XshdFile, so lets add numeric theme to the file.
                        if (ProjectSettingsHandler.UseNumericDll && File.Exists(Paths.DotNumericsPath))
                        {
                            // Assembly.LoadFile loads the file into the process, and it cannot be
                            // unloaded for the process's lifetime. It runs only on the first pass,
                            // because later passes skip this block.
                            Assembly numeric = Assembly.LoadFile(Paths.DotNumericsPath);
                            HighlightingRule highlightThis = new HighlightingRule();
                            // Numeric type names reuse the highlighting file's "class" color, so
                            // they look like built-in class names.
                            highlightThis.Color = customHighlighting.GetNamedColor("class");

                            string regex = "";
                            List<string> l = new List<string>();
                            // GetTypes throws ReflectionTypeLoadException if any type in the
                            // assembly cannot be loaded. That exception is not caught here, so it
                            // leaves InitializeEditor before the editors are given highlighting
                            // and before any handler is attached.
                            foreach (var type in numeric.GetTypes())
                            {
                                // The namespace list is filled but never read later in this
                                // method. A type with no namespace adds a null entry once.
                                if (!l.Contains(type.Namespace))
                                    l.Add(type.Namespace);
                                // Each type name is appended with a trailing "|" so the names join
                                // into one alternation. Names are inserted as they are, without
                                // Regex.Escape, so any regex metacharacters in a type name reach
                                // the pattern unchanged.
                                regex = regex + "\\b" + type.Name + "\\b" + "|";
                            }
                            // Removes the trailing "|" left by the loop, then appends "$", which
                            // anchors only the last alternative to the end of a line. With types A
                            // and B the pattern becomes "\bA\b|\bB\b$". If the assembly has no
                            // types, regex is empty here and Substring(0, -1) throws.
                            regex = regex.Substring(0, regex.Length - 1) + "$";
                            highlightThis.Regex = new System.Text.RegularExpressions.Regex(regex);

                            customHighlighting.MainRuleSet.Rules.Add(highlightThis);
                        }

                        // Registering adds the definition to the global HighlightingManager under
                        // this name and extension. This is separate from the assignments below,
                        // which give each editor its own reference.
                        HighlightingManager.Instance.RegisterHighlighting("Custom Highlighting", new string[] { ".cool" }, customHighlighting);

                        this.textBoxtabItemSCR_OnOpen.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemSCR_OnOpen.ShowLineNumbers = true;
                        this.textBoxtabItemSCR_OnWhile.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemSCR_OnWhile.ShowLineNumbers = true;
                        this.textBoxtabItemSCR_OnClose.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemSCR_OnClose.ShowLineNumbers = true;
                        this.textBoxtabItemOBJ_MouseDown.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemOBJ_MouseDown.ShowLineNumbers = true;
                        this.textBoxtabItemOBJ_MouseUp.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemOBJ_MouseUp.ShowLineNumbers = true;
                        this.textBoxtabItemOBJ_MouseWhile.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemOBJ_MouseWhile.ShowLineNumbers = true;
                        this.textBoxtabItemOBJ_MouseRightUp.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemOBJ_MouseRightUp.ShowLineNumbers = true;
                        this.textBoxtabItemOBJ_MouseRightDown.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemOBJ_MouseRightDown.ShowLineNumbers = true;
                        this.textBoxtabItemOBJ_MouseDoubleClick.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemOBJ_MouseDoubleClick.ShowLineNumbers = true;
                        this.textBoxtabItemOBJ_SelectionChanged.SyntaxHighlighting = customHighlighting;
                        this.textBoxtabItemOBJ_SelectionChanged.ShowLineNumbers = true;
                    }
                }
                #region editor focus
                // The ten editors below each receive the same four handlers. A new script editor
                // needs the highlighting lines above, these lines, and the TextArea block further
                // down, or it will behave differently from the others.
                this.textBoxtabItemSCR_OnClose.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemSCR_OnOpen.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemSCR_OnWhile.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemOBJ_MouseDoubleClick.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemOBJ_MouseDown.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemOBJ_MouseRightDown.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemOBJ_MouseRightUp.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemOBJ_MouseUp.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemOBJ_MouseWhile.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);
                this.textBoxtabItemOBJ_SelectionChanged.MouseRightButtonUp += new MouseButtonEventHandler(this.OnTabMouseUp);

                this.textBoxtabItemSCR_OnOpen.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemSCR_OnWhile.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemSCR_OnClose.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemOBJ_MouseDoubleClick.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemOBJ_MouseDown.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemOBJ_MouseRightDown.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemOBJ_MouseRightUp.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemOBJ_MouseUp.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemOBJ_MouseWhile.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);
                this.textBoxtabItemOBJ_SelectionChanged.PreviewMouseUp += new MouseButtonEventHandler(this.OnEditorMouseUp);

                this.textBoxtabItemSCR_OnOpen.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemSCR_OnWhile.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemSCR_OnClose.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemOBJ_MouseDoubleClick.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemOBJ_MouseDown.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemOBJ_MouseRightDown.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemOBJ_MouseRightUp.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemOBJ_MouseUp.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemOBJ_MouseWhile.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                this.textBoxtabItemOBJ_SelectionChanged.PreviewKeyUp += new KeyEventHandler(this.OnEditorKeyUp);
                #endregion
                // These handlers are attached to the TextArea, not to the TextEditor, because
                // TextEntering, TextEntered and the focus events are raised by the inner area.
                // Drop is attached to the TextView inside it.
                this.textBoxtabItemSCR_OnOpen.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemSCR_OnOpen.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemSCR_OnOpen.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemSCR_OnOpen.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemSCR_OnOpen.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemSCR_OnOpen.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemSCR_OnClose.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemSCR_OnClose.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemSCR_OnClose.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemSCR_OnClose.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemSCR_OnClose.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemSCR_OnClose.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemSCR_OnWhile.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemSCR_OnWhile.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemSCR_OnWhile.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemSCR_OnWhile.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemSCR_OnWhile.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemSCR_OnWhile.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemOBJ_MouseDown.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemOBJ_MouseDown.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemOBJ_MouseDown.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemOBJ_MouseDown.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemOBJ_MouseDown.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemOBJ_MouseDown.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemOBJ_MouseRightDown.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemOBJ_MouseRightDown.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemOBJ_MouseRightDown.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemOBJ_MouseRightDown.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemOBJ_MouseRightUp.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemOBJ_MouseRightUp.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemOBJ_MouseRightUp.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemOBJ_MouseRightUp.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemOBJ_MouseUp.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemOBJ_MouseUp.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemOBJ_MouseUp.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemOBJ_MouseUp.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemOBJ_MouseUp.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemOBJ_MouseUp.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemOBJ_MouseWhile.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemOBJ_MouseWhile.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemOBJ_MouseWhile.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemOBJ_MouseWhile.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemOBJ_MouseWhile.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemOBJ_MouseWhile.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                this.textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntering += new TextCompositionEventHandler(this.OnTextEnteredIgnored);
                this.textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntered += new TextCompositionEventHandler(this.OnTextEntered);
                this.textBoxtabItemOBJ_SelectionChanged.TextArea.KeyUp += new KeyEventHandler(this.OnEditorKeyDown2);
                this.textBoxtabItemOBJ_SelectionChanged.TextArea.TextView.Drop += new DragEventHandler(this.OnScriptDrag);
                this.textBoxtabItemOBJ_SelectionChanged.TextArea.GotFocus += new RoutedEventHandler(this.HandleLoaded);
                this.textBoxtabItemOBJ_SelectionChanged.TextArea.LostFocus += new RoutedEventHandler(this.HandleUnloaded);
                // This is set only after all handlers are attached. If anything above throws, the
                // flag stays false and the next call runs the whole setup again.
                isCaretUpdating = true;
            }

            // This runs on every call, including repeat calls, so script visibility is
            // recalculated even after setup has already been done.
            Visibility_Validate = Validate_Script_Visibility();

        }
        /// <summary>
        /// A null view returns at once and leaves focus unchanged. The isSaving parameter is not
        /// used.
        /// </summary>
        public void InitializeViewScriptFocused(GView oGView, bool isSaving)
        {
            if (oGView == null)
                return;

            DisplayViewObject(oGView);

            // The first script editor that is already loaded gets focus, in the order OnOpen,
            // OnWhile. If neither is loaded, focus goes to OnClose whether or not it is loaded.
            if (this.textBoxtabItemSCR_OnOpen.IsLoaded)
                this.textBoxtabItemSCR_OnOpen.Focus();
            else if (this.textBoxtabItemSCR_OnWhile.IsLoaded)
                this.textBoxtabItemSCR_OnWhile.Focus();
            else
                this.textBoxtabItemSCR_OnClose.Focus();

            // This handler is added on every call without being removed first, so each call adds
            // one more invocation when OnOpen next loads.
            this.textBoxtabItemSCR_OnOpen.Loaded += new RoutedEventHandler(this.textBoxtabItemSCR_OnOpen_Loaded);
        }
#endif
        /// <summary>
        /// Handles PreviewMouseUp for any script editor, so the event line is refreshed after a
        /// click. Senders that are not a TextEditor are ignored.
        /// </summary>
        private void OnEditorMouseUp(object a, System.Windows.Input.MouseButtonEventArgs b)
        {
            TextEditor d;
            d = a as TextEditor;
            if (d != null)
            {
                UpdateEventLine(d, false);
            }
        }
        /// <summary>
        /// Handles PreviewKeyUp for any script editor, the keyboard counterpart of OnEditorMouseUp.
        /// It makes the same UpdateEventLine call with false.
        /// </summary>
        private void OnEditorKeyUp(object a, System.Windows.Input.KeyEventArgs b)
        {
            var c = a as TextEditor;
            if (c != null)
            {
                this.UpdateEventLine(c, false);
            }
        }
    }
}
