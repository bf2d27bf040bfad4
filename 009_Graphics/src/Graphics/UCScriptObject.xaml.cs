/*
 * Keeps the script code of the selected graphic object in step with the AvalonEdit editors of this
 * control. OnEditorTextChanged receives a text-changed event and first picks the target: a GView
 * (open, while and close scripts), or otherwise an AbstractGObjectWithAction (mouse and selection
 * scripts). It then matches the sending editor to one script and copies the editor's text into
 * that script's Code. OnTabSelectionChanged reacts to tab switches by loading the OnOpen, OnWhile
 * or OnClose editor's document text into completionText. Both methods share currentObject, the
 * editor fields and completionText, and OnEditorTextChanged also uses hasPendingSync to decide
 * when completionText is refreshed.
 */
using WPFHelpers;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using Graphics.Objects;
using System;
using ICSharpCode.AvalonEdit.Editing;

namespace Graphics
{
public partial class ScriptObject : UserControl, System.ComponentModel.INotifyPropertyChanged, WPFHelpers.ITextEditor, System.IDisposable, System.Windows.Markup.IComponentConnector
{
    /// <summary>
    /// The sender is compared by reference with each editor field, so an editor that is not listed
    /// here changes nothing. Before any write, the script must not be in undo/redo and the editor
    /// text must not be exactly "@"; for action objects the text must also differ from the stored
    /// Code.
    /// </summary>
    private void OnEditorTextChanged(object a, System.EventArgs b)
    {
        // The GView test comes first, so a GView is handled only in this branch and never reaches
        // the AbstractGObjectWithAction branch below.
        GView c = currentObject as GView;
        if (c != null)
        {
            if (a == textBoxtabItemSCR_OnOpen)
            {
                // Unlike the action-object branches, this does not compare the text with the
                // current Code, so each qualifying change reassigns OnOpen.Code even when the text
                // is identical.
                if (!c.m_oViewElement.OnOpen.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString())
                {
                    // Code is written while CanCompile is false, and CanCompile is set back to
                    // true afterward, so the assignment itself never runs with CanCompile true;
                    // every script below uses the same bracketing.
                    c.m_oViewElement.OnOpen.CanCompile = false;
                    c.m_oViewElement.OnOpen.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                    c.m_oViewElement.OnOpen.CanCompile = true;
                }
                // completionText is taken from the OnOpen editor only while hasPendingSync is
                // false. The flag is then set, and nothing in this method clears it, so later
                // edits leave completionText unchanged until the flag is false again.
                if (!hasPendingSync)
                {
                    this.completionText = (a as ICSharpCode.AvalonEdit.TextEditor).Document.Text;
                    hasPendingSync = true;
                }
            }
            else if (a == textBoxtabItemSCR_OnWhile)
            {
                if (!c.m_oViewElement.OnWhile.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString())
                {
                    c.m_oViewElement.OnWhile.CanCompile = false;
                    c.m_oViewElement.OnWhile.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                    c.m_oViewElement.OnWhile.CanCompile = true;
                }
            }
            else if (a == textBoxtabItemSCR_OnClose)
            {
                if (!c.m_oViewElement.OnClose.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString())
                {
                    c.m_oViewElement.OnClose.CanCompile = false;
                    c.m_oViewElement.OnClose.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                    c.m_oViewElement.OnClose.CanCompile = true;
                }
            }
        }
        else
        {
            // This branch is reached only when currentObject is not a GView; if it is not an
            // AbstractGObjectWithAction either, or is null, the event is ignored.
            AbstractGObjectWithAction A = (currentObject as AbstractGObjectWithAction);
            if (A != null)
            {
                if (a == textBoxtabItemOBJ_MouseUp)
                {
                    // Example: if MouseUp.Code is "x=1" and the editor also holds "x=1", the last
                    // condition fails and nothing is written, so identical code is never
                    // reassigned.
                    if (!A.MouseUp.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && A.MouseUp.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                    {
                        A.MouseUp.CanCompile = false;
                        A.MouseUp.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                        A.MouseUp.CanCompile = true;
                    }
                }
                else if (a == textBoxtabItemOBJ_MouseDown)
                {
                    if (!A.MouseDown.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && A.MouseDown.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                    {
                        A.MouseDown.CanCompile = false;
                        A.MouseDown.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                        A.MouseDown.CanCompile = true;
                    }
                }
                else if (a == textBoxtabItemOBJ_MouseWhile)
                {
                    if (!A.MouseWhile.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && A.MouseWhile.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                    {
                        A.MouseWhile.CanCompile = false;
                        A.MouseWhile.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                        A.MouseWhile.CanCompile = true;
                    }
                }
                else if (a == textBoxtabItemOBJ_MouseRightUp)
                {
                    if (!A.MouseRightUp.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && A.MouseRightUp.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                    {
                        A.MouseRightUp.CanCompile = false;
                        A.MouseRightUp.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                        A.MouseRightUp.CanCompile = true;
                    }
                }
                else if (a == textBoxtabItemOBJ_MouseRightDown)
                {
                    if (!A.MouseRightDown.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && A.MouseRightDown.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                    {
                        A.MouseRightDown.CanCompile = false;
                        A.MouseRightDown.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                        A.MouseRightDown.CanCompile = true;
                    }
                }
                else if (a == textBoxtabItemOBJ_MouseDoubleClick)
                {
                    if (!A.MouseDoubleClick.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && A.MouseDoubleClick.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                    {
                        A.MouseDoubleClick.CanCompile = false;
                        A.MouseDoubleClick.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                        A.MouseDoubleClick.CanCompile = true;
                    }
                }
                else if (a == textBoxtabItemOBJ_SelectionChanged)
                {
                    // SelectionChanged is reached through the GComboBox and GListBox types rather
                    // than through AbstractGObjectWithAction, so the object is tested against each
                    // type; the two checks are separate ifs, not else-if.
                    if (A is GComboBox)
                    {
                        if (!(A as GComboBox).SelectionChanged.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && (A as GComboBox).SelectionChanged.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                        {
                            (A as GComboBox).SelectionChanged.CanCompile = false;
                            (A as GComboBox).SelectionChanged.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                            (A as GComboBox).SelectionChanged.CanCompile = true;
                        }
                    }
                    if (A is GListBox)
                    {
                        if (!(A as GListBox).SelectionChanged.InUndoRedo && (a as ICSharpCode.AvalonEdit.TextEditor).Text != '@'.ToString() && (A as GListBox).SelectionChanged.Code != (a as ICSharpCode.AvalonEdit.TextEditor).Text)
                        {
                            (A as GListBox).SelectionChanged.CanCompile = false;
                            (A as GListBox).SelectionChanged.Code = (a as ICSharpCode.AvalonEdit.TextEditor).Text;
                            (A as GListBox).SelectionChanged.CanCompile = true;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only the three view-script tabs refresh completionText; any other tab returns early and
    /// leaves completionText unchanged.
    /// </summary>
    private void OnTabSelectionChanged(object a, System.Windows.Controls.SelectionChangedEventArgs b)
    {
        ICSharpCode.AvalonEdit.TextEditor c = null;    
        // Events from a sender that is not a TabControl, or whose selected item is not a TabItem,
        // are ignored.
        if (a is System.Windows.Controls.TabControl)
        {
            if ((((a as System.Windows.Controls.TabControl)).SelectedItem as System.Windows.Controls.TabItem) != null)
            {
                System.String e;
                e = (((a as System.Windows.Controls.TabControl)).SelectedItem as System.Windows.Controls.TabItem).Name;
                // Tabs are matched by their Name string, so a tab whose name differs from these
                // literals falls through to the early return.
                if (e == "tabItemSCR_OnOpen")
                {
                    c = textBoxtabItemSCR_OnOpen;
                }
                else if (e == "tabItemSCR_OnWhile")
                {
                    c = textBoxtabItemSCR_OnWhile;
                }
                else if (e == "tabItemSCR_OnClose")
                {
                    c = textBoxtabItemSCR_OnClose;
                }
                else
                {
                    return;
                }
                if (c != null)
                {
                    // Unlike OnEditorTextChanged, this assignment does not check hasPendingSync,
                    // so switching to one of these tabs always overwrites completionText with that
                    // editor's current text.
                    this.completionText = c.Document.Text;
                }
            }
        }
    }
}
}
