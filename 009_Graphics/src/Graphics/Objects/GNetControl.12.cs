/*
 * Part of GNetControl that reports and validates errors and applies tag events to the hosted
 * control instance through reflection. ProcessEvent branches on the event's Aux text. "Prop"
 * converts the tag's value to the type of the control property at index Id of
 * Config.ControlProperties and writes it. "Meth" invokes the method at that index of
 * Config.ControlMethods and can copy the result into a tag. After deserialization, each control
 * event's script is passed to InitLogic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xaml;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Kernel.Collections;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// The control counts as failing when either the base object or its content reports an
        /// error.
        /// </summary>
        public override bool HasError
        {
            get
            {
                return (base.HasError || content.HasError);
            }
        }     

          
        /// <summary>
        /// The non-short-circuiting &amp; makes both validations run even when the base one fails,
        /// so messages from both are gathered into the same list. The content is checked under the
        /// "Config" label together with the control's name.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, string fileName="", string filePath="")
        {
            return base.Validate(ref errors, fileName) & content.Validate(ref errors, "Config", Name.Text, fileName);
        }

        public void ProcessEvent(IEvent ev)
        {
            var id = ev.Id;
            ITagProperty tp = ev.Info as ITagProperty;
            // Id is used as a list index, so events with a negative id or without a tag property
            // are dropped before any lookup.
            if (tp == null || id < 0)
            {
                return;
            }

            if (ev.Aux == "Prop")
            {
                // A missing Config or list counts as zero entries, which makes the bounds check
                // fail instead of throwing.
                if (id < (Config?.ControlProperties?.Count ?? 0))
                {
                    var config = Config.ControlProperties[id];

                    if (config != null)
                    {
                        object ret = null;

                        // The switch keys on the short type name, so property types not listed
                        // below reach the default case, leave ret null and are never written.
                        string type = config.PropertyInfo.PropertyType.Name;

                        switch (type)
                        {
                            case "Int32":
                                {
                                    ret = tp.ValueInt;
                                    break;
                                }
                            case "UInt32":
                                {
                                    // The unchecked casts wrap instead of throwing; for example, a
                                    // tag value of -1 becomes 4294967295 for UInt32 and 65535 for
                                    // UInt16.
                                    ret = unchecked((uint)tp.ValueInt);
                                    break;
                                }
                            case "Int16":
                                {
                                    ret = unchecked((short)tp.ValueInt);
                                    break;
                                }
                            case "UInt16":
                                {
                                    ret = unchecked((ushort)tp.ValueInt);
                                    break;
                                }
                            case "Int64":
                                {
                                    ret = (long)tp.ValueInt;
                                    break;
                                }
                            case "UInt64":
                                {
                                    ret = unchecked((ulong)tp.ValueInt);
                                    break;
                                }
                            case "Single":
                                {
                                    // Narrowing the real value to float can lose precision.
                                    ret = (float)tp.ValueReal;
                                    break;
                                }
                            case "Double":
                                {
                                    ret = tp.ValueReal;
                                    break;
                                }
                            case "Boolean":
                                {
                                    ret = tp.ValueBool;
                                    break;
                                }
                            case "String":
                                {
                                    ret = tp.ValueString;
                                    break;
                                }
                            case "DateTime":
                                {
                                    ret = tp.ValueDateTime;
                                    break;
                                }
                            case "Object":
                                {
                                    ret = tp.Value;
                                    break;
                                }
                            // A nullable DateTime gets the date value, a nullable int or double the
                            // numeric value; every other nullable type gets the boolean value.
                            case "Nullable`1":
                                {
                                    if (config.PropertyInfo.PropertyType.FullName.Contains("System.DateTime"))
                                    {
                                        ret = tp.ValueDateTime;
                                    }
                                    else if (Nullable.GetUnderlyingType(config.PropertyInfo.PropertyType) == typeof(int))
                                    {
                                        ret = tp.ValueInt;
                                    }
                                    else if (Nullable.GetUnderlyingType(config.PropertyInfo.PropertyType) == typeof(double))
                                    {
                                        ret = tp.ValueReal;
                                    }
                                    else
                                    {
                                        ret = tp.ValueBool;
                                    }
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }

                        // Null covers both unhandled types and tag values that are themselves
                        // null, such as an empty string reference.
                        if (ret != null)
                        {
                            try
                            {
                                // The current value is read first so that an equal value returns
                                // early without calling the setter. Equals on the boxed values
                                // compares by value when both have the same type.
                                var co = config.PropertyInfo.GetValue(controlInstance, null);

                                if (co != null)
                                {
                                    if (co.Equals(ret))
                                    {
                                        return;
                                    }
                                }

                                // With ignoreSetFailure set, only the equality check above runs
                                // and a differing value is left unwritten.
                                if (ignoreSetFailure)
                                {
                                    return;
                                }

                                config.PropertyInfo.SetValue(controlInstance, ret, null);
                            }
                            catch (Exception e)
                            {
                                // Reflection wraps getter and setter exceptions in an outer
                                // exception, so the inner message, when present, is the one the
                                // control raised. It is logged and not rethrown.
                                string msg = e.Message;
                                if (e.InnerException != null)
                                {
                                    msg = e.InnerException.Message;
                                }
                                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.RUNTIME_ENVIRONMENT, msg);
                            }
                        }
                    }
                }
            }
            else if (ev.Aux == "Meth")
            {
                if (id < (Config?.ControlMethods?.Count ?? 0))
                {
                    var met = Config.ControlMethods[id];
                    object ret = null;
                    object[] parameters = met.MethodInfo.GetParameters();
                    // For a method returning void, Invoke returns null, which is then what gets
                    // stored in the return tag.
                    ret = met.MethodInfo.Invoke(controlInstance, parameters);

                    if (!string.IsNullOrEmpty(met.ReturnTag))
                    {
                        string str = met.ReturnTag;
                        // A leading "@" is stripped before the lookup, so "@Level" and "Level"
                        // name the same tag.
                        if (str.StartsWith("@"))
                        {
                            str = str.Substring(1);
                        }
                        ITagProperty returnProperty = ViewerTagManager.GetTagProperty(str, 0, true);
                        if (returnProperty != null)
                        {
                            // The raw result is stored as returned, with no conversion to the
                            // tag's type.
                            returnProperty.Value = ret;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnDeserialized runs once the object graph has been read, so content.ControlEvents is
        /// filled in by then, and each event's script is handed to InitLogic in list order.
        /// </summary>
        [OnDeserialized()]
        private void InitEventLogic(StreamingContext a)
        {
            foreach (var evt in content.ControlEvents)
            {
                InitLogic(evt.EventsScript);
            }
        }

    }

}
