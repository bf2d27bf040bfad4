/*
 * Builds the JavaScript that a GNetControl adds to an exported HTML page, on top of the base class
 * script. For a slider it emits a jQuery UI slider setup and, for each mapped property, either a
 * direct option assignment or a named function registered through AddExpressionToList when the
 * document's line parser reports an expression. Tag-bound slider values also get slide and
 * slidechange handlers that write back. For a DateTimePicker it handles Value and IsEnabled the
 * same way, then attaches change and Enter-key handlers that write the element's value to a tag or
 * screen tag; any other control type gets only the base script.
 */
using System;
using System.Collections.Generic;
using Graphics.Dialogs.Controls;
using Kernel.Tag;

namespace Graphics.Objects
{
	public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
	{
		public override string HTMLLogics
		{
			get
			{
				string script = base.HTMLLogics;
				// Unsupported controls get the base script unchanged.
				if (!this.IsSupported)
				{
					return script;
				}
				Dictionary<string, string> optionNames = null;
				string typeName = this.controlTypeName;
				if (typeName == "System.Windows.Controls.Slider")
				{
					script = string.Concat(script, "\t\t\t$('#", this.Name.Text, "').slider();\n");
					// Maps control property names to jQuery UI slider option names; any property
					// missing from this map is skipped by the loop.
					optionNames = new Dictionary<string, string>()
					{
						{ "IsEnabled", "disabled" },
						{ "Maximum", "max" },
						{ "Minimum", "min" },
						{ "Value", "value" }
					};
					foreach (PropertiesConfiguration controlProperty in this.content.ControlProperties)
					{
						if (!optionNames.ContainsKey(controlProperty.PropertyName))
						{
							continue;
						}
						string optionValue = controlProperty.PropertyTag;
						string propertyTag = controlProperty.PropertyTag;
						if (optionValue == null || propertyTag == null)
						{
							continue;
						}
						// The "@" prefix is needed for the tag enumerator to resolve the name.
						if (!propertyTag.StartsWith("@"))
						{
							propertyTag = string.Concat("@", propertyTag);
						}
						// The prefixed form replaces the raw value only when a manager exists for
						// the main tag, e.g. "Tank1" becomes "@Tank1"; otherwise the raw text is
						// emitted as a literal.
						TagEnumerator tags = new VectorTagEnumerator(propertyTag, null);
						if (tags.MoveNext() && TagManager.GetManagerFromTagName(tags.Current.MainTag) != null)
						{
							optionValue = propertyTag;
						}
						string functionName = string.Concat(this.Name.Text, "_", controlProperty.PropertyName);
						string functionHeader = string.Concat("\t\t\tfunction ", functionName, "()\n\t\t\t{\n");
						string line;
						if (controlProperty.PropertyName == "IsEnabled")
						{
							// IsEnabled drives the slider's disabled option, so the bound value is
							// negated.
							line = string.Concat(new string[] { "\t\t\t\t$('#", this.Name.Text, "').slider('option', '", optionNames[controlProperty.PropertyName], "', !", optionValue, ");\n" });
						}
						else
						{
							line = string.Concat(new string[] { "\t\t\t\t$('#", this.Name.Text, "').slider('option', '", optionNames[controlProperty.PropertyName], "', ", optionValue, ");\n" });
						}
						string expression = "";
						// ParseLine rewrites tags in the line and reports any expression it found.
						// A non-empty expression means the value must be re-evaluated at runtime,
						// so the line is wrapped in a function named Name_Property and registered
						// as "function$expression"; otherwise the line is emitted to run once.
						line = this.ParentDocument.ParseLine(line, 0, ref expression, 0, false, false);
						if (expression != "")
						{
							script = string.Concat(script, functionHeader, line, "\t\t\t}\n");
							string expressionName = string.Concat(functionName, "$", expression);
							script = string.Concat(script, "\t\t\tAddExpressionToList('", this.ParentDocument.ParseAddExpressionTags(expressionName), "');\n");
							// Only a tag-bound Value writes back: slide passes ui.value while
							// dragging, and slidechange reads the slider's current value, so both
							// drags and programmatic changes update the tag.
							if (controlProperty.PropertyName.ToLower() == "value")
							{
								line = string.Concat(new string[] { "\t\t\t$( '#", this.Name.Text, "' ).on( 'slide', function( event, ui ) {", propertyTag, " = ui.value;} );" });
								line = this.ParentDocument.ParseLine(line, 0, ref expression, 0, false, false);
								script = string.Concat(script, line, "\n");
								line = string.Concat(new string[] { "\t\t\t$( '#", this.Name.Text, "' ).on( 'slidechange', function( event, ui ) {", propertyTag, " = $( '#", this.Name.Text, "' ).slider( 'value' );} );" });
								line = this.ParentDocument.ParseLine(line, 0, ref expression, 0, false, false);
								script = string.Concat(script, line, "\n");
							}
						}
						else
						{
							script = string.Concat(script, line);
						}
					}
					return script;
				}
				// Past the slider branch, only the date picker produces extra script.
				if (typeName != "System.Windows.Forms.DateTimePicker")
				{
					return script;
				}
				string valueTag = "";
				optionNames = new Dictionary<string, string>()
				{
					{ "IsEnabled", "disabled" },
					{ "Value", "value" }
				};
				foreach (PropertiesConfiguration controlProperty in this.content.ControlProperties)
				{
					if (!optionNames.ContainsKey(controlProperty.PropertyName))
					{
						continue;
					}
					string optionValue = controlProperty.PropertyTag;
					string propertyTag = controlProperty.PropertyTag;
					if (optionValue == null || propertyTag == null)
					{
						continue;
					}
					if (!propertyTag.StartsWith("@"))
					{
						propertyTag = string.Concat("@", propertyTag);
					}
					TagEnumerator tags = new VectorTagEnumerator(propertyTag, null);
					if (tags.MoveNext() && TagManager.GetManagerFromTagName(tags.Current.MainTag) != null)
					{
						optionValue = propertyTag;
					}
					string functionName = string.Concat(this.Name.Text, "_", controlProperty.PropertyName);
					string functionHeader = string.Concat("\t\t\tfunction ", functionName, "()\n\t\t\t{\n");
					// For IsEnabled the line stays empty, so no option assignment is built for it
					// here.
					string line = "";
					if (controlProperty.PropertyName != "IsEnabled")
					{
						if (controlProperty.PropertyName == "Value")
						{
							// valueTag keeps the Value property's tag for the handlers below; a
							// "#" prefix marks a screen tag and is left as is, while any other
							// bare name gets "@".
							valueTag = controlProperty.PropertyTag;
							if (!valueTag.StartsWith("#") && !valueTag.StartsWith("@"))
							{
								valueTag = string.Concat("@", valueTag);
							}
							// Value is set through the DOM element's value, not through a picker
							// option.
							line = string.Concat(new string[] { "\t\t\t\tdocument.getElementById('", this.Name.Text, "').value = ", valueTag, ";\n" });
						}
						else
						{
							line = string.Concat(new string[] { "\t\t\t\t$('#", this.Name.Text, "').datapicker('option', '", optionNames[controlProperty.PropertyName], "', ", optionValue, ");\n" });
						}
					}
					string expression = "";
					line = this.ParentDocument.ParseLine(line, 0, ref expression, 0, false, false);
					if (expression != "")
					{
						script = string.Concat(script, functionHeader, line, "\t\t\t}\n");
						string expressionName = string.Concat(functionName, "$", expression);
						script = string.Concat(script, "\t\t\tAddExpressionToList('", this.ParentDocument.ParseAddExpressionTags(expressionName), "');\n");
					}
					else
					{
						script = string.Concat(script, line);
					}
				}
				// propertyIndex stays 0 unless valueTag names a property the tag exposes. For
				// example, "@Motor.Speed" with Speed at index 2 gives index 2, and valueTag is
				// then replaced by the resolved tag's own name.
				int propertyIndex = 0;
				if (valueTag.StartsWith("@"))
				{
					ITag tag = TagManager.GetITag(valueTag);
					string tagPropertyName = "";
					if (valueTag.Contains("."))
					{
						tagPropertyName = valueTag.Substring(valueTag.LastIndexOf(".") + 1);
						if (tag != null && tag.GetPropertyIndex(tagPropertyName) >= 0)
						{
							propertyIndex = tag.GetPropertyIndex(tagPropertyName);
						}
					}
					if (tag != null)
					{
						valueTag = tag.Name.Value.ToString();
					}
				}
				// Every change of the input writes its value back through the same tag or screen
				// tag chosen below.
				script = string.Concat(script, "\t$('#", this.Name.Text, "').change(function(e)\n");
				script = string.Concat(script, "\t{\n");
				if (valueTag.StartsWith("#"))
				{
					// The leading "#" is stripped before formatting the screen tag name.
					string screenTag = this.FormatScreenTag(valueTag.Substring(1));
					script = string.Concat(new string[] { script, "\t\tWriteScreenTag(GetTagFromScreenTag('", screenTag, "'), GetScreenTagPropertyInfo('", screenTag, "'), '", this.Name.Text, "', 'Value');\n" });
				}
				else
				{
					script = string.Concat(new string[] { script, "\t\tWriteTag(\"", valueTag, "\", ", propertyIndex.ToString(), ", '", this.Name.Text, "', 'Value');\n" });
				}
				script = string.Concat(script, "\t});\n");
				script = string.Concat(script, "\t$('#", this.Name.Text, "').keypress(function(e)\n");
				script = string.Concat(script, "\t{\n");
				// keyCode 13 is Enter. Returning false from the jQuery handler stops the default
				// action and propagation, so the key press only triggers the write.
				script = string.Concat(script, "\t\tif (e.keyCode == 13) {\n");
				script = string.Concat(script, "\t\t\tvar tb = document.getElementById('", this.Name.Text, "');\n");
				// This is the same tag or screen tag choice as in the change handler, with the
				// branches in reverse order.
				if (!valueTag.StartsWith("#"))
				{
					script = string.Concat(new string[] { script, "\t\t\tWriteTag(\"", valueTag, "\",", propertyIndex.ToString(), ", '", this.Name.Text, "', 'Value');\n" });
				}
				else
				{
					string screenTag = this.FormatScreenTag(valueTag.Substring(1));
					script = string.Concat(new string[] { script, "\t\t\tWriteScreenTag(GetTagFromScreenTag('", screenTag, "'), GetScreenTagPropertyInfo('", screenTag, "'), '", this.Name.Text, "', 'Value');\n" });
				}
				script = string.Concat(script, "\t\t\treturn false;\n");
				script = string.Concat(script, "\t\t}\n");
				script = string.Concat(script, "\t});\n");
				return script;
			}
		}
	}
}
