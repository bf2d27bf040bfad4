/*
 * Gives the script text editors of ScriptObject a lazily built Cut/Copy/Paste context menu, moves
 * the caret to the mouse on click, commits completion entries on mouse down, and reloads the shown
 * object or view. SelectedTextEditor picks one loaded editor among the script tabs, and the caret,
 * selection and menu handlers all act on that editor. The selection is saved as the menu starts
 * opening and written back once it has opened.
 */
using ConfigSuite.Internationalization;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics
{
  public partial class ScriptObject : WPFHelpers.ITextEditor
  {
    #region ScriptsContextMenu

    private void PlaceCaretAtMouse(object sender, MouseButtonEventArgs e)
    {
      // The context menu is created on the first caret placement rather than at construction, so
      // it exists only after this handler has run once.
      if (ContextMenu == null)
        BuildContextMenu();

      if (SelectedTextEditor == null)
        return;

      var pos = SelectedTextEditor.GetPositionFromPoint(e.GetPosition(SelectedTextEditor));

      // A null position means the mouse point maps to no text location, and the caret then stays
      // where it was.
      if (pos == null)
        return;

      SelectedTextEditor.TextArea.Caret.Position = pos.Value;
    }

    private void HandleCompletionMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (completionWindow == null)
        return;

      var directlyOver = e.MouseDevice.DirectlyOver;

      // Insertion is requested only for clicks on a TextBlock or on a Decorator whose
      // ContentPresenter child holds a MyCompletionData item; clicks anywhere else in the
      // completion window do nothing.
      if (directlyOver is TextBlock
        || (directlyOver is Decorator
            && ((Decorator)directlyOver).Child is ContentPresenter
            && ((ContentPresenter)((Decorator)directlyOver).Child).Content is WPFHelpers.MyCompletionData))
      {
        completionWindow.CompletionList.RequestInsertion(e);
      }
    }
    private void BuildContextMenu()
    {
      ContextMenu = new ContextMenu();
      MenuItem cut = AddContextMenuItem(ContextMenu, StringTable.GView_ContextMenuItem_Cut, this.OnCutClicked);
      MenuItem copy = AddContextMenuItem(ContextMenu, StringTable.GView_ContextMenuItem_Copy, this.OnCopyClicked);
      MenuItem paste = AddContextMenuItem(ContextMenu, StringTable.GView_ContextMenuItem_Paste, this.OnPasteClicked);
      // ContextMenuOpening fires before Opened, so SaveSelection always runs before
      // RestoreSelection for the same menu opening.
      this.ContextMenu.Opened += new RoutedEventHandler(this.RestoreSelection);
      this.ContextMenuOpening += new ContextMenuEventHandler(this.SaveSelection);
    }
    private void SaveSelection(object sender, ContextMenuEventArgs e)
    {
      if (SelectedTextEditor == null)
      {
        // Marking the event handled stops the menu from opening, so the restore and click handlers
        // do not run against a null editor.
        e.Handled = true;
        return;
      }
      savedSelectionLength = SelectedTextEditor.SelectionLength;
      lastIndex = SelectedTextEditor.SelectionStart;
    }
    private void RestoreSelection(object sender, RoutedEventArgs e)
    {
      SelectedTextEditor.SelectionStart = lastIndex;
      SelectedTextEditor.SelectionLength = savedSelectionLength;
    }
    private MenuItem AddContextMenuItem(ContextMenu contextMenu, string header, RoutedEventHandler action)
    {
      MenuItem menuItem = new MenuItem();
      menuItem.Header = header;
      // The item name is the header with its spaces removed, so a header such as "Select All"
      // gives the name "SelectAll".
      menuItem.Name = header.Replace(" ", "");
      menuItem.Click += action;
      contextMenu.Items.Add(menuItem);
      return menuItem;
    }
    private void OnCutClicked(object sender, RoutedEventArgs e)
    {
      SelectedTextEditor.Cut();
    }

    private void OnCopyClicked(object sender, RoutedEventArgs e)
    {
      SelectedTextEditor.Copy();
    }

    private void OnPasteClicked(object sender, RoutedEventArgs e)
    {
      SelectedTextEditor.Paste();
    }

    public ICSharpCode.AvalonEdit.TextEditor SelectedTextEditor
    {
      get
      {
        // The checks run in a fixed order, so if several tabs are loaded the first one in this
        // list wins, and null comes back when none is loaded.
        if (textBoxtabItemOBJ_MouseUp.IsLoaded)
          return textBoxtabItemOBJ_MouseUp;
        else if (textBoxtabItemOBJ_MouseDown.IsLoaded)
          return textBoxtabItemOBJ_MouseDown;
        else if (textBoxtabItemOBJ_MouseWhile.IsLoaded)
          return textBoxtabItemOBJ_MouseWhile;
        else if (textBoxtabItemOBJ_MouseRightUp.IsLoaded)
          return textBoxtabItemOBJ_MouseRightUp;
        else if (textBoxtabItemOBJ_MouseRightDown.IsLoaded)
          return textBoxtabItemOBJ_MouseRightDown;
        else if (textBoxtabItemOBJ_MouseDoubleClick.IsLoaded)
          return textBoxtabItemOBJ_MouseDoubleClick;
        else if (textBoxtabItemOBJ_SelectionChanged.IsLoaded)
          return textBoxtabItemOBJ_SelectionChanged;
        else if (textBoxtabItemSCR_OnOpen.IsLoaded)
          return textBoxtabItemSCR_OnOpen;
        else if (textBoxtabItemSCR_OnWhile.IsLoaded)
          return textBoxtabItemSCR_OnWhile;
        else if (textBoxtabItemSCR_OnClose.IsLoaded)
          return textBoxtabItemSCR_OnClose;
        else
          return null;
      }
    }

    #endregion

    public void ReloadScripts(Graphics.Objects.IGraphicObject obj, GView view)
    {
      // The current object is cleared even when neither branch below runs, for example when both
      // arguments are null.
      currentObject = null;

      // The editing flag is put back after the display calls, so it keeps the value it had before
      // the reload.
      bool allowEditingTemp = allowEditing;
      if (obj != null && obj is Graphics.Objects.AbstractGObject)
      {
        DisplayGraphicObject(obj, true);
      }
      else if (view != null)
      {
        DisplayViewObject(view);
      }
      allowEditing = allowEditingTemp;
    }
  }
}
