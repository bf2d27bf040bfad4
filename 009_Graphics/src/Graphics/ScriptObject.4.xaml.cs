/*
 * Sets up the ten AvalonEdit script editors of the ScriptObject control: it loads a syntax
 * highlighting definition from an embedded XSHD resource, can extend it with a rule that colors
 * type names read from an external assembly, registers it, and hands the same definition object to
 * every editor. It then wires each editor's mouse, key, text-entry, drop and focus events to
 * handlers of this class. An editorInitialized flag makes that setup run once per instance, while
 * Visibility_Validate is recomputed on every call. InitializeViewScriptFocused shows a view and
 * moves keyboard focus into one of the three view-script editors, and the two preview handlers
 * refresh line information through UpdateLineText after a click or key release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Editors;
using Editors.Controls;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Graphics.Objects;
using ConfigSuite.ProjectSettings;
using WPFHelpers;
using Visibility = System.Windows.Visibility;
using Kernel;
using Kernel.Helpers;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Markup;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable, IComponentConnector
    {
        /// <summary>
        /// Does the heavy setup only on the first call. Once editorInitialized is set, later calls
        /// only recompute Visibility_Validate. Without the guard, every call would attach the
        /// handlers again and each event would fire them several times.
        /// </summary>
        public void InitializeEditor(IList<object> list, IGraphicObject oSelectedObj, bool isSaving)
        {
            if (!editorInitialized)
            {
                {
                    // Load our custom highlighting definition
                    IHighlightingDefinition customHighlighting;
                    // The resource is looked up in the assembly that contains ScriptBox, so the
                    // manifest name must match exactly, including its namespace prefix.
                    using (Stream s = typeof(ScriptBox).Assembly.GetManifestResourceStream("Editors.CustomHighlighting.xshd"))
                    {
                        // A null stream means the resource was not found. Throwing here aborts the
                        // setup before any handler is attached and before editorInitialized is
                        // set, so the next call tries again from the start.
                        if (s == null)
                        {
                            throw new InvalidOperationException("Could not find embedded resource");
                        }
                        using (System.Xml.XmlReader reader = new XmlTextReader(s))
                        {
                            // Parses the XSHD definition. The manager is passed so that references
                            // to other registered definitions can be resolved.
                            customHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                        }
                    }
                    // The extra class-name rule is built only when the project setting enables it
                    // and the assembly file exists on disk. Otherwise the editors get the resource
                    // definition unchanged.
                    if (ProjectSettingsHandler.UseNumericDll == true && File.Exists(Paths.DotNumericsPath))
                    {
                        System.Reflection.Assembly assemblyToAnalyze = System.Reflection.Assembly.LoadFile(Paths.DotNumericsPath);

                        // Add "class" rule
                        HighlightingRule rule1 = new HighlightingRule();
                        // The color comes from the entry named "class" in the loaded XSHD, so this
                        // rule shares that entry's styling.
                        rule1.Color = customHighlighting.GetNamedColor("class");

                        // Builds one alternation pattern covering every type in the assembly. For
                        // types Matrix and Vector, the loop yields "\bMatrix\b|\bVector\b|".
                        string allClasses = "";
                        List<String> namespaces = new List<string>();
                        // Iterate types
                        foreach (Type type in assemblyToAnalyze.GetTypes())
                        {
                            // Each distinct namespace, including a null one for types without a
                            // namespace, is recorded once.
                            if (!namespaces.Contains(type.Namespace))
                            {
                                namespaces.Add(type.Namespace);
                            }
                            // The \b boundaries stop a name like Matrix from matching inside
                            // MatrixBuilder. Names are inserted unescaped, so a generic name such
                            // as List`1 enters the pattern as written.
                            allClasses = allClasses + "\\b" + type.Name + "\\b" + "|";
                        }
                        // Drops the trailing pipe and appends "$". With Matrix and Vector this
                        // gives "\bMatrix\b|\bVector\b$". Because alternation binds loosest, the
                        // anchor attaches only to the last alternative. If the assembly has no
                        // types, allClasses is empty and Substring(0, -1) throws
                        // ArgumentOutOfRangeException.
                        allClasses = allClasses.Substring(0, allClasses.Length - 1) + "$";
                        rule1.Regex = new System.Text.RegularExpressions.Regex(allClasses);
                        // The rule is appended to the main rule set, after the rules loaded from
                        // the XSHD.
                        customHighlighting.MainRuleSet.Rules.Add(rule1);
                    }

                    // Makes the definition available through the manager under this name and the
                    // ".cool" extension. This happens once per control instance, because the guard
                    // flag is per instance.
                    HighlightingManager.Instance.RegisterHighlighting(
                    "Custom Highlighting", new string[] { ".cool" }, customHighlighting);


                    // All ten editors receive the same definition object, so the optional class
                    // rule applies to each of them.
                    textBoxtabItemSCR_OnOpen.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemSCR_OnOpen.ShowLineNumbers = true;

                    textBoxtabItemSCR_OnWhile.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemSCR_OnWhile.ShowLineNumbers = true;

                    textBoxtabItemSCR_OnClose.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemSCR_OnClose.ShowLineNumbers = true;

                    textBoxtabItemOBJ_MouseDown.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemOBJ_MouseDown.ShowLineNumbers = true;

                    textBoxtabItemOBJ_MouseUp.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemOBJ_MouseUp.ShowLineNumbers = true;

                    textBoxtabItemOBJ_MouseWhile.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemOBJ_MouseWhile.ShowLineNumbers = true;

                    textBoxtabItemOBJ_MouseRightUp.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemOBJ_MouseRightUp.ShowLineNumbers = true;

                    textBoxtabItemOBJ_MouseRightDown.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemOBJ_MouseRightDown.ShowLineNumbers = true;

                    textBoxtabItemOBJ_MouseDoubleClick.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemOBJ_MouseDoubleClick.ShowLineNumbers = true;

                    textBoxtabItemOBJ_SelectionChanged.SyntaxHighlighting = customHighlighting;
                    textBoxtabItemOBJ_SelectionChanged.ShowLineNumbers = true;
                }
                // A right-button release in any editor goes to one shared handler, which can use
                // the sender to tell the editors apart.
                textBoxtabItemSCR_OnClose.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemSCR_OnOpen.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemSCR_OnWhile.MouseRightButtonUp += OnEditorMouseButton;

                textBoxtabItemOBJ_MouseDoubleClick.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemOBJ_MouseDown.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemOBJ_MouseRightDown.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemOBJ_MouseRightUp.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemOBJ_MouseUp.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemOBJ_MouseWhile.MouseRightButtonUp += OnEditorMouseButton;
                textBoxtabItemOBJ_SelectionChanged.MouseRightButtonUp += OnEditorMouseButton;

                // Both the PreviewMouseUp handlers and the PreviewKeyUp handlers below call
                // UpdateLineText, so line information is refreshed after a click as well as after
                // typing.
                textBoxtabItemSCR_OnOpen.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemSCR_OnWhile.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemSCR_OnClose.PreviewMouseUp += OnEditorPreviewMouseUp;

                textBoxtabItemOBJ_MouseDoubleClick.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemOBJ_MouseDown.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemOBJ_MouseRightDown.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemOBJ_MouseRightUp.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemOBJ_MouseUp.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemOBJ_MouseWhile.PreviewMouseUp += OnEditorPreviewMouseUp;
                textBoxtabItemOBJ_SelectionChanged.PreviewMouseUp += OnEditorPreviewMouseUp;

                textBoxtabItemSCR_OnOpen.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemSCR_OnWhile.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemSCR_OnClose.PreviewKeyUp += TextBoxScript_PreviewKeyUp;

                textBoxtabItemOBJ_MouseDoubleClick.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemOBJ_MouseDown.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemOBJ_MouseRightDown.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemOBJ_MouseRightUp.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemOBJ_MouseUp.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemOBJ_MouseWhile.PreviewKeyUp += TextBoxScript_PreviewKeyUp;
                textBoxtabItemOBJ_SelectionChanged.PreviewKeyUp += TextBoxScript_PreviewKeyUp;

                // Each TextArea gets the same set of handlers. TextEntering fires before input is
                // inserted and TextEntered after it, which lets completion be populated from the
                // updated text. Dropped content is taken from the TextView. Completion handler
                // registration follows keyboard focus in and out.
                textBoxtabItemSCR_OnOpen.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemSCR_OnOpen.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemSCR_OnOpen.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemSCR_OnOpen.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemSCR_OnOpen.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemSCR_OnOpen.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemSCR_OnClose.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemSCR_OnClose.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemSCR_OnClose.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemSCR_OnClose.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemSCR_OnClose.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemSCR_OnClose.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemSCR_OnWhile.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemSCR_OnWhile.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemSCR_OnWhile.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemSCR_OnWhile.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemSCR_OnWhile.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemSCR_OnWhile.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemOBJ_MouseDoubleClick.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemOBJ_MouseDoubleClick.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemOBJ_MouseDoubleClick.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemOBJ_MouseDown.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemOBJ_MouseDown.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemOBJ_MouseDown.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemOBJ_MouseDown.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemOBJ_MouseDown.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemOBJ_MouseDown.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemOBJ_MouseRightDown.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemOBJ_MouseRightDown.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemOBJ_MouseRightDown.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemOBJ_MouseRightDown.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemOBJ_MouseRightUp.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemOBJ_MouseRightUp.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemOBJ_MouseRightUp.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemOBJ_MouseRightUp.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemOBJ_MouseUp.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemOBJ_MouseUp.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemOBJ_MouseUp.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemOBJ_MouseUp.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemOBJ_MouseUp.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemOBJ_MouseUp.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemOBJ_MouseWhile.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemOBJ_MouseWhile.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemOBJ_MouseWhile.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemOBJ_MouseWhile.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemOBJ_MouseWhile.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemOBJ_MouseWhile.TextArea.LostFocus += UnregisterCompletionHandler;

                textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntering += OnTextEntered;
                textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntered += PopulateCompletion;
                textBoxtabItemOBJ_SelectionChanged.TextArea.KeyUp += OnPreviewKeyDown;
                textBoxtabItemOBJ_SelectionChanged.TextArea.TextView.Drop += OnScriptDragEnter;
                textBoxtabItemOBJ_SelectionChanged.TextArea.GotFocus += RegisterCompletionHandler;
                textBoxtabItemOBJ_SelectionChanged.TextArea.LostFocus += UnregisterCompletionHandler;

                // Set only after the highlighting and all subscriptions are done, so a failure
                // earlier leaves the flag false.
                editorInitialized = true;
            }
            // Runs on every call, including those that skip the setup.
            Visibility_Validate = Validate_Script_Visibility();
        }

        /// <summary>
        /// Shows the given view and then focuses a view-script editor. A null view makes the method
        /// return before anything is displayed or focused.
        /// </summary>
        public void InitializeViewScriptFocused(GView oGView, bool isSaving)
        {
            if (oGView == null)
            {
                return;
            }
            // The view is displayed before any editor is focused.
            DisplayViewObject(oGView);

            // When the OnOpen editor is already loaded, it gets focus, and the method returns
            // without subscribing to its Loaded event.
            if (textBoxtabItemSCR_OnOpen.IsLoaded)
            {
                textBoxtabItemSCR_OnOpen.Focus();
                return;
            }

            // When OnOpen is not loaded yet, focus goes to OnWhile if that editor is loaded, and
            // to OnClose otherwise. Focus on an element that is not loaded does not take effect.
            if (textBoxtabItemSCR_OnWhile.IsLoaded)
            {
                textBoxtabItemSCR_OnWhile.Focus();
            }
            else
            {
                textBoxtabItemSCR_OnClose.Focus();
            }
            // Reached only when OnOpen was not loaded, so its Loaded handler can act once it
            // finishes loading. Each call that reaches this line adds one more subscription.
            textBoxtabItemSCR_OnOpen.Loaded += textBoxtabItemSCR_OnOpen_Loaded;
        }

        /// <summary>
        /// Refreshes line information after a mouse button is released in an editor. Because this
        /// is a preview event, it runs before the editor's own handling of the release.
        /// </summary>
        private void OnEditorPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A sender that is not a TextEditor is ignored.
            TextEditor txtEditor = sender as TextEditor;
            if (txtEditor != null) { UpdateLineText(txtEditor, false); }
            return; // Convention
        }

        /// <summary>
        /// Keyboard counterpart of OnEditorPreviewMouseUp. It refreshes line information after each
        /// key release in an editor, with the same false argument and the same handling of senders
        /// that are not a TextEditor.
        /// </summary>
        private void TextBoxScript_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            TextEditor txtEditor = sender as TextEditor;
            if (txtEditor != null) { UpdateLineText(txtEditor, false); }
            return; // Convention
        }
    }
}
