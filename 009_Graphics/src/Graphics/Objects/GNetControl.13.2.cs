/*
 * Routes tag events to a hosted control. Events marked "Prop" convert a tag value to the type of
 * one configured property and write it into controlInstance. Events marked "Meth" invoke one
 * configured method and copy its return value into a tag. Error state and validation combine the
 * base object with ControlContent, and after deserialization each event script is passed to
 * InitLogic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Graphics.Objects.Exceptions;
using Graphics.Dialogs;
using Graphics.Objects.Dialogs;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
	public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
	{
		/// <summary>
		/// ev.Id indexes ControlProperties or ControlMethods depending on Aux, and an event whose
		/// Info is not an ITagProperty is ignored.
		/// </summary>
		public void ProcessEvent(IEvent ev)
		{
			var info = ev.Info as ITagProperty;
			if (info == null)
				return;

			if (ev.Aux == "Prop")
			{
				// If Config or its list is null, the lifted comparison against a null count is
				// false, so the event is dropped.
				if (ev.Id >= 0 && ev.Id < Config?.ControlProperties?.Count)
				{
					var pr = Config.ControlProperties[ev.Id];
					if (pr == null)
						return;

					object assingObj = null;

					// Dispatch is on the short type name, so every integer width gets ValueInt cast to
					// that width, and a property of any unlisted type is left untouched.
					switch (pr.PropertyInfo.PropertyType.Name)
					{
						case "Int16": assingObj = unchecked((short)info.ValueInt); break;
						case "UInt16": assingObj = unchecked((ushort)info.ValueInt); break;
						case "Int32": assingObj = info.ValueInt; break;
						case "UInt32": assingObj = unchecked((uint)info.ValueInt); break;
						case "Int64": assingObj = (long)info.ValueInt; break;
						case "UInt64": assingObj = unchecked((ulong)info.ValueInt); break;
						case "Single": assingObj = (float)info.ValueReal; break;
						case "Double": assingObj = info.ValueReal; break;
						case "String": assingObj = info.ValueString; break;
						case "Boolean": assingObj = info.ValueBool; break;
						case "DateTime": assingObj = info.ValueDateTime; break;
						// A nullable int or double receives the numeric value; any other Nullable
						// whose full name does not mention DateTime receives ValueBool.
						case "Nullable`1": if (pr.PropertyInfo.PropertyType.FullName.Contains("System.DateTime")) assingObj = info.ValueDateTime; else if (Nullable.GetUnderlyingType(pr.PropertyInfo.PropertyType) == typeof(int)) assingObj = info.ValueInt; else if (Nullable.GetUnderlyingType(pr.PropertyInfo.PropertyType) == typeof(double)) assingObj = info.ValueReal; else assingObj = info.ValueBool; break;
						case "Object": assingObj = info.Value; break;
					}

					// A null here comes from an unlisted type or a null tag value, and it ends
					// processing.
					if (assingObj == null)
						return;

					try
					{
						// The cast above already matches the property type, so Equals compares
						// like with like and an unchanged value skips the write.
						object currval = pr.PropertyInfo.GetValue(controlInstance, null);
						if (currval != null && currval.Equals(assingObj))
							return;

						// The property is written only while isInitialized is false.
						if (!isInitialized)
							pr.PropertyInfo.SetValue(controlInstance, assingObj, null);
					}
					catch (Exception ex)
					{
						// Reflection wraps exceptions thrown inside an accessor in
						// TargetInvocationException, so the inner message is the more useful one
						// to log.
						string msg = ex.Message;
						if (ex.InnerException != null)
							msg = ex.InnerException.Message;

						RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.FRONTEND, msg);
					}
				}
			}
			else if (ev.Aux == "Meth")
			{
				if (ev.Id >= 0 && ev.Id < Config?.ControlMethods?.Count)
				{
					var met = Config.ControlMethods[ev.Id];

					var parr = met.MethodInfo.GetParameters();

					var retval = met.MethodInfo.Invoke(controlInstance, parr);

					string retTag = met.ReturnTag;
					if (string.IsNullOrEmpty(retTag))
						return;

					// A leading "@" is stripped, so "@Result" is looked up as tag "Result".
					if (retTag.StartsWith("@"))
					{
						retTag = retTag.Substring(1);
					}

					var tag = ViewerTagManager.GetTagProperty(retTag, 0, true);
					if (tag == null)
						return;

					tag.Value = retval;
				}
			}
		}

		public override bool HasError => base.HasError || ControlContent.HasError;

		public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
		{
			// Non-short-circuit & makes both validations run, so both can add messages to errors.
			return base.Validate(ref errors, fileName) & ControlContent.Validate(ref errors, nameof(Config), Name.Text, fileName);
		}

		/// <summary>
		/// Runs once deserialization has filled ControlContent, so every stored event script gets
		/// its logic set up.
		/// </summary>
		[OnDeserialized]
		private void RunEventScripts(StreamingContext context)
		{
			foreach (var ev in ControlContent.ControlEvents)
			{
				InitLogic(ev.EventsScript);
			}
		}
	}
}
