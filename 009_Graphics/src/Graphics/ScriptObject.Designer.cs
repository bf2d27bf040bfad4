namespace Graphics
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.TextFormatting;
    
    public partial class ScriptObject : System.Windows.Controls.UserControl, WPFHelpers.ITextEditor, System.ComponentModel.INotifyPropertyChanged, System.IDisposable, System.Windows.Markup.IComponentConnector {
protected virtual void Dispose(bool disposing) {
if (this.isCaretVisible) {
return;
}
if (disposing) {
this.PreviewGotKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.RefreshAutoCompleteScreenTags);
if ((this.textBoxtabItemOBJ_MouseDown != null)) {
this.textBoxtabItemOBJ_MouseDown.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemOBJ_MouseDown_Loaded);
this.textBoxtabItemOBJ_MouseDown.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemOBJ_MouseDown.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemOBJ_MouseDown.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemOBJ_MouseDown.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemOBJ_MouseDown.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemOBJ_MouseDown.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemOBJ_MouseDown.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemOBJ_MouseDown.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemOBJ_MouseDown.TextArea != null)) {
this.textBoxtabItemOBJ_MouseDown.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemOBJ_MouseDown.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemOBJ_MouseDown.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemOBJ_MouseDown.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemOBJ_MouseDown.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemOBJ_MouseDown.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemOBJ_MouseDown = null;
if ((this.textBoxtabItemOBJ_SelectionChanged != null)) {
this.textBoxtabItemOBJ_SelectionChanged.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemOBJ_SelectionChanged.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemOBJ_SelectionChanged.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemOBJ_SelectionChanged.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemOBJ_SelectionChanged.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemOBJ_SelectionChanged.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemOBJ_SelectionChanged.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemOBJ_SelectionChanged.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemOBJ_SelectionChanged.TextArea != null)) {
this.textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemOBJ_SelectionChanged.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemOBJ_SelectionChanged.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemOBJ_SelectionChanged.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemOBJ_SelectionChanged.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemOBJ_SelectionChanged = null;
if ((this.textBoxtabItemOBJ_MouseDoubleClick != null)) {
this.textBoxtabItemOBJ_MouseDoubleClick.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemOBJ_MouseDoubleClick_Loaded);
this.textBoxtabItemOBJ_MouseDoubleClick.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemOBJ_MouseDoubleClick.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemOBJ_MouseDoubleClick.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemOBJ_MouseDoubleClick.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemOBJ_MouseDoubleClick.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemOBJ_MouseDoubleClick.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemOBJ_MouseDoubleClick.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemOBJ_MouseDoubleClick.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemOBJ_MouseDoubleClick.TextArea != null)) {
this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemOBJ_MouseDoubleClick.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemOBJ_MouseDoubleClick = null;
if ((this.textBoxtabItemOBJ_MouseRightDown != null)) {
this.textBoxtabItemOBJ_MouseRightDown.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemOBJ_MouseRightDown_Loaded);
this.textBoxtabItemOBJ_MouseRightDown.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemOBJ_MouseRightDown.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemOBJ_MouseRightDown.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemOBJ_MouseRightDown.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemOBJ_MouseRightDown.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemOBJ_MouseRightDown.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemOBJ_MouseRightDown.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemOBJ_MouseRightDown.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemOBJ_MouseRightDown.TextArea != null)) {
this.textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemOBJ_MouseRightDown.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemOBJ_MouseRightDown.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemOBJ_MouseRightDown.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemOBJ_MouseRightDown.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemOBJ_MouseRightDown = null;
if ((this.textBoxtabItemOBJ_MouseWhile != null)) {
this.textBoxtabItemOBJ_MouseWhile.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemOBJ_MouseWhile_Loaded);
this.textBoxtabItemOBJ_MouseWhile.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemOBJ_MouseWhile.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemOBJ_MouseWhile.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemOBJ_MouseWhile.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemOBJ_MouseWhile.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemOBJ_MouseWhile.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemOBJ_MouseWhile.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemOBJ_MouseWhile.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemOBJ_MouseWhile.TextArea != null)) {
this.textBoxtabItemOBJ_MouseWhile.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemOBJ_MouseWhile.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemOBJ_MouseWhile.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemOBJ_MouseWhile.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemOBJ_MouseWhile.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemOBJ_MouseWhile.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemOBJ_MouseWhile = null;
if ((this.textBoxtabItemSCR_OnOpen != null)) {
this.textBoxtabItemSCR_OnOpen.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemSCR_OnOpen_Loaded);
this.textBoxtabItemSCR_OnOpen.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemSCR_OnOpen.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemSCR_OnOpen.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemSCR_OnOpen.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemSCR_OnOpen.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemSCR_OnOpen.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemSCR_OnOpen.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemSCR_OnOpen.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemSCR_OnOpen.TextArea != null)) {
this.textBoxtabItemSCR_OnOpen.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemSCR_OnOpen.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemSCR_OnOpen.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemSCR_OnOpen.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemSCR_OnOpen.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemSCR_OnOpen.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemSCR_OnOpen = null;
if ((this.textBoxtabItemOBJ_MouseUp != null)) {
this.textBoxtabItemOBJ_MouseUp.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemOBJ_MouseUp_Loaded);
this.textBoxtabItemOBJ_MouseUp.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemOBJ_MouseUp.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemOBJ_MouseUp.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemOBJ_MouseUp.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemOBJ_MouseUp.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemOBJ_MouseUp.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemOBJ_MouseUp.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemOBJ_MouseUp.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemOBJ_MouseUp.TextArea != null)) {
this.textBoxtabItemOBJ_MouseUp.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemOBJ_MouseUp.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemOBJ_MouseUp.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemOBJ_MouseUp.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemOBJ_MouseUp.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemOBJ_MouseUp.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemOBJ_MouseUp = null;
if ((this.textBoxtabItemOBJ_MouseRightUp != null)) {
this.textBoxtabItemOBJ_MouseRightUp.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemOBJ_MouseRightUp_Loaded);
this.textBoxtabItemOBJ_MouseRightUp.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemOBJ_MouseRightUp.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemOBJ_MouseRightUp.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemOBJ_MouseRightUp.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemOBJ_MouseRightUp.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemOBJ_MouseRightUp.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemOBJ_MouseRightUp.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemOBJ_MouseRightUp.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemOBJ_MouseRightUp.TextArea != null)) {
this.textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemOBJ_MouseRightUp.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemOBJ_MouseRightUp.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemOBJ_MouseRightUp.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemOBJ_MouseRightUp.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemOBJ_MouseRightUp = null;
if ((this.textBoxtabItemSCR_OnWhile != null)) {
this.textBoxtabItemSCR_OnWhile.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemSCR_OnWhile_Loaded);
this.textBoxtabItemSCR_OnWhile.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemSCR_OnWhile.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemSCR_OnWhile.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemSCR_OnWhile.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemSCR_OnWhile.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemSCR_OnWhile.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemSCR_OnWhile.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemSCR_OnWhile.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemSCR_OnWhile.TextArea != null)) {
this.textBoxtabItemSCR_OnWhile.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemSCR_OnWhile.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemSCR_OnWhile.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemSCR_OnWhile.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemSCR_OnWhile.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemSCR_OnWhile.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemSCR_OnWhile = null;
if ((this.textBoxtabItemSCR_OnClose != null)) {
this.textBoxtabItemSCR_OnClose.Loaded -= new System.Windows.RoutedEventHandler(this.textBoxtabItemSCR_OnClose_Loaded);
this.textBoxtabItemSCR_OnClose.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(this.OnEditorPreviewKeyUp);
this.textBoxtabItemSCR_OnClose.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorPreviewMouseUp);
this.textBoxtabItemSCR_OnClose.GotFocus -= new System.Windows.RoutedEventHandler(this.ShowEditingMarker);
this.textBoxtabItemSCR_OnClose.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.UpdateEditingMarker);
this.textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ValidateOnFocusChange);
this.textBoxtabItemSCR_OnClose.KeyUp -= new System.Windows.Input.KeyEventHandler(this.HandleTabKeyDown);
this.textBoxtabItemSCR_OnClose.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleEditorKeyDown);
this.textBoxtabItemSCR_OnClose.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.OnEditorMouseButton);
this.textBoxtabItemSCR_OnClose.TextChanged -= new System.EventHandler(this.OnEditorTextChanged);
if ((this.textBoxtabItemSCR_OnClose.TextArea != null)) {
this.textBoxtabItemSCR_OnClose.TextArea.TextEntering -= new System.Windows.Input.TextCompositionEventHandler(this.OnTextEntered);
this.textBoxtabItemSCR_OnClose.TextArea.TextEntered -= new System.Windows.Input.TextCompositionEventHandler(this.PopulateCompletion);
this.textBoxtabItemSCR_OnClose.TextArea.KeyUp -= new System.Windows.Input.KeyEventHandler(this.OnPreviewKeyDown);
this.textBoxtabItemSCR_OnClose.TextArea.TextView.Drop -= new System.Windows.DragEventHandler(this.OnScriptDragEnter);
this.textBoxtabItemSCR_OnClose.TextArea.GotFocus -= new System.Windows.RoutedEventHandler(this.RegisterCompletionHandler);
this.textBoxtabItemSCR_OnClose.TextArea.LostFocus -= new System.Windows.RoutedEventHandler(this.UnregisterCompletionHandler);
}
}
this.textBoxtabItemSCR_OnClose = null;
if ((this.tabControl1 != null)) {
this.tabControl1.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.OnTabSelectionChanged);
this.tabControl1.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(this.HandleControlKeyDown);
((System.Windows.Controls.ItemsControl)(this.tabControl1)).Items.Clear();
((System.Windows.FrameworkElement)(this.tabControl1)).Resources.Clear();
this.tabControl1 = null;
}
}
this.isCaretVisible = true;
}
    }
}
