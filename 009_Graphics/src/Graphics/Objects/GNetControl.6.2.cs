/*
 * Builds the script text that a net control adds to an HTML page: the base class output plus
 * generated JavaScript. For slider and trackbar types, and for the list box type, it also
 * generates functions that re-evaluate tag expressions into element properties and write user
 * changes back through WriteTag. Each '@' tag property becomes a function named
 * Expr_<name>_<Property>, built from the output of ParentDocument.Parse. Each such function is
 * registered with AddExpressionToList along with its tag data. The generated code calls jQuery's
 * $(document).ready and the page-level WriteTag and AddExpressionToList functions.
 */
using System;
using System.Linq;
using Graphics.Dialogs.Controls;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        public override string HTMLExpressions
        {
            get
            {
                // The base result is fetched first; an unsupported control returns it unchanged,
                // so no generated script is added.
                string str = base.HTMLExpressions;
                if (!IsSupported)
                    return str;
                // Collects every generated fragment; the return places it before the base text.
                string data = "";

                // The cast to object makes this a reference null check, bypassing any == overload
                // on the expression type.
                if ((object)Tooltip.LogicalExpr != null)
                {
                    // A tag-driven tooltip uses HTMLToolTipCode; otherwise a static translated
                    // title is set once at document ready, only when language support is on and
                    // the expression is non-empty.
                    if (((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                    {
                        data += HTMLToolTipCode;
                    }
                    else if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        data += "\n\t\t\t$(document).ready(function() {\n";
                        data += $"\t\t\t\tdocument.getElementById('{Name.Text}').title = {LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true)}";
                        data += "\t\t\t});\n";
                    }
                }

                string control = controlTypeName;
                // Only these two type names get range and value handling; any other type falls
                // through to the list box check or adds nothing.
                if (control == "System.Windows.Controls.Slider" || control == "System.Windows.Forms.TrackBar")
                {
                    string onChange = "";
                    // Properties are handled in collection order, so the generated functions
                    // appear in that order.
                    foreach (PropertiesConfiguration propertiesConfiguration in ControlContent.ControlProperties)
                    {
                        string propertyName = propertiesConfiguration.PropertyName;
                        if (propertyName == "Maximum")
                        {
                            // Only tags starting with '@' are expressions; constant values get no
                            // update function.
                            if (string.IsNullOrEmpty(propertiesConfiguration.PropertyTag) || !propertiesConfiguration.PropertyTag.StartsWith("@"))
                                continue;

                            string controlName = $"Expr_{Name.Text}_Maximum";
                            // Parse returns the JavaScript expression text and, through the out
                            // value, the tag data it uses. The trailing newline is trimmed so the
                            // text can be embedded inline.
                            string maximum = ParentDocument.Parse(propertiesConfiguration.PropertyTag, out string maximumData, false, false).TrimEnd('\n');
                            // The function name and tag data are joined with '$'; with maximumData
                            // "T1;0$" and control S1 this gives "Expr_S1_Maximum$T1;0$".
                            string expressionData = $"{controlName}${maximumData}";
                            // Wrapping in toString assigns the max attribute a string, whatever
                            // type the expression yields.
                            maximum = $"({maximum}).toString();";

                            string expresssion = $"\n\tfunction {controlName}()\n\t{{\n";
                            expresssion += $"\t\tvar maximum = {maximum}\n";
                            expresssion += $"\t\tif( document.getElementById('{Name.Text}').max != null)\n\t\t{{\n";
                            expresssion += $"\t\t\tdocument.getElementById('{Name.Text}').max = maximum;\n";
                            // The current value is saved, moved to min, then written back, so the
                            // element re-applies the saved value against the new maximum.
                            expresssion += $"\t\t\tvar value = document.getElementById('{Name.Text}').value;\n";
                            expresssion += $"\t\t\tdocument.getElementById('{Name.Text}').value = document.getElementById('{Name.Text}').min;\n";
                            expresssion += $"\t\t\tdocument.getElementById('{Name.Text}').value = value\n";
                            expresssion += "\t\t}\n";
                            // Registration passes the name and tag data through
                            // ParseAddExpressionTags before embedding them in the quoted argument.
                            expresssion += $"\t}}\n\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(expressionData)}');\n";
                            data += expresssion;
                        }
                        else if (propertyName == "Minimum")
                        {
                            // Same rule as Maximum: only '@' expressions produce an update
                            // function.
                            if (string.IsNullOrEmpty(propertiesConfiguration.PropertyTag) || !propertiesConfiguration.PropertyTag.StartsWith("@"))
                                continue;

                            string controlName = $"Expr_{Name.Text}_Minimum";
                            string minimum = ParentDocument.Parse(propertiesConfiguration.PropertyTag, out string minimumData, false, false).TrimEnd('\n');
                            string expressionData = $"{controlName}${minimumData}";
                            minimum = $"({minimum}).toString();";

                            string function = $"\n\tfunction {controlName}()\n\t{{\n";
                            function += $"\t\tvar minimum = {minimum}\n";
                            function += $"\t\tif( document.getElementById('{Name.Text}').min != null)\n\t\t{{\n";
                            function += $"\t\t\tdocument.getElementById('{Name.Text}').min = minimum;\n";
                            function += $"\t\t\tvar value = document.getElementById('{Name.Text}').value;\n";
                            // Mirrors the Maximum case, using max as the temporary value while the
                            // new minimum is applied.
                            function += $"\t\t\tdocument.getElementById('{Name.Text}').value = document.getElementById('{Name.Text}').max;\n";
                            function += $"\t\t\tdocument.getElementById('{Name.Text}').value = value\n";
                            function += "\t\t}\n";
                            function += $"\t}}\n\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(expressionData)}');\n";
                            data += function;
                        }
                        else if (propertyName == "Value")
                        {
                            ParentDocument.Parse(propertiesConfiguration.PropertyTag, out string _, false, false);
                            // onChange is declared outside the loop, so its text accumulates
                            // across iterations.
                            onChange += $"\tfunction OnChange_{Name.Text}()\n";
                            onChange += "\t{\n";

                            string tagName = propertiesConfiguration.PropertyTag;
                            int tagIndex = 0;
                            // The tag is wrapped in an assignment so Parse emits its tag data; the
                            // last '$' entry is the write target. For parsedata "T1;0$T2;3$",
                            // trimming and splitting give "T2;3", so tagName is "T2" and tagIndex
                            // is 3.
                            string script = $"var a = {tagName};";
                            ParentDocument.Parse(script, out string parsedata, false, false);
                            // With no tag data, OnChange gets an empty body and no WriteTag call.
                            if (parsedata != string.Empty)
                            {
                                parsedata = parsedata.TrimEnd('$');
                                string[] tr = parsedata.Split('$');
                                tagName = tr[tr.Length - 1];
                                // int.Parse throws if the last entry has no ';' part or its index
                                // is not an integer.
                                tagIndex = int.Parse(tagName.Split(';')[1]);
                                tagName = tagName.Split(';')[0];
                                onChange += $"\t\tWriteTag(\"{tagName}\", {tagIndex}, '{Name.Text}', 'Value');\n";
                            }
                            onChange += "\t}\n";
                            data += onChange;

                            // This check comes after OnChange is emitted, so a constant Value
                            // still gets an OnChange function, just no expression function.
                            if (string.IsNullOrEmpty(propertiesConfiguration.PropertyTag) || !propertiesConfiguration.PropertyTag.StartsWith("@"))
                                continue;

                            string controlName = $"Expr_{Name.Text}_Value";
                            string value = ParentDocument.Parse(propertiesConfiguration.PropertyTag, out string valueData, false, false).TrimEnd('\n');
                            string expressionData = $"{controlName}${valueData}";

                            string expresssion = $"\n\tfunction {controlName}()\n\t{{\n";
                            // Unlike the range limits, the value is assigned as evaluated, without
                            // toString.
                            expresssion += $"\t\tvar value = {value};\n";
                            expresssion += $"\t\tif( document.getElementById('{Name.Text}').value != null)\n\t\t{{\n";
                            expresssion += $"\t\t\tdocument.getElementById('{Name.Text}').value = value;\n";
                            expresssion += "\t\t}\n";
                            expresssion += $"\t}}\n\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(expressionData)}');\n";
                            data += expresssion;
                        }
                    }
                }
                else if (control == "System.Windows.Forms.ListBox")
                {
                    // Both flags are computed before the loop, so each selection function knows
                    // about the other tag whatever the property order.
                    bool hasSelectedIndexTag = false;
                    // FirstOrDefault means only the first SelectedIndex entry decides the flag.
                    PropertiesConfiguration indexItem = ControlContent.ControlProperties.FirstOrDefault(s => { return s.PropertyName == "SelectedIndex"; });
                    if (indexItem != null && !string.IsNullOrEmpty(indexItem.PropertyTag) && indexItem.PropertyTag.StartsWith("@"))
                        hasSelectedIndexTag = true;

                    bool hasSelectedItemTag = false;
                    PropertiesConfiguration eventItem = ControlContent.ControlProperties.FirstOrDefault(s => { return s.PropertyName == "SelectedItem"; });
                    if (eventItem != null && !string.IsNullOrEmpty(eventItem.PropertyTag) && eventItem.PropertyTag.StartsWith("@"))
                        hasSelectedItemTag = true;

                    foreach (PropertiesConfiguration propertiesConfiguration in ControlContent.ControlProperties)
                    {
                        string propertyName = propertiesConfiguration.PropertyName;
                        // For list boxes the '@' filter applies to every property before
                        // branching, so constant properties produce nothing.
                        if (string.IsNullOrEmpty(propertiesConfiguration.PropertyTag) || !propertiesConfiguration.PropertyTag.StartsWith("@"))
                            continue;

                        if (propertyName == "SelectedIndex")
                        {
                            string expressionName = $"Expr_{Name.Text}_SelectedIndex";
                            string index = ParentDocument.Parse(propertiesConfiguration.PropertyTag, out string indexData, false, false).TrimEnd('\n');
                            string expressionData = $"{expressionName}${indexData}";

                            string expression = $"\n\tfunction {expressionName}()\n\t{{\n";
                            // Calls set_SelectedIndex on the page script object named after the
                            // control.
                            expression += $"\t\t{Name.Text}.set_SelectedIndex({index});\n";
                            // When SelectedItem is also tag-bound, an index update writes the item
                            // tag too, keeping both tags in step.
                            if (hasSelectedItemTag)
                                expression += $"\t\tExpr_{Name.Text}_ChangeSelectedItem();\n";
                            expression += $"\t}}\n\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(expressionData)}');\n";
                            // A change handler bound at document ready writes the user's selection
                            // index back to the tag.
                            expression += "\t$(document).ready(function() {\n";
                            expression += $"\t\t$(\"#{Name.Text}\").change(function() {{\n";
                            expression += $"\t\t\tExpr_{Name.Text}_ChangeSelectedIndex();\n";
                            expression += "\t\t});\n";
                            expression += "\t});\n";

                            // indexData has the form "name;index$" for each tag. The first tag
                            // gives the WriteTag arguments: "T1;2$T2;0$" gives "T1" and "2".
                            string[] couput = indexData.TrimEnd('$').Split('$')[0].Split(';');
                            expression += $"\tfunction Expr_{Name.Text}_ChangeSelectedIndex()\n";
                            expression += "\t{\n";
                            // couput[1] is inserted unquoted as the numeric index. An entry
                            // without ';' makes couput[1] throw IndexOutOfRangeException.
                            expression += $"\t\tWriteTag(\"{couput[0]}\",{couput[1]},'{Name.Text}','SelectedIndex');\n";
                            expression += "\t}";
                            data += expression;
                        }
                        else if (propertyName == "SelectedItem")
                        {
                            string expressionName = $"Expr_{Name.Text}_SelectedItem";
                            string item = ParentDocument.Parse(propertiesConfiguration.PropertyTag, out string itemData, false, false).TrimEnd('\n');
                            string expressionData = $"{expressionName}${itemData}";

                            string expression = $"\n\tfunction {expressionName}()\n\t{{\n";
                            expression += $"\t\t{Name.Text}.set_SelectedItem({item});\n";
                            // Mirrors the index case: when SelectedIndex is tag-bound, an item
                            // update also writes the index tag.
                            if (hasSelectedIndexTag)
                                expression += $"\t\t\tExpr_{Name.Text}_ChangeSelectedIndex();\n";
                            expression += $"\t}}\n\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(expressionData)}');\n";
                            expression += "\t$(document).ready(function() {\n";
                            expression += $"\t\t$(\"#{Name.Text}\").change(function() {{\n";
                            expression += $"\t\t\tExpr_{Name.Text}_ChangeSelectedItem();\n";
                            expression += "\t\t});\n";
                            expression += "\t});\n";

                            // Parsed exactly like the index data; the first tag gives the WriteTag
                            // name and index.
                            string[] couput = itemData.TrimEnd('$').Split('$')[0].Split(';');
                            expression += $"\tfunction Expr_{Name.Text}_ChangeSelectedItem()\n";
                            expression += "\t{\n";
                            expression += $"\t\tWriteTag(\"{couput[0]}\",{couput[1]},'{Name.Text}','SelectedItem');\n";
                            expression += "\t}";
                            data += expression;
                        }
                        else if (propertyName == "SelectionMode")
                        {
                            // SelectionMode only gets a setter function; there is no change
                            // handler and no write-back.
                            string expressionName = $"Expr_{Name.Text}_SelectionMode";
                            string mode = ParentDocument.Parse(propertiesConfiguration.PropertyTag, out string modeData, false, false).TrimEnd('\n');
                            string expressionData = $"{expressionName}${modeData}";

                            string expression = $"\n\tfunction {expressionName}()\n\t{{\n";
                            expression += $"\t\t{Name.Text}.set_SelectionMode({mode});\n";
                            expression += $"\t}}\n\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(expressionData)}');\n";
                            data += expression;
                        }
                    }
                }
                // Generated script comes first, followed by the base class expressions.
                return data + str;
            }
        }
    }
}
