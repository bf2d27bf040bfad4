using ICSharpCode.AvalonEdit.CodeCompletion;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;

namespace Graphics
{
  /// <summary>
  /// Logica di interazione per ScriptObject.xaml
  /// </summary>
  public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
  {
    public delegate void KeyPressedHandler(object sender, KeyEventArgs e);

    private KeyPressedHandler keyPressedCallback;

    public event KeyPressedHandler KeyPressedEvent
    {
      add { keyPressedCallback += value; }
      remove { keyPressedCallback -= value; }
    }

    /// <summary>
    /// Removes any earlier subscription of the same method before adding, so calling this
    /// repeatedly leaves one call per key press instead of stacking duplicates.
    /// </summary>
    public void RegisterOnKeyPressed(KeyPressedHandler handler)
    {
      if (this.keyPressedCallback != null)
      {
        UnregisterOnKeyPressed(handler);
      }

      this.KeyPressedEvent += handler;
    }

    /// <summary>
    /// The handler must not be null once any subscriber exists, because its Method is read.
    /// </summary>
    public void UnregisterOnKeyPressed(KeyPressedHandler handler)
    {
      if (this.keyPressedCallback != null)
      {
        // This loops over a copy of the invocation list, so removing handlers inside the loop does
        // not disturb it. Each matching entry triggers one removal, which also clears duplicate
        // subscriptions.
        Delegate[] delegateStyle = this.keyPressedCallback.GetInvocationList();
        for (int cpt = 0; cpt < delegateStyle.Length; cpt += 1)
        {
          if (delegateStyle[cpt].Method == handler.Method)
          {
            this.KeyPressedEvent -= handler;
          }
        }
      }
    }

    List<TabItem> openTabItems;
    List<TabItem> closedTabItems;
    IEnumerable<TabItem> filteredTabs;

    private EventHandler focusChanged;

    public event EventHandler SelectGraphicObjectFromScriptView
    {
      add { focusChanged += value; }
      remove { focusChanged -= value; }
    }

    /// <summary>
    /// This keeps the same one-subscription rule as RegisterOnKeyPressed.
    /// </summary>
    public void RegisterOnSelectGraphicObjectFromScriptView(EventHandler handler)
    {
      if (this.focusChanged != null)
      {
        UnregisterOnSelectGraphicObjectFromScriptView(handler);
      }

      this.SelectGraphicObjectFromScriptView += handler;
    }

    public void UnregisterOnSelectGraphicObjectFromScriptView(EventHandler handler)
    {
      if (this.focusChanged != null)
      {
        Delegate[] delegateStyle = this.focusChanged.GetInvocationList();
        for (int cpt = 0; cpt < delegateStyle.Length; cpt += 1)
        {
          if (delegateStyle[cpt].Method == handler.Method)
          {
            this.SelectGraphicObjectFromScriptView -= handler;
          }
        }
      }
    }

    #region private member

    private bool isLoadingScript;
    private bool isUpdating;
    private bool isDirty;

    private CompletionWindow completionWindow;
    private int completionIndex;
    private int caretAnchor;
    private string completionText;

    private string oldText;

    char[] delimiters;

    bool isTextChanging;
    bool hasPendingSync;

    object currentObject;

    bool allowEditing;
    bool canValidate;
    bool canChangeSelectedLogics;

    TabItem lastObjTab;
    TabItem closeTabItem;

    bool isEditable;
    bool isFocusPending;
    int lastIndex;
    int savedSelectionLength;
    bool editorInitialized;
    bool focusRequested;

    private Border border;

    //notify property event
    private PropertyChangedEventHandler propertyChangedHandler;

    bool isInitialized;
    bool dragActive;
    bool isCaretVisible;
    Visibility editorVisibility;

    #endregion

    public bool isHighLighting = false;

    #region send and receive text/selection with other windows

    /// <summary>
    /// When no editor is selected, reads return an empty string and writes are dropped.
    /// </summary>
    public string CurrentText
    {
      get
      {
        if (SelectedTextEditor != null)
        {
          return SelectedTextEditor.Text;
        }
        else
        {
          return "";
        }
      }
      set
      {
        if (SelectedTextEditor != null)
        {
          SelectedTextEditor.Text = value;
        }
      }
    }

    public string OldText
    {
      get
      {
        return oldText;
      }
      set
      {
        oldText = value;
      }
    }

    public object CurrentSelection
    {
      get
      {
        return currentObject;
      }
    }

    public bool CanFireSelectionChanged
    {
      get
      {
        return allowEditing;
      }
      set
      {
        if (allowEditing != value)
        {
          allowEditing = value;
        }
      }
    }

    public bool CanValidade
    {
      get
      {
        return canValidate;
      }
      set
      {
        if (canValidate != value)
        {
          canValidate = value;
        }
      }
    }

    public bool CanChangeSelectedLogics
    {
      get
      {
        return canChangeSelectedLogics;
      }
      set
      {
        if (canChangeSelectedLogics != value)
        {
          canChangeSelectedLogics = value;
        }
      }
    }

    /// <summary>
    /// When no editor is selected, reads return 0 and writes are ignored. SelectionStart and
    /// SelectionLength work the same way.
    /// </summary>
    public int CaretPos
    {
      get
      {
        if (SelectedTextEditor != null)
        {
          return SelectedTextEditor.CaretOffset;
        }

        return 0;
      }
      set
      {
        if (SelectedTextEditor != null)
        {
          SelectedTextEditor.CaretOffset = value;
        }
      }
    }

    public int SelectionStart
    {
      get
      {
        if (SelectedTextEditor != null)
        {
          return SelectedTextEditor.SelectionStart;
        }

        return 0;
      }
      set
      {
        if (SelectedTextEditor != null)
        {
          SelectedTextEditor.SelectionStart = value;
        }
      }
    }

    public int SelectionLength
    {
      get
      {
        if (SelectedTextEditor != null)
        {
          return SelectedTextEditor.SelectionLength;
        }

        return 0;
      }
      set
      {
        if (SelectedTextEditor != null)
        {
          SelectedTextEditor.SelectionLength = value;
        }
      }
    }
    #endregion

    /// <summary>
    /// This does nothing when no editor tab is selected.
    /// </summary>
    public void FocusScript()
    {
      if (SelectedTextEditor != null)
      {
        SelectedTextEditor.Focus();
      }
    }
  }
}
