/*
 * Builds the JavaScript that an exported HTML page runs for a radio button by appending to the
 * script the base class produces. If a set expression exists, it parses that expression to find
 * the last referenced tag and emits a WriteTag call. For signed tags, braces around the call
 * depend on signature status. Otherwise the call is guarded so it is skipped when the tag value is
 * undefined. Tooltip code, a document-ready block, text-indicator updates, and dynamic color
 * expressions follow. The tag names gathered by the color expressions decide whether rotation
 * names are rewritten and an AddExpressionToList call is added.
 */
#region Using_Directives
using System;
using System.Collections.Generic; // <list, Dictionary

using System.Linq;
using System.Text;
using System.Windows;

using Graphics.jalravel;
using Graphics.Objects;
using Graphics.Objects.DataStructures;
using Graphics.Objects.Properties;
using Graphics.Objects.Properties.Config;

using ConfigSuite.AttributeHelper;

using Kernel;
using Kernel.Widget;
using Kernel.Script;
using Kernel.DataReferences;
using Kernel.Logic;
using Kernel.Tag;
using System.Xaml;



#endregion


namespace Graphics.Objects
{
	public partial class GRadioButton : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, Kernel.Tag.IEventHandler, IScriptSetText
	{
		public override string HTMLExpressions
		{
			get
			{
				string s = base.HTMLExpressions;
				string elementName = Name.Text;
				string numbers;
				string value;
				
				// Write code is produced only when a set expression is configured; an empty one
				// goes straight to the tooltip step.
				if(SetExpression.Expression != "")
				{
					value = SetExpression.Expression;
					value = ParentDocument.Parse(value, out numbers, false, false).TrimEnd('\n');
					value = value.Substring(value.IndexOf('=')+1).Trim().TrimEnd(';');

					char[] delimiters = new char[]{'$'};
					// The parsed tag list is '$'-separated, and trimming the trailing '$' makes
					// the last array element the last real entry.
					string[] arrayTags = numbers.TrimEnd(delimiters).Split('$');
					string lastTag = arrayTags[arrayTags.Length-1];

					//get the tag number
					lastTag = lastTag.Substring(0,lastTag.LastIndexOf(";"));

					// int.Parse throws if that segment is not numeric.
					int tagNumber = int.Parse(lastTag.Substring(lastTag.LastIndexOf(";")+1));

					//get the tag name
					lastTag = lastTag.Substring(0,lastTag.LastIndexOf(";"));

					// For signed tags the braces appended here close blocks not opened in this
					// getter: one when HasEsign holds, another unless the status is WITHOUT_BIT.
					Esign.EsignStatus status = Esign.GetTagStatus(lastTag);
					if(status != Esign.EsignStatus.NO_SIGN)
					{
						s += "\t\t\t\tWriteTag(\"" + lastTag + "\", " + tagNumber.ToString() + ", '" + elementName + "', 'Value');\n";

						if(Esign.HasEsign)
							s += "\t\t\t}" + "\n";						

						if(status != Esign.EsignStatus.WITHOUT_BIT)
						{
							s += "\t\t\t}" + "\n";						
						}
					}
					else
					{
						// Unsigned tags are looked up by the text after the last '/'; when no tag
						// is found, no write code is emitted.
						ITag iTag = TagManager.GetITag(lastTag.Substring(lastTag.LastIndexOf("/") + 1));

						if(iTag != null)
						{

							// Non-analog or multi-bit tags get the write inside an else block,
							// which is closed again further down.
							if((iTag.Type != EnumTagType.ANALOG_TAG) || (iTag.NumBits > 1))
								s += "\t\t\telse\n\t\t\t{" + "\n";
						
							if(Esign.HasEsign)
							{
								// With a signature configured, the click opens the signature
								// window and returns before any write.
								s += "\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + elementName + "_Clicked');\n";
								s += "\t\t\t\treturn;" + "\n";
							}

							// alteração para não enviar comando de escrita para o radio button que está em falso
							s += "\t\t\t\tif(tagValue == undefined)\n";
							s += "\t\t\t\t\treturn;\n";

							s += "\t\t\t\tWriteTag(\"" + lastTag + "\", " + tagNumber.ToString() + ", '" + elementName + 
								"', 'Value');\n";

							if((iTag.Type != EnumTagType.ANALOG_TAG) || (iTag.NumBits > 1))
								s += "\t\t\t}" + "\n";						
						}
					}
					
				}

                // Tooltip script is added only when its logical expression refers to tags.
                if (Tooltip.LogicalExpr != null)
                {
                    if (((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                    {
						s += HTMLToolTipCode;
                    }
				}

				List<string> tagNames = new List<string>();

				string htmlCodeText = "\n\t\t\t$(document).ready(function() {\n";
				// Both branches emit a document-ready block that opens and closes here.
				if(!String.IsNullOrEmpty(HTMLLanguageCode))
				{
					s += htmlCodeText;

					IEnumerator<string> en = tagNames.GetEnumerator();

					while(en.MoveNext())
						s += "\t\t\t\tdocument.getElementById('" + Name.Text + "').checked = true;";

					s += "\t\t\t});\n";
				}
				else
				{
					s += htmlCodeText;

					s += "\t\t\t});\n";
				}

				// For '#' expressions the tag value is written into the indicator's text node:
				// Float uses NumberOfDecimals, Integer its own parser, and other types pass
				// through unchanged.
				if(Text.Expression.Contains('#'))
				{
					string tagFieldValue = Text.Expression;

					if(GetTagType(tagFieldValue) == "Float")
					{
						tagFieldValue = ParseTagFloatHtml(tagFieldValue, NumberOfDecimals.Value);
					}
					else if(GetTagType(tagFieldValue) == "Integer")
					{
						tagFieldValue = ParseTagIntHtml(tagFieldValue);
					}

					s += "\t\t\t\t" + Name.Text + "_indicator" + ".firstChild.firstChild.firstChild.textContent = " + tagFieldValue + ";";
				}
				else if(Text.Expression.Contains('@'))
				{
					string path = "";		
					string scriptTagValues = "var a = " + Text.Expression + ";";
					path = path + scriptTagValues;
																
					path = ParentDocument.Parse(path, out path, false, false).TrimEnd('\n');

					StringBuilder sbText = new StringBuilder();
					sbText.Append("		ValueWithLowQuality(");
					sbText.Append(path);	                    
					sbText.Append(", ");
					sbText.Append("'" + Name.Text + "', ");
					sbText.Append(NumberOfDecimals.Value);
					sbText.Append(", 0");
					s = s.Replace(sbText.ToString(), "");
					s = s.Replace(Name.Text + ".set_Angle", "Grp" + Name.Text + ".set_Angle");
				}




					// Each call appends style script for the label or indicator and adds the tags
					// it uses to tagNames.
					s += Foreground.GetHTMLDynamicExpressions(ParentDocument,"lbl" + Name.Text, "color", ref tagNames, null, false, "", "", "", "");

					s += Background.GetHTMLDynamicExpressions(ParentDocument,"lbl" + Name.Text, "background", ref tagNames, null, false, "", "", "", "");

					s += SelectionBorder.GetHTMLDynamicExpressions(ParentDocument, Name.Text + "_indicator", "background-color", ref tagNames, null, false, "", "", "", "");

				s += HTMLLanguageCode;

				// Only when a dynamic color uses tags are rotation references redirected to the
				// group element and the expressions registered.
				if(tagNames.Count > 0)
				{
					s = s.Replace(Name.Text + "_AngleRotation", "Grp" + Name.Text + "_AngleRotation");

					htmlCodeText = "\n\t\t\t$(document).ready(function() {\n";

					if(String.IsNullOrEmpty(HTMLLanguageCode))
						s += htmlCodeText;

					s += "\n\t\t\t}\n";
					s += "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(ExprAssigns) + "');";
				}

				return s;
			}
		}


	}
}
