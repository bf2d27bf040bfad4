/*
 * Binds a hosted .NET control to the engine. Subscribe picks the object to act on, sets constant
 * properties at once through ApplyPropertyValue, and passes the other properties and every method
 * to their own Subscribe along with their index. When activating, it creates the generic event
 * callback, starts a background worker running RunBackgroundLoop if any properties are configured,
 * and records each configured event in eventConfigurations. When deactivating, it detaches the
 * recorded events and clears that dictionary.
 */
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Collections;
using Kernel.Tag;
using Memento;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Graphics.Objects
{
  public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
  {
    #region каркас подписки 
    public override void Subscribe(Kernel.Engine.IEngine eng, bool activate)
    {

      // With no component there is nothing to bind, so even the base subscription is skipped.
      if (this.Component == null)
        return;
      base.Subscribe(eng, activate);

      object target = null;
      // In WPF mode the control instance is used even when the component is a wrapper; otherwise a
      // NetControlWrapper redirects to its Forms control.
      if (Config.IsWPF)
        target = controlInstance;
      else if (_component is Dialogs.NetControlWrapper)
        target = (_component as Dialogs.NetControlWrapper).FormsControl;
      else
        target = controlInstance;

      // Created on first use, so the deactivation loop below always has a dictionary to enumerate.
      if (eventConfigurations == null)
        eventConfigurations = new Dictionary<string, EventsConfiguration>();

      // Properties  
      for (int mi_count = 0; mi_count < Config.ControlProperties.Count; mi_count++)
      {
        PropertiesConfiguration f = Config.ControlProperties[mi_count];
        // Constant properties are written once now; the others subscribe with their list index so
        // later values can be routed back to this control.
        if (f.IsConstant)
        {
          ApplyPropertyValue(f, target);
        }
        else
        {
          f.Subscribe(eng, activate, mi_count, this);
        }
      }

      // A subscribed DataGrid with no configured IsReadOnly entry gets a temporary configuration
      // tagged "True", so it is read-only by default.
      if (base.IsSubscribed && target is DataGrid)
      {
        PropertiesConfiguration pc = Config.ControlProperties.Find(el => el.PropertyName == "IsReadOnly");
        if (pc == null)
        {
          PropertyInfo isReadonly = target.GetType().GetProperty("IsReadOnly");
          if (isReadonly != null)
          {
            pc = new PropertiesConfiguration(target.GetType(), isReadonly, false, "");
            pc.PropertyTag = "True";
            ApplyPropertyValue(pc, target);
          }
        }
      }

      // Methods
      for (int mt_count = 0; mt_count < Config.ControlMethods.Count; mt_count++)
      {
        Config.ControlMethods[mt_count].Subscribe(eng, activate, mt_count, this);
      }

      if (activate)
      {
        // Events
        // этот объект необходим для того, чтобы подписаться на события у плагина. коллекция уже есть, но нет объекта, в котором будет калбэк механизм
        // по событиям
        universalEventHandler = new UniversalEventHandler(GNetControl_GenericEvent);

        if (Config.ControlProperties.Count > 0)
        {
          // Any worker from an earlier activation is disposed and replaced by a new one.
          if (backgroundWorker != null)
            backgroundWorker.Dispose();
          backgroundWorker = new BackgroundWorker();
          backgroundWorker.DoWork += new DoWorkEventHandler(RunBackgroundLoop);

          backgroundWorker.RunWorkerAsync();
        }

        for (int ev_count = 0; ev_count < Config.ControlEvents.Count(); ev_count++)
        {
          // The field keeps only the inspector from the last pass. Dictionary.Add throws if two
          // events share a name or if an earlier activation was not followed by deactivation.
          eventInspector = new EventInspector(controlInstance, universalEventHandler, Config.ControlEvents[ev_count].EventInfo.Name);
          eventConfigurations.Add(Config.ControlEvents[ev_count].EventName, Config.ControlEvents[ev_count]);
        }
        return;
      }

      // Deactivation path, reached only when activate is false.
      universalEventHandler -= new UniversalEventHandler(GNetControl_GenericEvent);
      if (changedInspector != null)
        changedInspector.Dettach("");

      foreach (KeyValuePair<String, EventsConfiguration> rfe in eventConfigurations)
      {
        // Each recorded event name is looked up again on ControlType and detached through the
        // stored inspector.
        controlEventInfo = ControlType.GetEvent(rfe.Key);
        eventInspector.Dettach(controlEventInfo.Name);
      }
      eventConfigurations.Clear();
    }

    #endregion
    #region methods

    /// <summary>
    /// Установка значения свойства.
    /// Устанавливает значение свойства компонента из строкового параметра
    /// с учётом типа данных свойства.
    /// </summary> 
    private void ApplyPropertyValue(PropertiesConfiguration pc, object _c)
    {
      // The switch uses the short type name, so unlisted types fall to default and the property is
      // left unchanged.
      string s = pc.PropertyType;
      
      switch (s)
      {
        case "Boolean":
          bool bool_prop;
          // A tag that does not parse leaves the property as it was; the same holds for the
          // numeric and date cases below.
          if (bool.TryParse(pc.PropertyTag, out bool_prop))
          {
            pc.PropertyInfo.SetValue(_c, bool_prop);
            return;
          }
          return;
        case "Int16":
        case "Int32":
        case "Int64":
        case "UInt16":
        case "UInt32":
        case "UInt64":
          decimal int_prop;
          // NumberStyles.Integer accepts "-12" but rejects "1.5". ChangeType then converts to the
          // real property type, so "70000" for an Int16 throws OverflowException. The value is
          // also passed to ApplyDimension as a double.
          if (decimal.TryParse(pc.PropertyTag, System.Globalization.NumberStyles.Integer, null, out int_prop))
          {
            pc.PropertyInfo.SetValue(_c, Convert.ChangeType(int_prop, pc.PropertyInfo.PropertyType));
            ApplyDimension(pc.PropertyName, (double)int_prop);
            return;
          }
          return;
        case "Single":
        case "Double":
          double double_prop;
          // Single is parsed as a double and then narrowed by ChangeType.
          if (double.TryParse(pc.PropertyTag, out double_prop))
          {
            pc.PropertyInfo.SetValue(_c, Convert.ChangeType(double_prop, pc.PropertyInfo.PropertyType));
            ApplyDimension(pc.PropertyName, double_prop);
            return;
          }
          return;
        case "String":

          string a = pc.PropertyTag;

          // Enclosing quotes are stripped, so a tag of "abc" in quotes becomes abc; a tag without
          // them is used as written.
          if (a.StartsWith("\"") && a.EndsWith("\""))
          {
            a = a.Substring(1, a.Length-2);
          }

          pc.PropertyInfo.SetValue(_c, a);
          return;

        case "DateTime":
          DateTime DateTime_prop;
          if (DateTime.TryParse(pc.PropertyTag, out DateTime_prop))
          {
            pc.PropertyInfo.SetValue(_c, DateTime_prop);
            return;
          }
          return;
        case "Object":
          // Object properties receive the same quote-stripped string.
          string b = pc.PropertyTag;

            if (b.StartsWith("\"") && b.EndsWith("\""))
            {
            b = b.Substring(1, b.Length-2);
            }

          pc.PropertyInfo.SetValue(_c, b);
          return;
        case "Nullable`1":
          // Any nullable type other than DateTime is treated as a nullable bool.
          if (!pc.PropertyInfo.PropertyType.FullName.Contains("System.DateTime"))
          {
            bool b_prop;
            if (!bool.TryParse(pc.PropertyTag, out b_prop))
            {
              return;
            }
            pc.PropertyInfo.SetValue(_c, b_prop);
            return;
          }

          DateTime In_prop;

          if (DateTime.TryParse(pc.PropertyTag, out In_prop))
          {
            pc.PropertyInfo.SetValue(_c, In_prop);
          }
          return;

        default:
          return;
      }

    }

    #endregion
  }

}
