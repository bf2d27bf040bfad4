/*
 * Generates client-side JavaScript for an alarm display object by string concatenation. The
 * HTMLLogics getter picks script blocks according to AlarmType.SelectedIndex, then adds change
 * handlers for screen tags and a function that applies the selected grid line.
 * BuildAlarmDataScript emits a paged data-model function and a table-update function that store
 * alarm values column by column. Every emitted function and object reference is prefixed with
 * Name.Text, so several alarm objects on one page get distinct JavaScript names.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Builds the logic script in four independent steps, each appending to one string:
        /// commentary flag, type-specific functions, screen-tag handlers and the selected-index
        /// handler. An empty string is returned when none of them apply.
        /// </summary>
        public override String HTMLLogics
        {
            get
            {
                var s = "";

                // The commentary flag is skipped for alarm type 2, even when a COMMENTARY column
                // is configured.
                if (alarmConfiguration.AlarmType.SelectedIndex != 2 && alarmConfiguration.GridConfig.ColumnsFields.FirstOrDefault(x => x.RealPath.Equals("COMMENTARY") == true) != null)
                {
                    s += "\t" + Name.Text + ".HasColumnCommentary = true;\n";
                }

                // Type 0 gets an acknowledge wrapper that turns an undefined or null commentary
                // into '' and only calls Ack when canWrite is true.
                if (alarmConfiguration.AlarmType.SelectedIndex == 0)
                {
                    s += "\tfunction " + Name.Text + "_Ack(canWrite, commentary, forced) {\n";
                    s += "\t\tif (commentary == undefined || commentary == null)\n";
                    s += "\t\t\tcommentary = '';\n";
                    s += "\t\tif (canWrite) {\n";
                    s += "\t\t\t" + Name.Text + ".Ack(commentary, forced);\n";
                    s += "\t\t}\n\t}\n";

                    // An AckAll wrapper is emitted only when electronic signature or commentary is
                    // enabled; otherwise type 0 gets the single-alarm wrapper alone.
                    if (Esign.HasEsign || alarmConfiguration.EnableCommentary.Value)
                    {
                        s += "\tfunction " + Name.Text + "_AckAll(canWrite, commentary, forced) {\n";
                        s += "\t\tif (commentary == undefined || commentary == null)\n";
                        s += "\t\t\tcommentary = '';\n";
                        s += "\t\tif (canWrite) {\n";
                        s += "\t\t\t" + Name.Text + ".AckAll(commentary, forced);\n";
                        s += "\t\t}\n\t}\n";
                    }
                }
                else if (alarmConfiguration.AlarmType.SelectedIndex == 3)
                {
                    s += BuildSetAlarmEventScript();
                }
                else if (alarmConfiguration.AlarmType.SelectedIndex == 2)
                {
                    s += BuildSetAlarmEventScript();
                }

                // This block is entered only if at least one configured tag name starts with '#';
                // other tag names are skipped inside the loop.
                if (alarmConfiguration.TagConfig.Items.Count > 0 && alarmConfiguration.TagConfig.Items.FirstOrDefault(x => x.TagName.StartsWith("#")) != null)
                {
                    HashSet<String> processedTags = new HashSet<String>();
                    foreach (var tagName in this.alarmConfiguration.TagConfig.Items)
                    {
                        String tag;
                        if (tagName.TagName.StartsWith("#"))
                            tag = tagName.TagName.Substring(1);
                        else
                            continue;
                        // Only the part before the first dot is kept. For example, "#Motor.Speed"
                        // and "#Motor.Temp" both become "Motor", and the HashSet keeps one copy,
                        // so a single handler is emitted for that prefix.
                        if (tag.Contains('.'))
                            tag = tag.Split('.', 2)[0];

                        if (processedTags.Contains(tag))
                            continue;
                        else
                            processedTags.Add(tag);
                    }

                    foreach (var t in processedTags)
                    {
                        // For Name "A1" and prefix "Motor", this produces
                        // Expr_A1_Motor_ScreenTagChanged. That handler calls
                        // A1.UpdateScreenTag('Motor#') and is registered with the key
                        // "Expr_A1_Motor_ScreenTagChanged$Motor#".
                        var functionName = "Expr_" + Name.Text + "_" + t + "_ScreenTagChanged";
                        s += "\t\tfunction " + functionName + "() {\n";
                        s += "\t\t\t" + Name.Text + ".UpdateScreenTag('" + t + "#');\n";
                        s += "\t\t}\n";
                        s += "\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + t + "#") + "');\n";
                    }
                }

                // A non-empty expression either follows tag values (first branch) or is treated as
                // a fixed row number (second branch).
                if (SelectedGridIndex.Expression != String.Empty)
                {
                    String functionName;
                    if (SelectedGridIndex.LogicalExpr != null && SelectedGridIndex.LogicalExpr.HasTagExpression)
                    {
                        String x;
                        functionName = "Expr_" + Name.Text + "_SelectedIndex";
                        // Parse returns the JavaScript form of the expression and, through x, the
                        // tag part that is appended after '$' to form the registration key. The
                        // trailing newline is trimmed so the text can be embedded inside
                        // set_SelectedLine(...).
                        var evaluatedIndex = ParentDocument.Parse(SelectedGridIndex.Expression, out x, false, false).TrimEnd('\n');
                        var tag = functionName + "$" + x;
                        s += "\t\tfunction " + functionName + "()\n\t\t" + "{\n";

                        // Only the first ScriptTagValues[GetKey(...)] reference is guarded, from
                        // its start through the first ")]" after it. For
                        // "ScriptTagValues[GetKey('T')] + 1", the emitted guard is "if
                        // (ScriptTagValues[GetKey('T')] != undefined)", so set_SelectedLine is
                        // called only when that tag has a value.
                        if (evaluatedIndex.Contains("ScriptTagValues[GetKey("))
                        {
                            var start = evaluatedIndex.IndexOf("ScriptTagValues[GetKey(", 0);
                            var end = evaluatedIndex.IndexOf(")]", start) + 2;
                            s += "\t\t\tif (" + evaluatedIndex.Substring(start, end - start) + " != undefined)\n";
                        }

                        s += "\t\t\t" + Name.Text + ".set_SelectedLine(" + evaluatedIndex + ");\n\n";
                        s += "\t\t}\n";
                        s += "\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(tag) + "');\n";
                    }
                    else
                    {
                        functionName = "Expr_" + Name.Text + "_SelectedIndex";
                        s += "\t\tfunction " + functionName + "()\n\t\t" + "{\n";
                        // The raw expression text is placed inside a JavaScript string and
                        // converted with Number, so a non-numeric expression yields NaN in the
                        // browser.
                        s += "\t\t\t" + Name.Text + ".selectedArrayIndex = Number(\"" + SelectedGridIndex.Expression + "\");\n\n";
                        s += "\t\t\t$('#tbl" + Name.Text + " > tbody').find('tr').each(function () {\n";
                        s += "\t\t\t\tvar line = $(this);\n";
                        // This uses loose equality, so the row index as a string, for example "2",
                        // matches the number 2.
                        s += "\t\t\t\tif (line.index().toString() == " + Name.Text + ".selectedArrayIndex) {\n";
                        s += "\t\t\t\t\t$(\"#tbl" + Name.Text + " .highlight\").removeClass(\"highlight\")\n";
                        s += "\t\t\t\t\tline.addClass(\"highlight\");\n";
                        s += "\t\t\t\t\t" + this.Name.Text + ".scrollToLine(line);\n\n";
                        s += "\t\t\t\t\treturn;\n";
                        s += "\t\t\t\t}\n \t\t\t});\n \t\t}\n";
                    }
                }

                return s;
            }
        }

        private String BuildAlarmDataScript()
        {
            // Five extra column arrays hold per-alarm hidden values for every type except 2. These
            // are the five assignments added after the configured columns below.
            int columnOffset;
            if (alarmConfiguration.AlarmType.SelectedIndex != 2)
                columnOffset = 5;
            else
                columnOffset = 0;

            String dataObjectCode = "";
            String indent = "\t\t\t\t\t";

            var j = 0;
            while (j < this.alarmConfiguration.GridConfig.ColumnsFields.Count)
            {
                var el = this.alarmConfiguration.GridConfig.ColumnsFields[j];
                // AlarmData is column-major: AlarmData[j][i] is column j for alarm i. Each
                // column's value comes from the alarm property expression returned by
                // ParseAlarmProp.
                dataObjectCode += "\n" + indent + Name.Text + ".AlarmData[" + j.ToString() + "][i] = alarm." + el.ParseAlarmProp() + ";";
                j++;
            }

            if (alarmConfiguration.AlarmType.SelectedIndex != 2)
            {
                // These five values are written at indices starting at AlarmHeaders.length, so
                // they land after the header columns in the extra arrays reserved by columnOffset.
                dataObjectCode += "\n" + indent + Name.Text + ".AlarmData[" + Name.Text + ".AlarmHeaders.length][i] = alarm.Type == 'Enumeration';";
                dataObjectCode += "\n" + indent + Name.Text + ".AlarmData[" + Name.Text + ".AlarmHeaders.length + 1][i] = alarm.LastState;";
                dataObjectCode += "\n" + indent + Name.Text + ".AlarmData[" + Name.Text + ".AlarmHeaders.length + 2][i] = alarm.State;";
                dataObjectCode += "\n" + indent + Name.Text + ".AlarmData[" + Name.Text + ".AlarmHeaders.length + 3][i] = alarm.Name;";
                dataObjectCode += "\n" + indent + Name.Text + ".AlarmData[" + Name.Text + ".AlarmHeaders.length + 4][i] = alarm.Type;";
            }

            // The data model returns the requested window: columns x0 to x1 and rows y0 to y1 of
            // each column. num_columns counts headers only, so the five extra arrays are not
            // reported as columns. The row count is read from the first column's length, or 0 when
            // AlarmData is empty.
            return "\r\n            async function Alarm_" + Name.Text + "_data_model(x0, y0, x1, y1)\r\n"
                + "            {\r\n"
                + "                return {\r\n"
                + "                    num_rows: (num_rows = " + Name.Text + ".AlarmData.length > 0 ? " + Name.Text + ".AlarmData[0].length : 0),\r\n"
                + "                    num_columns: " + Name.Text + ".AlarmHeaders.length,\r\n"
                + "                    column_headers: " + Name.Text + ".AlarmHeaders.slice(x0, x1).map((x) => [x]),\r\n"
                + "                    data: " + Name.Text + ".AlarmData.slice(x0, x1).map((col) => col.slice(y0, y1)),\r\n"
                + "                };\r\n"
                + "            }\r\n"
                + "            function Alarm_" + Name.Text + "_UpdateTable(values)\r\n"
                + "            {\r\n"
                + "                var max = values.length;\r\n"
                + "                " + Name.Text + ".AlarmData = Array((" + Name.Text + ".AlarmHeaders != null ? " + Name.Text + ".AlarmHeaders.length : 0) + " + columnOffset.ToString() + ").fill().map(() => Array(max).fill());\r\n"
                + "                for (var i = 0; i < max; i++)\r\n"
                + "                {\r\n"
                + "                    var alarm = values[i];" + dataObjectCode + "\r\n"
                + "                }\r\n"
                + "            }\r\n"
                + "        ";
        }
    }
}
