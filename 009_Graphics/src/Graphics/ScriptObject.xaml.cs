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
    public delegate void KeyPressedHandler(string textEditorName, KeyEventArgs e);

    private ref KeyPressedHandler keyPressedCallback => ref keyPressedHandler;

#if false // repeat of ScriptObject.cs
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
#endif

    List<TabItem> openTabItems;
    List<TabItem> closedTabItems;
#if false // repeat of ScriptObject.cs
    IEnumerable<TabItem> filteredTabs;
#endif

    private EventHandler focusChanged;

#if false // repeat of ScriptObject.cs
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
#endif

    #region private member

    private bool isLoadingScript;
    private bool isUpdating;
    private bool isDirty;

#if false // repeat of ScriptObject.cs
    private CompletionWindow completionWindow;
#endif
    private int completionIndex;
    private int caretAnchor;
#if false // repeat of ScriptObject.cs
    private string completionText;
#endif

    private string oldText;

    char[] delimiters;

#if false // repeat of ScriptObject.cs
    bool isTextChanging;
#endif
    bool hasPendingSync;

    object currentObject;

    bool allowEditing;
    bool canValidate;
    bool canChangeSelectedLogics;

    TabItem lastObjTab;
    TabItem closeTabItem;

    bool isEditable;
#if false // repeat of ScriptObject.cs
    bool isFocusPending;
#endif
    int lastIndex;
#if false // repeat of ScriptObject.cs
    int savedSelectionLength;
#endif
    bool editorInitialized;
    bool focusRequested;

#if false // repeat of ScriptObject.cs
    private Border border;

    //notify property event
    private PropertyChangedEventHandler propertyChangedHandler;
#endif

    bool isInitialized;
    bool dragActive;
    bool isCaretVisible;
    Visibility editorVisibility;

    #endregion

#if false // repeat of ScriptObject.cs
    public bool isHighLighting = false;
#endif

    #region send and receive text/selection with other windows

#if false // repeat of ScriptObject.cs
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
#endif
    #endregion

#if false // repeat of ScriptObject.cs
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
#endif
  }
}
