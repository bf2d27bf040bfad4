using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Loader;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Editors;
using Editors.Controls;
using Kernel.Tag;
using OPCHDAClientEditor.OPCHDAKernel;
using WPFHelpers.Controls;

namespace OPCHDAClientEditor
{
  /// <summary>
  ///   Interaction logic for OPCHDAView.xaml
  /// </summary>
  public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged, IComponentConnector, IStyleConnector
  {
    protected virtual void Dispose(bool disposing)
    {
      if (isDirty)
        return;

      if (disposing)
      {
        dllHelper.Dispose();

        AssemblyLoadContext.Default.Resolving -= ResolveAssembly;

        ((PhiTextBox)m_oTextBoxRemotePC).LostFocus -= m_oTextBoxRemotePC_LostFocus;

        base.PreviewMouseDown -= OnPreviewMouseDown;

        UnregisterRefreshEvent(RefreshView);

        TagManager.UnregisterOnTagManagerReloaded(InvokeOnDispatcher);

        if (undoHistory != null)
        {
          undoHistory.Clear();
          undoHistory = null;
        }

        if (ItemSources != null)
        {
          ItemSources.Clear();
          ItemSources = null;
        }

        if (m_OPCHDADocument != null)
        {
          m_OPCHDADocument.UnregisterFillViewEvent(OnFillViewRequested);
          m_OPCHDADocument.Dispose();
          m_OPCHDADocument = null;
        }

        if (wrapper != null)
        {
          wrapper.UnregisterOnPropertyChanged(HandlePropertyChanged);
          wrapper.Dispose();
          wrapper = null;
        }

        if (itemHosts != null)
        {
          for (int z = 0; z < itemHosts.Values.Count; z++)
          {
            itemHosts.Values.ElementAt(z).Dispose();
          }

          itemHosts.Clear();
          itemHosts = null;
        }

        if (itemTextBoxes != null)
        {
          itemTextBoxes.Clear();
          itemTextBoxes = null;
        }

        if (indexedItems != null)
        {
          indexedItems.Clear();
          indexedItems = null;
        }

        if (itemList != null)
        {
          itemList.Clear();
          itemList = null;
        }

        if (cachedObjects != null)
        {
          cachedObjects.Clear();
          cachedObjects = null;
        }

        if (itemActions != null)
        {
          foreach (KeyValuePair<OPCHDAItemProperties, TGAction> i in itemActions)
          {
            i.Key.Dispose();
          }

          itemActions.Clear();
          itemActions = null;
        }

        if (tagsToUpdateView != null)
        {
          tagsToUpdateView.Clear();
          tagsToUpdateView = null;
        }

        if (managersToSave != null)
        {
          managersToSave.Clear();
          managersToSave = null;
        }

        enableControlTag = null;
        lastAction2 = null;
        lastAction = null;
        editorReference = null;
        hdaValidation = null;
      }

      isDirty = true;
    }

    private void OnViewSizeChanged(object a, SizeChangedEventArgs e)
    {
    }

    [DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
    internal Delegate _CreateDelegate(Type delegateType, string handler)
    {
      return Delegate.CreateDelegate(delegateType, this, handler);
    }

    /// <summary>
    ///   InitializeComponent
    /// </summary>
    [DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
    public void InitializeComponent()
    {
      if (!isBusy)
      {
        isBusy = true;
        var resourceLocater =
          new Uri("/OPCHDAClientEditor;V4.1.5.0;component/opchdaview.xaml", UriKind.Relative);
        Application.LoadComponent(this, resourceLocater);
      }
    }

    [DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 12:
          this.BControl = (Editors.Controls.BoolControl)target;
          return;
        case 13:
          this.m_oComboBoxServer = (ComboBox)target;
          this.m_oComboBoxServer.MouseMove +=
            OnRefreshClick;
          return;
        case 14:
          this.m_oTextBoxRemotePC = (PhiTextBox)target;
          this.m_oTextBoxRemotePC.GotMouseCapture += Remote_GotFocus;
          return;
        case 15:
          this.m_oTagPickerTrigger = (Editors.Controls.TagPicker)target;
          return;
        case 16:
          this.m_oComboBoxAction = (ComboBox)target;
          this.m_oComboBoxAction.PreviewMouseDown +=
            OnPreviewMouseDown;
          return;
        case 17:
          ((Grid)target).SizeChanged += OnViewSizeChanged;
          return;
        case 18:
          this.OPCHDAList = (ListBox)target;
          this.OPCHDAList.SelectionChanged +=
            OnSelectionChanged;
          return;
      }

      this.isBusy = true;
    }

    private void RefreshView2()
    {
      RefreshView();
    }
  }
}
