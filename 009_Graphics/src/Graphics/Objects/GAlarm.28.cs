/*
 * Generates JavaScript text for a web alarm grid that is addressed in script by Name.Text. One
 * function serves the grid's cells from AlarmData, which is indexed [column][row]. A second
 * refills AlarmData from a list of alarms. A setup script declares the headers and wires the
 * table's mouse events, and a last snippet subscribes to SetAlarmEvent. BuildAlarmTableScript gets
 * its header and field literals from RetrieveHeaders. Unless the alarm type index is 2, both
 * scripts add five hidden columns after the visible ones. The setup script calls
 * Alarm_{name}_data_model, which only BuildAlarmDataModelScript defines.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// The data-model function slices columns with x0..x1 and rows with y0..y1, and counts rows
        /// from the length of the first column. UpdateTable rebuilds AlarmData with one array per
        /// column, each as long as the incoming values, then assigns each row from one alarm.
        /// </summary>
        private string BuildAlarmDataModelScript()
        {
            var jFunction = "";
            var tabs = "";
            // Five hidden columns match the five assignments below. For example, 3 grid fields
            // with type index 0 give 8 columns, and the hidden ones sit at indices 3 to 7.
            var extraColumns = alarmConfiguration.AlarmType.SelectedIndex != 2 ? 5 : 0;

            tabs = $"\t\t\t\t\t";
            for (int i = 0; i < alarmConfiguration.GridConfig.ColumnsFields.Count; i++)
            {
                var gridField = alarmConfiguration.GridConfig.ColumnsFields[i];
                // Visible column i takes the alarm property named by ParseAlarmProp. The `[i]`
                // inside the emitted text is the JavaScript row loop variable, not this C#
                // counter.
                jFunction += $"\n{tabs}{Name.Text}.AlarmData[{i}][i] = alarm.{gridField.ParseAlarmProp()};";
            }

            if (alarmConfiguration.AlarmType.SelectedIndex != 2)
            {
                // Hidden columns are placed at runtime relative to AlarmHeaders.length, so they
                // follow the visible ones in the order IsEnumeration, LastState, State, Name,
                // Type.
                jFunction += $"\n{tabs}{Name.Text}.AlarmData[{Name.Text}.AlarmHeaders.length][i] = alarm.Type == 'Enumeration';";
                jFunction += $"\n{tabs}{Name.Text}.AlarmData[{Name.Text}.AlarmHeaders.length + 1][i] = alarm.LastState;";
                jFunction += $"\n{tabs}{Name.Text}.AlarmData[{Name.Text}.AlarmHeaders.length + 2][i] = alarm.State;";
                jFunction += $"\n{tabs}{Name.Text}.AlarmData[{Name.Text}.AlarmHeaders.length + 3][i] = alarm.Name;";
                jFunction += $"\n{tabs}{Name.Text}.AlarmData[{Name.Text}.AlarmHeaders.length + 4][i] = alarm.Type;";
            }

            // Doubled braces are escapes in the interpolated verbatim string and come out as
            // single braces in the JavaScript.
            return $@"
            async function Alarm_{Name.Text}_data_model(x0, y0, x1, y1)
            {{
                return {{
                    num_rows: (num_rows = {Name.Text}.AlarmData.length > 0 ? {Name.Text}.AlarmData[0].length : 0),
                    num_columns: {Name.Text}.AlarmHeaders.length,
                    column_headers: {Name.Text}.AlarmHeaders.slice(x0, x1).map((x) => [x]),
                    data: {Name.Text}.AlarmData.slice(x0, x1).map((col) => col.slice(y0, y1)),
                }};
            }}
            function Alarm_{Name.Text}_UpdateTable(values)
            {{
                var max = values.length;
                {Name.Text}.AlarmData = Array(({Name.Text}.AlarmHeaders != null ? {Name.Text}.AlarmHeaders.length : 0) + {extraColumns}).fill().map(() => Array(max).fill());
                for (var i = 0; i < max; i++)
                {{
                    var alarm = values[i];{jFunction}
                }}
            }}
        ";
        }

        /// <summary>
        /// Results come back through the ref parameters. parsedHeaders is a complete array literal
        /// of one-element arrays. parsedFields is a comma-separated list of [path, header, width]
        /// triples, which the caller wraps in brackets.
        /// </summary>
        private void RetrieveHeaders(ref string parsedHeaders, ref string parsedData, ref string parsedFields)
        {
            parsedHeaders = "[";
            parsedData = "";
            parsedFields = "";
            for (int i = 0; i < alarmConfiguration.GridConfig.ColumnsFields.Count; i++)
            {
                var gridField = alarmConfiguration.GridConfig.ColumnsFields[i];
                // With languages enabled, the header expression comes from LanguageHelper.
                // Otherwise it is the header text in single quotes.
                var header = LanguageHelper.IsLanguageEnabled ? LanguageHelper.GetHtmlLanguegeValue(gridField.Header, false) : $"'{gridField.Header}'";
                parsedHeaders += $"{(i == 0 ? "" : ", ")}[{header}]";
                parsedFields += $"{(i == 0 ? "" : ", ")}['{gridField.GetWebPath()}', {header}, {gridField.Width}]";
                parsedData += $"\n\t\t\t\t\t{Name.Text}.AlarmData[{i}][i] = alarm.{gridField.ParseAlarmProp()};";
            }

            // These five descriptors are appended regardless of alarm type, in the same order as
            // the hidden columns.
            parsedFields += ", ['IsEnumeration', 'IsEnumeration',  false]";
            parsedFields += ", ['Last State', 'Last State',  0]";
            parsedFields += ", ['State', 'State',  0]";
            parsedFields += ", ['Tag Name', 'Tag Name',  0]";
            parsedFields += ", ['Type', 'Type',  0]";
            parsedHeaders += "]";
        }

        private string BuildAlarmTableScript()
        {
            var parsedHeaders = "";
            var parsedData = "";
            var parsedFields = "";
            RetrieveHeaders(ref parsedHeaders, ref parsedData, ref parsedFields);

            var dblClickEvent = "";
            // Only alarm type index 0 gets a double-click handler. The row action is the
            // e-signature window if one is configured, else the commentary prompt, else a direct
            // call to the _Ack function.
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                var rowEvents = "\n";
                var tabs = "\t\t\t\t\t\t\t";
                if (Esign.HasEsign)
                {
                    rowEvents += $"{tabs}ShowEsignWindow('{ParentName}','{Name.Text}', '{Name.Text}_Ack');\n";
                }
                else if (AlarmConfiguration.EnableCommentary.Value)
                {
                    rowEvents += $"{tabs}var data = {Name.Text}.AlarmData;\n";
                    // With five hidden columns, data.length - 3 is the State column. Rows already
                    // in ActiveAck or ReturnedAck skip the commentary prompt.
                    rowEvents += $"{tabs}if (data.length > 3) {{\n";
                    rowEvents += $"{tabs}\tvar state = data[data.length - 3][meta.y];\n";
                    rowEvents += $"{tabs}\tif (state == enumAlarmState.ActiveAck || state == enumAlarmState.ReturnedAck)\n";
                    rowEvents += $"{tabs}\t\treturn;\n";
                    rowEvents += $"{tabs}}}\n";
                    rowEvents += $"{tabs}ShowAlarmCommentary('{Name.Text}_Ack');\n";
                }
                else
                {
                    rowEvents += $"{tabs}{Name.Text}_Ack(true);\n";
                }

                // The outer check reads the State of selectedGridIndex, the row chosen by the last
                // mousedown, not meta.y. It ignores rows in ActiveAck.
                dblClickEvent = $@"table{Name.Text}.addEventListener('dblclick', (event) => {{
                    const meta = table{Name.Text}.getMeta(event.target);
                        var data = {Name.Text}.AlarmData;
                        if (data !== undefined && data[data.length - 3][{Name.Text}.selectedGridIndex] != enumAlarmState.ActiveAck)
                        {{
                            if (meta && meta.y >= 0) {{{rowEvents}
                            }}
                        }}              
				    }});";
            }

            var extraColumns = alarmConfiguration.AlarmType.SelectedIndex != 2 ? 5 : 0;

            var header = "";
            // When the selection expression references a tag, it is parsed into a JavaScript
            // assignment from selectedGridIndex. The first ScriptTagValues[GetKey(...)] lookup, up
            // to and including the first ")]" after it, guards the injected update code against an
            // undefined value.
            if (SelectedGridIndex.LogicalExpr is not null && SelectedGridIndex.LogicalExpr.HasTagExpression)
            {
                var selection = ParentDocument.Parse(SelectedGridIndex.Expression, out _, false, false).TrimEnd('\n') + $" = {Name.Text}.selectedGridIndex;\n";
                if (selection.Contains("ScriptTagValues[GetKey("))
                {
                    var start = selection.IndexOf("ScriptTagValues[GetKey(", 0);
                    var end = selection.IndexOf(")]", start) + 2;
                    header += $"if ({selection.Substring(start, end - start)} != undefined)\n";
                    header += ParentDocument.InjectUpdateTagCode(selection, "\t\t\t\t\t\t\t\t") + "\n";
                }
            }

            // AlarmData starts with empty columns until UpdateTable fills it. The style listener
            // receives the header count, which is the index of the first hidden column. A
            // mousedown on a cell selects that row and runs the tag update. A mousedown elsewhere
            // that is not the table element itself replaces AlarmData with the result of
            // AlarmSort.
            return $@"                              
                {Name.Text}.AlarmHeaderInfo = [{parsedFields}];
                {Name.Text}.AlarmHeaders = {parsedHeaders};
			    {Name.Text}.AlarmData = Array({Name.Text}.AlarmHeaders.length + {extraColumns}).fill().map(() => Array(0).fill());;
                const table{Name.Text} = document.getElementById('{Name.Text}');
                if (table{Name.Text} !== undefined) {{
                    table{Name.Text}.setDataListener(Alarm_{Name.Text}_data_model, {{ virtual_mode: 'both'}});
                    table{Name.Text}.draw();
                    table{Name.Text}.addStyleListener(() => {{
                        AlarmStateStyleListener(table{Name.Text}, {Name.Text}, {Name.Text}.AlarmHeaders.length);
				    }});
                    table{Name.Text}.addEventListener('mousedown', (event) => {{
                        const meta = table{Name.Text}.getMeta(event.target);
                        if (meta && meta.y >= 0) {{
                            {Name.Text}.selectedGridIndex = meta.y;                            
                            table{Name.Text}.draw();
                            {header}
                        }} else if (event.target.id !== '{Name.Text}') {{
                            var newData = AlarmSort(table{Name.Text}, event, {Name.Text});
                            {Name.Text}.AlarmData = newData;
                            table{Name.Text}.draw();
                        }}
                    }});
                    {dblClickEvent}
                 }}
                ";
        }

        /// <summary>
        /// The snippet registers "{name}_SetAlarmEvent" with SubscribeEventObject. It also defines
        /// a global function of that name, which passes its parameters to the object's
        /// SetAlarmEvent.
        /// </summary>
        private string BuildSetAlarmEventScript()
        {
            const string subscribeName = "SetAlarmEvent";
            var eventName = $"{Name.Text}_{subscribeName}";

            return $"\t\t\tSubscribeEventObject(\"{eventName}\");\n"
                + $"\t\t\tfunction {eventName}(parameters)\n"
                + "\t\t\t{\n"
                + $"\t\t\t\t{Name.Text}.{subscribeName}(parameters);\n"
                + "\t\t\t}\n\n";
        }
    }
}
