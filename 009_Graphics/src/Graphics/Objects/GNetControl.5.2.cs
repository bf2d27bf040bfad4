/*
 * Builds the client-side script for a slider or date-picker control by appending jQuery and
 * JavaScript text to the script the base class generates. Each supported property that has a tag
 * becomes a statement, which ParentDocument.ParseLine rewrites while collecting the tags it used.
 * A statement with no tags is emitted inline; one with tags is wrapped in a named function and
 * passed to AddExpressionToList with those tags. Sliders also write their Value back on slide
 * events, and date pickers write their value through WriteTag or WriteScreenTag on change or
 * Enter.
 */
using Graphics.Dialogs.Controls;
using Kernel.Tag;
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
	public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
	{
		public override string HTMLLogics
		{
			get
			{
				string motioninto = base.HTMLLogics;
				// Unsupported controls get the base script with nothing added.
				if (!IsSupported)
					return motioninto;
				string controlTypeName = this.controlTypeName;

				if (controlTypeName == "System.Windows.Controls.Slider")
				{
					motioninto += "\t\t\t$('#" + this.Name.Text + "').slider();\n";
					// Maps property names to slider option names; any property not listed here is
					// skipped.
					Dictionary<string, string> dict_modal_props = new Dictionary<string, string> { { "IsEnabled", "disabled" }, { "Maximum", "max" }, { "Minimum", "min" }, { "Value", "value" } };
					foreach (PropertiesConfiguration property in ControlContent.ControlProperties)
					{
						if (!dict_modal_props.ContainsKey(property.PropertyName))
							continue;
						if (property.PropertyTag == null)
							continue;
						string valueExpression = property.PropertyTag;
						string valor = property.PropertyTag;
						// The @ prefix lets VectorTagEnumerator parse the text as a tag reference,
						// so "Tank.Level" becomes "@Tank.Level".
						if (!valor.StartsWith("@"))
							valor = "@" + valor;
						VectorTagEnumerator tagEnumerator = new VectorTagEnumerator(valor, (Dictionary<string, string>)null);
						// The prefixed form is used only when the first main tag resolves to a
						// TagManager; otherwise the raw PropertyTag text goes into the script as a
						// plain expression.
						if (((TagEnumerator)tagEnumerator).MoveNext() && TagManager.GetManagerFromTagName(((TagEnumerator)tagEnumerator).Current.MainTag) != null)
							valueExpression = valor;

						string functionName = this.Name.Text + "_" + property.PropertyName;
						string functionHeader = "\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
						string formulaControle = "";
						if (property.PropertyName == "IsEnabled")
							formulaControle = "\t\t\t\t$('#" + this.Name.Text + "').slider('option', '" + dict_modal_props[property.PropertyName] + "', !" + valueExpression + ");\n";
						else
							formulaControle = "\t\t\t\t$('#" + this.Name.Text + "').slider('option', '" + dict_modal_props[property.PropertyName] + "', " + valueExpression + ");\n";

						string usedTags = "";
						// ParseLine fills usedTags; if it stays empty, the statement depends on no
						// tag and is emitted once inline.
						formulaControle = ParentDocument.ParseLine(formulaControle, 0, ref usedTags, 0, false, false);
						if (usedTags == "")
						{
							motioninto += formulaControle;
							continue;
						}
						motioninto += functionHeader + formulaControle + "\t\t\t}\n";
						// The function name and the used tags are joined with '$' before
						// ParseAddExpressionTags formats them.
						motioninto += "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + usedTags) + "');\n";

						if (property.PropertyName.ToLower() == "value")
						{
							// Value also writes back through the always-prefixed tag text while
							// the user drags and after the value changes.
							formulaControle = "\t\t\t$( '#" + this.Name.Text + "' ).on( 'slide', function( event, ui ) {" + valor + " = ui.value;} );";
							formulaControle = ParentDocument.ParseLine(formulaControle, 0, ref usedTags, 0, false, false);
							motioninto += formulaControle + "\n";

							formulaControle = "\t\t\t$( '#" + this.Name.Text + "' ).on( 'slidechange', function( event, ui ) {" + valor + " = $( '#" + this.Name.Text + "' ).slider( 'value' );} );";
							formulaControle = ParentDocument.ParseLine(formulaControle, 0, ref usedTags, 0, false, false);
							motioninto += formulaControle + "\n";
						}
					}
					return motioninto;
				}

				if (controlTypeName == "System.Windows.Forms.DateTimePicker")
				{
					// Holds the tag of the Value property; it stays empty if no Value property has
					// a tag.
					string valor = "";
					Dictionary<string, string> dictHtmlAttributes = new Dictionary<string, string> { { "IsEnabled", "disabled" }, { "Value", "value" } };
					foreach (PropertiesConfiguration originalProperty in ControlContent.ControlProperties)
					{
						if (!dictHtmlAttributes.ContainsKey(originalProperty.PropertyName))
							continue;
						if (originalProperty.PropertyTag == null)
							continue;
						string htmlAttributeName = originalProperty.PropertyTag;
						string dt = originalProperty.PropertyTag;
						if (!dt.StartsWith("@"))
							dt = "@" + dt;
						VectorTagEnumerator tagEnumerator = new VectorTagEnumerator(dt, (Dictionary<string, string>)null);
						if (((TagEnumerator)tagEnumerator).MoveNext() && TagManager.GetManagerFromTagName(((TagEnumerator)tagEnumerator).Current.MainTag) != null)
							htmlAttributeName = dt;

						string functionName = Name.Text + "_" + originalProperty.PropertyName;
						string functionHeader = "\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
						string formulaControle = "";
						// IsEnabled produces no statement in this branch, so formulaControle stays
						// empty.
						if (originalProperty.PropertyName != "IsEnabled")
						{
							if (originalProperty.PropertyName == "Value")
							{
								// A leading # marks a screen tag and is kept as is, like @; any
								// other text gets @ added.
								if (originalProperty.PropertyTag.StartsWith("#") || originalProperty.PropertyTag.StartsWith("@"))
									valor = originalProperty.PropertyTag;
								else
									valor = "@" + originalProperty.PropertyTag;
								formulaControle = "\t\t\t\tdocument.getElementById('" + Name.Text + "').value = " + valor + ";\n";
							}
							else
								formulaControle = "\t\t\t\t$('#" + Name.Text + "').datapicker('option', '" + dictHtmlAttributes[originalProperty.PropertyName] + "', " + htmlAttributeName + ");\n";
						}

						string usedTags = "";
						formulaControle = ParentDocument.ParseLine(formulaControle, 0, ref usedTags, 0, false, false);
						if (usedTags == "")
						{
							motioninto += formulaControle;
							continue;
						}
						motioninto += functionHeader + formulaControle + "\t\t\t}\n";
						motioninto += "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + usedTags) + "');\n";
					}

					// Property index passed to WriteTag; it stays 0 unless the tag path names a
					// property the tag defines.
					int index = 0;
					if (valor.StartsWith("@"))
					{
						ITag tag = TagManager.GetITag(valor);
						string tagname = "";
						if (valor.Contains("."))
						{
							// For "@Motor.Speed" the text after the last dot is "Speed", and that
							// is looked up as a property index on the tag.
							tagname = valor.Substring(valor.LastIndexOf(".") + 1);
							if (tag != null && tag.GetPropertyIndex(tagname) >= 0)
								index = tag.GetPropertyIndex(tagname);
						}
						if (tag != null)
							valor = ((object)tag.Name.Value).ToString();
					}

					// On change, the control's value is written back to the bound tag.
					motioninto += "\t$('#" + Name.Text + "').change(function(e)\n";
					motioninto += "\t{\n";
					// Screen tags are written through the screen-tag helpers, using the name
					// without its #.
					if (valor.StartsWith("#"))
					{
						string screenTag = FormatScreenTag(valor.Substring(1));
						motioninto += "\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + Name.Text + "', 'Value');\n";
					}
					else
						motioninto += "\t\tWriteTag(\"" + valor + "\", " + index.ToString() + ", '" + Name.Text + "', 'Value');\n";
					motioninto += "\t});\n";

					// Pressing Enter (key code 13) writes the value the same way as a change does.
					motioninto += "\t$('#" + Name.Text + "').keypress(function(e)\n";
					motioninto += "\t{\n";
					motioninto += "\t\tif (e.keyCode == 13) {\n";
					motioninto += "\t\t\tvar tb = document.getElementById('" + Name.Text + "');\n";
					if (valor.StartsWith("#"))
					{
						string screenTag = FormatScreenTag(valor.Substring(1));
						motioninto += "\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + Name.Text + "', 'Value');\n";
					}
					else
						motioninto += "\t\t\tWriteTag(\"" + valor + "\"," + index.ToString() + ", '" + Name.Text + "', 'Value');\n";
					// Returning false stops the browser's default handling of the Enter key.
					motioninto += "\t\t\treturn false;\n";
					motioninto += "\t\t}\n";
					motioninto += "\t});\n";
					return motioninto;
				}

				// Other control types add nothing to the base script.
				return motioninto;
			}
		}
	}
}
