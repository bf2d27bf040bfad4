using ConfigSuite;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Private Methods

        /// <summary>
        /// Fills three parallel script fragments with one entry per configured column, in the same
        /// order, so column i of the headers, Info and AlarmData[i] stay aligned. With no columns,
        /// Columns is "[]" and DataModel stays empty.
        /// </summary>
        private void BuildColumnDefinitions(ref string Columns, ref string DataModel, ref string Info)
        {
            Columns = "[";
            DataModel = "";
            Info = "";
            for (int i = 0; i < alarmConfiguration.GridConfig.ColumnsFields.Count; ++i)
            {
                Properties.GAlarmPropItem field = alarmConfiguration.GridConfig.ColumnsFields[i];
                // With language support on, the header is a script expression resolved in the
                // browser; otherwise it is emitted as a quoted literal.
                string Header = LanguageHelper.IsLanguageEnabled ? LanguageHelper.GetHtmlLanguegeValue(field.Header) : $"'{field.Header}'";
                Columns += $"{(i == 0 ? "" : ", ")}[{Header}]";
                Info += $"{(i == 0 ? "" : ", ")}['{field.GetWebPath()}', {Header}, {field.Width}]";
                // The inner i is the row index of the generated data-model loop, not this C# loop
                // variable.
                DataModel += $"\n\t\t\t\t\t{Name.Text}.AlarmData[{i}][i] = alarm.{field.ParseAlarmProp()};";
            }

            // These five trailing entries have no header in Columns; their order fixes the row
            // offsets the generated script reads, with 'State' third from the end.
            Info += ", ['IsEnumeration', 'IsEnumeration',  false]";
            Info += ", ['Last State', 'Last State',  0]";
            Info += ", ['State', 'State',  0]";
            Info += ", ['Tag Name', 'Tag Name',  0]";
            Info += ", ['Type', 'Type',  0]";
            Columns += "]";
        }

        private string BuildAlarmScript()
        {
            string Data, EsignCode, Columns = "", InjectStates, Info = "", DataModel = "", Ack, Indent;
            int ExtraColumns;

            BuildColumnDefinitions(ref Columns, ref DataModel, ref Info);
            EsignCode = "";
            // Double-click acknowledgement is wired only for alarm type 0; e-signature takes
            // precedence over the comment dialog, and without either the alarm is acknowledged
            // directly.
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                Ack = "\n";
                Indent = "\t\t\t\t\t\t\t";
                if (Esign.HasEsign)
                    Ack += $"{Indent}ShowEsignWindow('{ParentName}','{Name.Text}', '{Name.Text}_Ack');\n";
                else if (AlarmConfiguration.EnableCommentary.Value)
                {
                    Ack += $"{Indent}var data = {Name.Text}.AlarmData;\n";
                    Ack += $"{Indent}if (data.length > 3) {{\n";
                    // The last five AlarmData rows hold the extra fields appended in
                    // BuildColumnDefinitions, so length - 3 is the 'State' row; meta.y picks the
                    // clicked alarm.
                    Ack += $"{Indent}\tvar state = data[data.length - 3][meta.y];\n";
                    Ack += $"{Indent}\tif (state == enumAlarmState.ActiveAck || state == enumAlarmState.ReturnedAck)\n";
                    Ack += $"{Indent}\t\treturn;\n";
                    Ack += $"{Indent}}}\n";
                    Ack += $"{Indent}ShowAlarmCommentary('{Name.Text}_Ack');\n";
                }
                else
                    Ack += $"{Indent}{Name.Text}_Ack(true);\n";
                EsignCode = $@"table{Name.Text}.addEventListener('dblclick', (event) => {{
                    const meta = table{Name.Text}.getMeta(event.target);
                        var data = {Name.Text}.AlarmData;
                        if (data !== undefined && data[data.length - 3][{Name.Text}.selectedGridIndex] != enumAlarmState.ActiveAck)
                        {{
                            if (meta && meta.y >= 0) {{{Ack}
                            }}
                        }}              
				    }});";
            }
            // Five extra data rows match the five hidden Info entries (IsEnumeration, Last State,
            // State, Tag Name, Type); type index 2 allocates none, so the length - 3 lookups
            // assume another type.
            ExtraColumns = alarmConfiguration.AlarmType.SelectedIndex != 2 ? 5 : 0;
            InjectStates = "";
            if (SelectedGridIndex.LogicalExpr?.HasTagExpression == true)
            {
                Data = ParentDocument.Parse(SelectedGridIndex.Expression, out _).TrimEnd('\n') + " = " + Name.Text + ".selectedGridIndex;\n";
                // Only the first tag reference in the expression is guarded; the write is skipped
                // while that tag value is still undefined in the browser.
                if (Data.Contains("ScriptTagValues[GetKey("))
                {
                    var tagExpToken = "ScriptTagValues[GetKey(";
                    var start = Data.IndexOf(tagExpToken, 0);
                    // The + 2 keeps the closing ")]" inside the extracted tag reference.
                    var end = Data.IndexOf(")]", start) + 2;
                    InjectStates += $"if ({Data.Substring(start, end - start)} != undefined)\n";
                    InjectStates += $"{ParentDocument.InjectUpdateTagCode(Data, "\t\t\t\t\t\t\t\t")}\n";
                }
            }

            // A mousedown on a data row selects it and optionally writes the index to a tag; a
            // mousedown elsewhere except on the grid element itself re-sorts the data.
            return $@"                              
                {Name.Text}.AlarmHeaderInfo = [{Info}];
                {Name.Text}.AlarmHeaders = {Columns};
			    {Name.Text}.AlarmData = Array({Name.Text}.AlarmHeaders.length + {ExtraColumns}).fill().map(() => Array(0).fill());;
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
                            {InjectStates}
                        }} else if (event.target.id !== '{Name.Text}') {{
                            var newData = AlarmSort(table{Name.Text}, event, {Name.Text});
                            {Name.Text}.AlarmData = newData;
                            table{Name.Text}.draw();
                        }}
                    }});
                    {EsignCode}
                 }}
                ";
        }

#if false // repeat of GAlarm.28.cs
        [SpecialName]
        private string BuildSetAlarmEventScript()
        {
            // The handler function name must equal the subscribed name so event dispatch can find
            // it.
            var childName = Name.Text + "_SetAlarmEvent";
            return $"\t\t\tSubscribeEventObject(\"{childName}\");\n"
                + $"\t\t\tfunction {childName}(parameters)\n"
                + "\t\t\t{\n"
                + $"\t\t\t\t{Name.Text}.SetAlarmEvent(parameters);\n"
                + "\t\t\t}\n\n";
        }
#endif
        #endregion Private Methods
    }
}
