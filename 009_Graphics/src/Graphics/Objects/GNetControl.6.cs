/*
 * Builds the JavaScript that a network control adds to an HTML export, and puts it in front of the
 * base class's script. The script covers the tooltip, and for slider or trackbar and list box
 * controls it also covers each property whose tag starts with "@". For each such property it emits
 * a function named Expr_<control>_<property> and passes it to AddExpressionToList, together with
 * the tag list that ParentDocument.Parse returns through its out argument. Write-back handlers
 * call WriteTag with a tag name and index taken from that list, which has the form
 * "name;index$name;index$".
 */
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using SYROZA.SymbolFactory.API;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Control = System.Windows.Forms.Control;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        /// <summary>
        /// Returns this control's script followed by the base script, so any function the base
        /// output relies on from here is already declared when it runs.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // The base text is read first but added last, after all of this control's script.
                string hTMLExpressions = base.HTMLExpressions;
                string text;
                // An unsupported control adds nothing of its own, so only the base script is
                // returned.
                if (!IsSupported)
                {
                    text = "";
                }
                else
                {
                    text = "";
                    // A tooltip with tag expressions uses HTMLToolTipCode. A tooltip without them
                    // is set once on document ready, and only when language support is on and the
                    // expression is not empty.
                    if (Tooltip.LogicalExpr != null)
                    {
                        Kernel.Logic.ILogicalExpr logicalExpr = Tooltip.LogicalExpr;
                        if (logicalExpr.HasTagExpression)
                        {
                            text += HTMLToolTipCode;
                        }
                        else if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                        {
                            text +=
                                "\n";
                            text +=
                                "\t\t\t$(document).ready(function() {\n";
                            text = text + "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " +
                                   LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                            text += "\t\t\t});\n";
                        }
                    }

                    string controlType = controlTypeName;
                    // The WPF slider and the WinForms trackbar are handled alike, because both are
                    // driven in the page through the element's min, max and value.
                    if (controlType == "System.Windows.Controls.Slider" || controlType == "System.Windows.Forms.TrackBar")
                    {
                        // Collects the OnChange_<control> handler text for the Value property. It
                        // is appended to text when Value is processed.
                        string onChange = "";
                        foreach (PropertiesConfiguration property in content.ControlProperties)
                        {
                            string propertyName = property.PropertyName;
                            if (propertyName == "Maximum")
                            {
                                // A tag without a leading "@" is a fixed value and gets no
                                // expression function here.
                                if (!string.IsNullOrEmpty(property.PropertyTag) && property.PropertyTag.StartsWith("@"))
                                {
                                    string functionName = "Expr_" + Name.Text + "_Maximum";
                                    // Parse returns the script form of the expression and, through
                                    // expressionLogic, the list of tags it reads. The trailing
                                    // newline is trimmed so the result can be placed inside a
                                    // statement.
                                    string maximum = ParentDocument.Parse(property.PropertyTag, out string expressionLogic, false, false).TrimEnd('\n');
                                    // The function name and its tags are joined with "$" and
                                    // passed to ParseAddExpressionTags, which supplies the string
                                    // given to AddExpressionToList.
                                    string expressionTags = functionName + "$" + expressionLogic;
                                    // The expression result is turned into a string before it is
                                    // assigned to the element's max.
                                    maximum = "(" + maximum + ").toString();";
                                    string script = "\n\tfunction " + functionName + "()\n\t{\n";
                                    script += "\t\tvar maximum = " + maximum + "\n";
                                    script += "\t\tif( document.getElementById('" + Name.Text + "').max != null)\n\t\t{\n";
                                    script += "\t\t\tdocument.getElementById('" + Name.Text + "').max = maximum;\n";
                                    // The current value is saved and the element is set to its
                                    // min, then the saved value is written back, so the value is
                                    // reassigned after the new maximum applies.
                                    script += "\t\t\tvar value = document.getElementById('" + Name.Text + "').value;\n";
                                    script += "\t\t\tdocument.getElementById('" + Name.Text + "').value = document.getElementById('" + Name.Text + "').min;\n";
                                    script += "\t\t\tdocument.getElementById('" + Name.Text + "').value = value\n";
                                    script += "\t\t}\n";
                                    script += "\t}\n\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                                    text += script;
                                }
                            }
                            else if (propertyName == "Minimum")
                            {
                                if (!string.IsNullOrEmpty(property.PropertyTag) && property.PropertyTag.StartsWith("@"))
                                {
                                    string functionName = "Expr_" + Name.Text + "_Minimum";
                                    // Mirrors the Maximum branch, except that after the new
                                    // minimum the value is moved to max before being restored.
                                    string minimum = ParentDocument.Parse(property.PropertyTag, out string expressionLogic, false, false).TrimEnd('\n');
                                    string expressionTags = functionName + "$" + expressionLogic;
                                    minimum = "(" + minimum + ").toString();";
                                    string script = "\n\tfunction " + functionName + "()\n\t{\n";
                                    script += "\t\tvar minimum = " + minimum + "\n";
                                    script += "\t\tif( document.getElementById('" + Name.Text + "').min != null)\n\t\t{\n";
                                    script += "\t\t\tdocument.getElementById('" + Name.Text + "').min = minimum;\n";
                                    script += "\t\t\tvar value = document.getElementById('" + Name.Text + "').value;\n";
                                    script += "\t\t\tdocument.getElementById('" + Name.Text + "').value = document.getElementById('" + Name.Text + "').max;\n";
                                    script += "\t\t\tdocument.getElementById('" + Name.Text + "').value = value\n";
                                    script += "\t\t}\n";
                                    script += "\t}\n\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                                    text += script;
                                }
                            }
                            else if (propertyName == "Value")
                            {
                                ParentDocument.Parse(property.PropertyTag, out _, false, false);
                                onChange += "\tfunction OnChange_" + Name.Text + "()\n";
                                onChange += "\t{\n";
                                string tagName = property.PropertyTag;
                                int tagIndex = 0;
                                // The tag is parsed inside an assignment statement only to get its
                                // tag list. If that list is empty, OnChange_<control> is still
                                // emitted with an empty body.
                                ParentDocument.Parse("var a = " + property.PropertyTag + ";", out string tagExpression, false, false);
                                if (tagExpression != string.Empty)
                                {
                                    // Takes the last entry of the list. For example,
                                    // "Level;2$Speed;0$" is trimmed to "Level;2$Speed;0", its last
                                    // entry is "Speed;0", and that gives the name "Speed" and the
                                    // index 0. An entry without ";" throws
                                    // IndexOutOfRangeException, and a non-numeric index makes
                                    // int.Parse throw.
                                    tagExpression = tagExpression.TrimEnd('$');
                                    string[] tagExpressions = tagExpression.Split('$');
                                    tagName = tagExpressions[tagExpressions.Length - 1];
                                    tagIndex = int.Parse(tagName.Split(';')[1]);
                                    tagName = tagName.Split(';')[0];
                                    // The tag name goes in double quotes and the index is written
                                    // as a bare number. The control name and 'Value' tell WriteTag
                                    // which element and property to read.
                                    onChange += "\t\tWriteTag(\"" + tagName + "\", " + tagIndex.ToString() + ", '" + Name.Text + "', 'Value');\n";
                                }
                                onChange += "\t}\n";
                                text += onChange;

                                // Apart from the write-back handler, a bound Value also gets an
                                // expression function that pushes the tag value into the element.
                                if (!string.IsNullOrEmpty(property.PropertyTag) && property.PropertyTag.StartsWith("@"))
                                {
                                    string functionName = "Expr_" + Name.Text + "_Value";
                                    string value = ParentDocument.Parse(property.PropertyTag, out string expressionLogic, false, false).TrimEnd('\n');
                                    string expressionTags = functionName + "$" + expressionLogic;
                                    string script = "\n\tfunction " + functionName + "()\n\t{\n";
                                    // Unlike Maximum and Minimum, the value is assigned as it is,
                                    // without toString.
                                    script += "\t\tvar value = " + value + ";\n";
                                    script += "\t\tif( document.getElementById('" + Name.Text + "').value != null)\n\t\t{\n";
                                    script += "\t\t\tdocument.getElementById('" + Name.Text + "').value = value;\n";
                                    script += "\t\t}\n";
                                    script += "\t}\n\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                                    text += script;
                                }
                            }
                        }
                    }
                    else if (controlType == "System.Windows.Forms.ListBox")
                    {
                        // Both binding flags are computed before the loop, so each property's
                        // function can call the other's change handler whatever the order of
                        // ControlProperties. FirstOrDefault means only the first property with
                        // each name counts.
                        bool selectedIndexBound = false;
                        PropertiesConfiguration selectedIndexProperty = content.ControlProperties.FirstOrDefault(i => i.PropertyName == "SelectedIndex");
                        if (selectedIndexProperty != null && !string.IsNullOrEmpty(selectedIndexProperty.PropertyTag) &&
                            selectedIndexProperty.PropertyTag.StartsWith("@"))
                        {
                            selectedIndexBound = true;
                        }

                        bool selectedItemBound = false;
                        PropertiesConfiguration selectedItemProperty = content.ControlProperties.FirstOrDefault(i => i.PropertyName == "SelectedItem");
                        if (selectedItemProperty != null && !string.IsNullOrEmpty(selectedItemProperty.PropertyTag) &&
                            selectedItemProperty.PropertyTag.StartsWith("@"))
                        {
                            selectedItemBound = true;
                        }

                        foreach (PropertiesConfiguration property in content.ControlProperties)
                        {
                            string propertyName = property.PropertyName;
                            if (propertyName == "SelectedIndex")
                            {
                                if (!string.IsNullOrEmpty(property.PropertyTag) && property.PropertyTag.StartsWith("@"))
                                {
                                    // The generated function calls set_SelectedIndex on a script
                                    // identifier named the same as the control.
                                    string functionName = "Expr_" + Name.Text + "_SelectedIndex";
                                    string selectedIndex = ParentDocument.Parse(property.PropertyTag, out string expressionLogic, false, false).TrimEnd('\n');
                                    string expressionTags = functionName + "$" + expressionLogic;
                                    string script = "\n\tfunction " + functionName + "()\n\t{\n";
                                    script += "\t\t" + Name.Text + ".set_SelectedIndex(" + selectedIndex + ");\n";
                                    // When SelectedItem is bound too, pushing a new index also
                                    // runs the SelectedItem write-back, so both tags follow the
                                    // change made by the expression.
                                    if (selectedItemBound)
                                    {
                                        script += "\t\tExpr_" + Name.Text + "_ChangeSelectedItem();\n";
                                    }
                                    script += "\t}\n\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                                    // A jQuery change handler on the element, attached on document
                                    // ready, sends the user's selection back through
                                    // Expr_<control>_ChangeSelectedIndex.
                                    script += "\t$(document).ready(function() {\n";
                                    script += "\t\t$(\"#" + Name.Text + "\").change(function() {\n";
                                    script += "\t\t\tExpr_" + Name.Text + "_ChangeSelectedIndex();\n";
                                    script += "\t\t});\n";
                                    script += "\t});\n";
                                    // The name and index come from the first tag of the tag list,
                                    // e.g. "Level;2$Speed;0$" gives "Level" and 2. The index is
                                    // emitted unquoted, so it reaches WriteTag as a number.
                                    string[] tagParts = expressionLogic.TrimEnd('$').Split('$')[0].Split(';');
                                    script += "\tfunction Expr_" + Name.Text + "_ChangeSelectedIndex()\n";
                                    script += "\t{\n";
                                    script += "\t\tWriteTag(\"" + tagParts[0] + "\"," + tagParts[1] + ",'" + Name.Text + "','SelectedIndex');\n";
                                    script += "\t}";
                                    text += script;
                                }
                            }
                            else if (propertyName == "SelectedItem")
                            {
                                if (!string.IsNullOrEmpty(property.PropertyTag) && property.PropertyTag.StartsWith("@"))
                                {
                                    string functionName = "Expr_" + Name.Text + "_SelectedItem";
                                    string selectedItem = ParentDocument.Parse(property.PropertyTag, out string expressionLogic, false, false).TrimEnd('\n');
                                    string expressionTags = functionName + "$" + expressionLogic;
                                    string script = "\n\tfunction " + functionName + "()\n\t{\n";
                                    // Mirrors SelectedIndex: it sets the item and, if
                                    // SelectedIndex is bound, also runs that write-back.
                                    script += "\t\t" + Name.Text + ".set_SelectedItem(" + selectedItem + ");\n";
                                    if (selectedIndexBound)
                                    {
                                        script += "\t\t\tExpr_" + Name.Text + "_ChangeSelectedIndex();\n";
                                    }
                                    script += "\t}\n\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                                    script += "\t$(document).ready(function() {\n";
                                    script += "\t\t$(\"#" + Name.Text + "\").change(function() {\n";
                                    script += "\t\t\tExpr_" + Name.Text + "_ChangeSelectedItem();\n";
                                    script += "\t\t});\n";
                                    script += "\t});\n";
                                    // Uses the first tag of the list, as in the SelectedIndex
                                    // branch. An entry without ";" makes tagParts[1] throw
                                    // IndexOutOfRangeException.
                                    string[] tagParts = expressionLogic.TrimEnd('$').Split('$')[0].Split(';');
                                    script += "\tfunction Expr_" + Name.Text + "_ChangeSelectedItem()\n";
                                    script += "\t{\n";
                                    // The function ends with "}" and no newline, so whatever text
                                    // comes next starts on the same line.
                                    script += "\t\tWriteTag(\"" + tagParts[0] + "\"," + tagParts[1] + ",'" + Name.Text + "','SelectedItem');\n";
                                    script += "\t}";
                                    text += script;
                                }
                            }
                            else if (propertyName == "SelectionMode")
                            {
                                // SelectionMode is one-way only: the expression sets it, but no
                                // change handler or WriteTag call is generated.
                                if (!string.IsNullOrEmpty(property.PropertyTag) && property.PropertyTag.StartsWith("@"))
                                {
                                    string functionName = "Expr_" + Name.Text + "_SelectionMode";
                                    string selectionMode = ParentDocument.Parse(property.PropertyTag, out string expressionLogic, false, false).TrimEnd('\n');
                                    string expressionTags = functionName + "$" + expressionLogic;
                                    string script = "\n\tfunction " + functionName + "()\n\t{\n";
                                    script += "\t\t" + Name.Text + ".set_SelectionMode(" + selectionMode + ");\n";
                                    script += "\t}\n\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                                    text += script;
                                }
                            }
                        }
                    }
                }

                // When IsSupported is false, text is empty, so the base script is returned
                // unchanged.
                return text + hTMLExpressions;
            }
        }
    }
}
