using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Kernel.Helpers;
using Kernel.Tag;
using Graphics.Objects.Properties;
using System.Windows;
using Kernel.Messages;
using System.Reflection;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Applies a stored text value to one property of the control, choosing the parser by the
        /// property's CLR type name. A value that fails to parse is skipped and leaves the property
        /// unchanged. Type names not listed here are ignored.
        /// </summary>
        private void SetControlProperty(PropertiesConfiguration prop, object value)
        {
            string type = prop.PropertyType;
            switch (type)
            {
                case "Single":
                    double s;
                    // Single is parsed as a double and converted to a float for the reflected
                    // setter.
                    if (double.TryParse(prop.PropertyTag, out s))
                    {
                        prop.PropertyInfo.SetValue(value, (float)s, null);
                        SetDimension(prop.PropertyName, s);
                    }
                    break;
                case "Double":
                    double d;
                    if (double.TryParse(prop.PropertyTag, out d))
                    {
                        prop.PropertyInfo.SetValue(value, d, null);
                        SetDimension(prop.PropertyName, d);
                    }
                    break;
                case "Boolean":
                    bool b;
                    if (bool.TryParse(prop.PropertyTag, out b))
                    {
                        prop.PropertyInfo.SetValue(value, b, null);
                    }
                    break;
                case "String":
                    string se = prop.PropertyTag;
                    // One pair of surrounding double quotes is removed, so "abc" in quotes is
                    // stored as abc, while a value quoted on only one side is kept as written.
                    if (se.StartsWith("\"") && se.EndsWith("\""))
                    {
                        se = se.Substring(1, se.Length - 2);
                    }
                    prop.PropertyInfo.SetValue(value, se, null);
                    break;
                case "Int16":
                    short i;
                    // Every integer type, from Int16 to UInt64, is parsed with its own TryParse and
                    // passed as that type. Values outside the type's range therefore never parse and
                    // are skipped.
                    if (short.TryParse(prop.PropertyTag, out i))
                    {
                        prop.PropertyInfo.SetValue(value, i, null);
                        // Numeric values also go to SetDimension, so stored Width or Height
                        // entries resize the wrapper as well as the control.
                        SetDimension(prop.PropertyName, i);
                    }
                    break;
                case "UInt16":
                    ushort ui16;
                    if (ushort.TryParse(prop.PropertyTag, out ui16))
                    {
                        prop.PropertyInfo.SetValue(value, ui16, null);
                        SetDimension(prop.PropertyName, ui16);
                    }
                    break;
                case "Int32":
                    int i32;
                    if (int.TryParse(prop.PropertyTag, out i32))
                    {
                        prop.PropertyInfo.SetValue(value, i32, null);
                        SetDimension(prop.PropertyName, i32);
                    }
                    break;
                case "UInt32":
                    uint ui32;
                    if (uint.TryParse(prop.PropertyTag, out ui32))
                    {
                        prop.PropertyInfo.SetValue(value, ui32, null);
                        SetDimension(prop.PropertyName, ui32);
                    }
                    break;
                case "Int64":
                    long i64;
                    if (long.TryParse(prop.PropertyTag, out i64))
                    {
                        prop.PropertyInfo.SetValue(value, i64, null);
                        SetDimension(prop.PropertyName, i64);
                    }
                    break;
                case "UInt64":
                    ulong ui64;
                    if (ulong.TryParse(prop.PropertyTag, out ui64))
                    {
                        prop.PropertyInfo.SetValue(value, ui64, null);
                        SetDimension(prop.PropertyName, ui64);
                    }
                    break;
                case "Object":
                    string val = prop.PropertyTag;
                    if (val.StartsWith("\"") && val.EndsWith("\""))
                    {
                        val = val.Substring(1, val.Length - 2);
                    }
                    prop.PropertyInfo.SetValue(value, val, null);
                    break;
                case "DateTime":
                    DateTime dt;
                    if (DateTime.TryParse(prop.PropertyTag, out dt))
                    {
                        prop.PropertyInfo.SetValue(value, dt, null);
                    }
                    break;
                case "Nullable`1":
                    // A Nullable whose type name contains System.DateTime is parsed as a date.
                    // Every other Nullable is treated as a nullable bool.
                    if (prop.PropertyInfo.PropertyType.FullName.Contains("System.DateTime"))
                    {
                        DateTime dm;
                        if (DateTime.TryParse(prop.PropertyTag, out dm))
                        {
                            prop.PropertyInfo.SetValue(value, dm, null);
                        }
                    }
                    else
                    {
                        bool nb;
                        if (bool.TryParse(prop.PropertyTag, out nb))
                        {
                            prop.PropertyInfo.SetValue(value, nb, null);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the names Width and Height have an effect, and only when Component is a
        /// NetControlWrapper. All other names are ignored.
        /// </summary>
        private void SetDimension(string name, double value)
        {
            if (name == "Width")
            {
                if (Component is NetControlWrapper)
                {
                    ((NetControlWrapper)Component).Width = value;
                }
                return;
            }
            if (name == "Height")
            {
                if (Component is NetControlWrapper)
                {
                    ((NetControlWrapper)Component).Height = value;
                }
            }
        }

        /// <summary>
        /// BackgroundWorker body that polls on the UI thread until the waiter reports the
        /// configuration has loaded. It returns at once when there is no Config or it has no
        /// control properties.
        /// </summary>
        private void WaitForConfiguration(object sender, DoWorkEventArgs e)
        {
            var waiter = new ConfigurationWaiter();
            waiter.Owner = this;

            if (Config == null)
            {
                return;
            }

            if (Config.ControlProperties.Count == 0)
            {
                return;
            }

            waiter.Completed = false;
            // The loop exits only on completion or disposal. If the waiter never sets Completed,
            // this worker keeps polling until the control is disposed.
            while (!waiter.Completed)
            {
                if (disposed)
                {
                    return;
                }
                // The 100 ms sleep runs on the worker thread, and the poll is marshalled through
                // the dispatcher because it touches the control.
                System.Threading.Thread.Sleep(100);
                DispatcherObject.Invoke(new Action(waiter.PollPropertyValues));
            }
        }

#if false // repeat of GNetControl.11.cs
        /// <summary>
        /// Actual event handler
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="args"></param>
        public void GNetControl_GenericEvent(string eventName, object[] args)
        {
            // Events without a configuration entry are ignored.
            if (EventConfigurations.TryGetValue(eventName, out var eventsConfiguration))
            {
                try
                {
                    if (eventsConfiguration != null)
                    {
                        if (eventsConfiguration.EventsScript?.LogicalUnit != null)
                        {
                            // The logic unit is subscribed lazily on its first event, so it must
                            // be subscribed before Execute runs.
                            if (!eventsConfiguration.EventsScript.LogicalUnit.IsSubscribed)
                                eventsConfiguration.EventsScript.LogicalUnit.Subscribe(_engine, this, GetLogicID(eventsConfiguration.EventsScript.LogicalUnit), true);

                            eventsConfiguration.EventsScript.LogicalUnit.Execute(new object[] { eventsConfiguration.EventsScript.LogicalUnit });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Script failures are logged rather than rethrown, so one faulty script does
                    // not stop the control raising events.
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, ex);
                }
            }
        }

        public override string getIndex()
        {
            return "NETControl";
        }
        public override Size getDefaultSize()
        {
            return new Size(100, 100);
        }

        public FrameworkElement GetPreviewObject()
        {
            // Reads Component only for its getter's side effect, so that controlInstance is
            // populated before it is returned.
            _ = Component;
            return controlInstance as FrameworkElement;
        }
#endif
    }
}
