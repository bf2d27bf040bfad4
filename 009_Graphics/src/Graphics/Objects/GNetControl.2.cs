/*
 * Builds this object's visual component from a .NET control type held in a separately loaded
 * assembly, and keeps the object in step with later property changes. CreateComponent loads and
 * caches the assembly and the control instance, then returns the control itself if it is a WPF
 * element, or a NetControlWrapper around it if it is a Windows Forms control.
 * SetNotificationChange subscribes the change handlers to content. At runtime,
 * ProcessPropertyChanged passes each change to HandleComponentPropertyChanged on the object's
 * dispatcher. A change to content marks the configuration as changed, and a size change also lets
 * the parent GView re-fit the wrapper.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Configuration.Presenters;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Dialogs;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.AppClient;
using Kernel.Diagnostics;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Types;
using Memento;
using STTypes;
using STTypes.AbstractDataModel;
using STTypes.Logic;
using STTypes.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using STGeneral.Localization;
using Graphics.Dialogs.RealTimeChart;
using ConfigSuite.ProjectSettings;
using STTypes.Helpers;
using Property;
using WPFHelpers;
using Action = System.Action;
using Color = System.Windows.Media.Color;
using DrawMode = System.Windows.Forms.DrawMode;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.Media.FontStyle;
using FontWeight = System.Windows.Media.FontWeight;

namespace Graphics.Objects
{
  public partial class GNetControl 
    : AbstractGObjectNetControls
    , ICloneable
    , IEventHandler
  {
    protected override FrameworkElement CreateComponent()
    {
      // A disposed object yields no component, which callers receive as null, the same result as a
      // failed creation.
      if (disposed)
      {
        return null;
      }

      FrameworkElement frameworkElement = null;

      try
      {
        // The assembly is resolved only while m_assembly is unset, so later calls reuse the cached
        // one.
        if (m_assembly == null && ControlAssemblyName != null)
        {
          if (IsBrowseable)
          {
            // An assembly already loaded in the process is reused instead of being loaded a second
            // time.
            if (LogicalHelper.IsAssemblyLoaded(ControlAssemblyName))
            {
              m_assembly = LogicalHelper.GetLoadedAssembly(ControlAssemblyName);
            }
            else if (string.IsNullOrEmpty(PathBrowse))
            {
              m_assembly = Assembly.Load(ControlAssemblyName);
            }
            else
            {
              byte[] assFile;
              // In a remote session the file is read through RStream into a buffer sized to the
              // stream length; otherwise it is read from local disk. Either way the assembly is
              // loaded from the raw bytes.
              if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
              {
                Stream stream = new RStream(PathBrowse, (Kernel.Clients.FileServiceClients)null, false);
                assFile = new byte[stream.Length];
                stream.Read(assFile, 0, (int)stream.Length);
                stream.Close();
              }
              else
                assFile = File.ReadAllBytes(PathBrowse);

              m_assembly = Assembly.Load(assFile);
            }
          }
          else
          {
            m_assembly = Assembly.Load(ControlAssemblyName);
          }
        }

        if (m_tControl == null && ControlType != null)
        {
          m_tControl = m_assembly.GetType(ControlTypeName);
        }

        if (controlInstance == null && ControlTypeName != null)
        {
          // The instance is created only once and cached in controlInstance.
          controlInstance = m_assembly.CreateInstance(ControlTypeName);

          // Outside runtime the control is made inert through reflection. Each of the three
          // properties is set only if the control's type declares it, so types without them are
          // left as they are.
          if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
          {
            Type TControl = controlInstance.GetType();
            if (TControl.GetProperty("IsReadOnly") != null)
              TControl.GetProperty("IsReadOnly").SetValue(controlInstance, true, null);
            if (TControl.GetProperty("Focusable") != null)
              TControl.GetProperty("Focusable").SetValue(controlInstance, false, null);
            if (TControl.GetProperty("IsEditable") != null)
              TControl.GetProperty("IsEditable").SetValue(controlInstance, false, null);
          }
        }

        // WPF elements are used directly, while Windows Forms controls are hosted inside a
        // NetControlWrapper.
        if (controlInstance is FrameworkElement)
        {
          frameworkElement = (FrameworkElement)controlInstance;
        }
        else if (controlInstance is Control)
        {
          var ctrl = new NetControlWrapper((Control)controlInstance, Name.Text);

          if (ctrl.wfHost.Child is ComboBox)
          {
            ((ComboBox)ctrl.wfHost.Child).IntegralHeight = false;
            ((ComboBox)ctrl.wfHost.Child).DrawMode = DrawMode.OwnerDrawVariable;
            // The item height is kept 6 below the object height. For example, a height of 30 gives
            // an ItemHeight of 24, while a height of 6 or less leaves ItemHeight unchanged.
            if (Convert.ToInt32(this.Size._Height) - 6 > 0)
            {
              ((ComboBox)ctrl.wfHost.Child).ItemHeight = Convert.ToInt32(this.Size._Height) - 6;
            }
            ((Control)ctrl.wfHost.Child).Height = Convert.ToInt32(this.Size._Height);
            ((Control)ctrl.wfHost.Child).Width = Convert.ToInt32(this.Size._Width);
          }
          else if (ctrl.wfHost.Child is ListBox)
          {
            ((ListBox)ctrl.wfHost.Child).IntegralHeight = false;
          }

          frameworkElement = ctrl;
        }
      }
      catch (Exception e)
      {
        // Any failure while loading or creating the control is logged against the parent document
        // and the editor reference, and no component is returned.
        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(e, this.ParentDocument.FullNameDocument, GetEditorReference()));
        frameworkElement = null;
      }
      return frameworkElement;
    }

    public override bool SetNotificationChange()
    {
      base.SetNotificationChange();

      // No handlers are registered while the application is being validated.
      if (LogicalCompiler.ValidatingApplication)
      {
        return true;
      }

      content.RegisterOnPropertyChanged(ProcessPropertyChanged);

      if (IsSubscribed)
      {
        return true;
      }

      if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
      {
        return true;
      }

      // The changing handler is registered only when the object is not already subscribed and not
      // running at runtime.
      content.RegisterOnPropertyChanging(ProcessPropertyChanging);

      return true;
    }

    protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
    {
      // Outside runtime the change is handled synchronously. At runtime it is queued on the UI
      // dispatcher, and it is dropped if there is no dispatcher.
      if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
      {
        HandleComponentPropertyChanged(obj, e);
        return;
      }

      System.Windows.Threading.Dispatcher dispatcher = this.DispatcherObject;
      if (dispatcher == null)
      {
        return;
      }

      dispatcher.BeginInvoke(new Action(delegate
      {
        HandleComponentPropertyChanged(obj, e);
      }));
    }

    private void HandleComponentPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      if (_component == null || args.PropertyName == "IsCommonPropertyEqual")
        return;

      // A change inside content only marks "Config" as changed and sets hasChanged; the base
      // handler is not called.
      if (sender == (object)content)
      {
        this.SetChanged("Config");
        hasChanged = true;
        return;
      }

      if (sender == (object)Size)
      {
        // Only Height and Width changes are forwarded to the base handler. After that, the nearest
        // GView ancestor re-synchronises the wrapper, and changes to other Size properties are
        // ignored.
        if (args.PropertyName == "Height" || args.PropertyName == "Width")
        {
          base.ProcessPropertyChanged(sender, args);

          GView view = WPFHelper.GetVisualParent<GView>((Visual)Component);
          if (view == null)
            return;

          view.NetControlWrapperHelper(this);
        }
        return;
      }

      base.ProcessPropertyChanged(sender, args);
    }

    protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
    {
      // A change that is about to happen to content is reported as "NetControl"; all other changes
      // go to the base handler.
      if (obj == (object)content)
        this.SetChanging("NetControl");
      else
        base.ProcessPropertyChanging(obj, e);
    }
  }
}
