/*
 * Part of the script editor control: it resolves an event tab's name to its Border, validates a
 * script editor's text and writes it back into the tab's GLogic when keyboard focus moves away,
 * and shows an editing marker icon on the selected tab. The focus handlers share the
 * isLoadingScript flag. UpdateEditingMarker clears it, and ValidateOnFocusChange runs validation
 * only while it is clear, leaving it set afterwards, so each clear allows at most one validation
 * pass. The static TagsValidationRules.isValidating flag is raised during that pass to block
 * re-entrant validation.
 */
using Editors.Controls.Validation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFHelpers;
using AvalonDock;
using Kernel.Logic;
using ICSharpCode.AvalonEdit;
using Graphics.DockableWindows;

namespace Graphics
{
    public partial class ScriptObject : UserControl, ITextEditor
    {
        /// <summary>
        /// Both the tab name and the same name prefixed with "textBox" resolve to one shared
        /// Border, so either the tab or its editor can locate it; any unlisted name returns null.
        /// </summary>
        private Border GetEventBorder(string name)
        {
            switch (name)
            {
                case "tabItemSCR_OnOpen":
                    return borderOnOpen;
                case "tabItemSCR_OnClose":
                    return borderClose;
                case "textBoxtabItemOBJ_MouseDown":
                    return borderMouseDown;
                case "tabItemOBJ_MouseDown":
                    return borderMouseDown;
                case "textBoxtabItemOBJ_MouseUp":
                    return borderMouseUp;
                case "tabItemOBJ_MouseUp":
                    return borderMouseUp;
                case "tabItemOBJ_MouseRightUp":
                    return borderMouseRightUp;
                case "textBoxtabItemSCR_OnWhile":
                    return borderWhile;
                case "tabItemOBJ_MouseWhile":
                    return borderMouseWhile;
                case "textBoxtabItemOBJ_MouseWhile":
                    return borderMouseWhile;
                case "tabItemOBJ_MouseDblClick":
                    return borderDoubleClick;
                case "textBoxtabItemOBJ_SelectionChanged":
                    return borderSelectionChanged;
                case "textBoxtabItemOBJ_MouseDoubleClick":
                    return borderDoubleClick;
                case "textBoxtabItemSCR_OnOpen":
                    return borderOnOpen;
                case "textBoxtabItemSCR_OnClose":
                    return borderClose;
                case "textBoxtabItemOBJ_MouseRightDown":
                    return borderRightDown;
                case "tabItemOBJ_MouseRightDown":
                    return borderRightDown;
                case "textBoxtabItemOBJ_MouseRightUp":
                    return borderMouseRightUp;
                case "tabItemSCR_OnWhile":
                    return borderWhile;
                case "tabItemOBJ_SelectionChanged":
                    return borderSelectionChanged;
            }
            return null;
        }
        /// <summary>
        /// Quando foco no textEditor muda isso valida o texto anterior e salva no Code do script
        ///  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ValidateOnFocusChange(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A direct cast, so a sender other than an AvalonEdit TextEditor throws instead of
            // being skipped.
            ICSharpCode.AvalonEdit.TextEditor textEditor = (ICSharpCode.AvalonEdit.TextEditor)sender;

            // Focus moving into the completion popup, one of its list items, or the editor's own
            // text area is still part of editing, so nothing is validated or saved.
            if (e.NewFocus == completionWindow) return;
            if (e.NewFocus is ListBoxItem) return;
            if (e.NewFocus == textEditor.TextArea) return;
            // Skips while another validation or an application-wide validation is running, which
            // also prevents this handler from re-entering itself.
            if (Editors.Controls.Validation.TagsValidationRules.isValidating) return;
            if (LogicalCompiler.ValidatingApplication) return;
            isInitialized = true;

            if (!isLoadingScript)
            {
                // Set before validating so a focus change raised during validation takes the
                // branch above as already handled.
                isLoadingScript = true;
                Editors.Controls.Validation.TagsValidationRules.isValidating = true;
                if (CanValidade)
                {
                    FrameworkElement focusedElement = e.NewFocus as FrameworkElement;
                    // Moving focus to an element named Undo or Redo skips validation, but the text
                    // is still saved below.
                    if (focusedElement == null || (focusedElement.Name != "Undo" && focusedElement.Name != "Redo"))
                    {
                        isLoadingScript = ValidateTabsScript(textEditor, false);
                    }
                }
                // If CanValidade is false, isLoadingScript is still true here, so the script is
                // recorded as having no errors.
                hasScriptErrors = !isLoadingScript;
                Editors.Controls.Validation.TagsValidationRules.isValidating = false;
                // Always left set, so the next validation needs UpdateEditingMarker to clear the
                // flag first.
                isLoadingScript = true;
            }

            GLogic gLogic = null;
            // The owning GLogic is found by walking up to the enclosing Grid, whose parent TabItem
            // carries it in Tag; if any link is missing, nothing is saved.
            Grid gridTag = WPFHelper.GetVisualParent<Grid>(textEditor);
            if (gridTag != null)
            {
                TabItem selectedTab = gridTag.Parent as TabItem;

                if (selectedTab != null)
                {
                    gLogic = selectedTab.Tag as GLogic;                   
                }
                
            }
            
            if (gLogic != null)
            {
                // Code is not overwritten while the logic is compiling, and it is assigned only
                // when the text actually differs.
                if (!gLogic.IsCompiling)
                {
                    if (gLogic.Code != textEditor.Text)
                    {
                        gLogic.Code = textEditor.Text;
                    }
                }
            }

            if (e.NewFocus is TabItem) UpdateTabIcon(tabControl1.SelectedItem as TabItem);
        }
        void UpdateEditingMarker(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == completionWindow) { return; }
            if (e.NewFocus is ListBoxItem) { return; }

            // Clearing this allows the next ValidateOnFocusChange to run one validation pass.
            isLoadingScript = false;
            // The marker is shown only when focus moves to the graphics view or docking areas
            // while a validation is in progress.
            if (e.NewFocus is GView || e.NewFocus is DockableContent || e.NewFocus is GraphicsDock)
            {
                Image imageEditing = WPFHelper.FindVisualChild<Image>(tabControl1.SelectedItem as Visual);
                if (Editors.Controls.Validation.TagsValidationRules.isValidating && imageEditing != null)
                {
                    imageEditing.Source = new BitmapImage(new Uri("Icons/ScriptEditingMarker.png", UriKind.Relative));
                    imageEditing.Visibility = Visibility.Visible;
                }
            }

            ICSharpCode.AvalonEdit.TextEditor textEditor = sender as ICSharpCode.AvalonEdit.TextEditor;
            if (textEditor == null) return;
            if (textEditor.Text != null)
            {
                // Restores the caret to completionIndex only when that position lies strictly
                // inside the text; for example, with a length of 10 and an index of 10 the caret
                // is left where it is.
                if (textEditor.Text.Length > completionIndex)
                {
                    textEditor.Select(completionIndex, 0);
                }                   
            }
        }
        private void ShowEditingMarker(object sender, RoutedEventArgs e)
        {
            Image imageEditing = null;

            imageEditing = WPFHelper.FindVisualChild<Image>(tabControl1.SelectedItem as Visual);

            // Shown only while validation is flagged as running and the selected tab contains an
            // Image.
            if (Editors.Controls.Validation.TagsValidationRules.isValidating && imageEditing != null)
            {
                imageEditing.Source = new BitmapImage(new Uri("Icons/ScriptEditingMarker.png", UriKind.Relative));
                imageEditing.Visibility = Visibility.Visible;
            }

            ICSharpCode.AvalonEdit.TextEditor textEditor = sender as ICSharpCode.AvalonEdit.TextEditor;
            if (textEditor != null)
            {
                UpdateLineText(textEditor, false);
            }
        }
    }
}
