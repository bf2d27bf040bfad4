/*
 * Builds the JavaScript text that the alarm object adds to an HTML page, with the parts chosen by
 * the alarm type index. In order, it appends a commentary-column flag, then either acknowledge
 * wrappers or the script from BuildSetAlarmEventScript, then one screen-tag change handler per
 * distinct "#" tag prefix, and finally a handler that applies the selected grid index. Each
 * handler is registered through AddExpressionToList, using a key that
 * ParentDocument.ParseAddExpressionTags rewrites. All of the output is derived from
 * alarmConfiguration, Name.Text, Esign and SelectedGridIndex.
 */
using ConfigSuite.AttributeHelper;
using Graphics;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#nullable disable
namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        public override string HTMLLogics
        {
            get
            {
                string str = string.Empty;
                // The flag is emitted for every type except index 2, and only when at least one
                // grid column has Commentary set.
                if (this.alarmConfiguration.AlarmType.SelectedIndex != 2 && this.alarmConfiguration.GridConfig.ColumnsFields.FirstOrDefault<GAlarmPropItem>((Func<GAlarmPropItem, bool>) (c => c.Commentary)) != null)
                    str = str + "\t" + this.Name.Text + ".HasColumnCommentary = true;\n";
                // Type 0 gets an Ack wrapper that turns an undefined or null commentary into an
                // empty string and calls Ack only when canWrite is truthy.
                if (this.alarmConfiguration.AlarmType.SelectedIndex == 0)
                {
                    str = str + "\tfunction " + this.Name.Text + "_Ack(canWrite, commentary, forced) {\n";
                    str += "\t\tif (commentary == undefined || commentary == null)\n";
                    str += "\t\t\tcommentary = '';\n";
                    str += "\t\tif (canWrite) {\n";
                    str = str + "\t\t\t" + this.Name.Text + ".Ack(commentary, forced);\n";
                    str += "\t\t}\n\t}\n";
                    // The AckAll wrapper is emitted only when an e-signature or commentary is
                    // enabled, and it follows the same guard pattern as Ack.
                    if (this.Esign.HasEsign || this.alarmConfiguration.EnableCommentary.Value)
                    {
                        str = str + "\tfunction " + this.Name.Text + "_AckAll(canWrite, commentary, forced) {\n";
                        str += "\t\tif (commentary == undefined || commentary == null)\n";
                        str += "\t\t\tcommentary = '';\n";
                        str += "\t\tif (canWrite) {\n";
                        str = str + "\t\t\t" + this.Name.Text + ".AckAll(commentary, forced);\n";
                        str += "\t\t}\n\t}\n";
                    }
                }
                else if (this.alarmConfiguration.AlarmType.SelectedIndex == 2)
                {
                    // Types 2 and 3 get the same event script, while any other index other than 0
                    // adds nothing here.
                    str += this.BuildSetAlarmEventScript();
                }
                else if (this.alarmConfiguration.AlarmType.SelectedIndex == 3)
                {
                    str += this.BuildSetAlarmEventScript();
                }
                if (this.alarmConfiguration.TagConfig.Items.Count > 0 && this.alarmConfiguration.TagConfig.Items.FirstOrDefault((Func<GAlarmItem, bool>) (ic => ic.TagName.StartsWith("#"))) != null)
                {
                    HashSet<string> stringSet = new HashSet<string>();
                    foreach (GAlarmItem gAlarmItem in (Collection<GAlarmItem>) this.alarmConfiguration.TagConfig.Items)
                    {
                        if (!gAlarmItem.TagName.StartsWith("#"))
                            continue;
                        // The "#" is dropped and only the text before the first dot is kept, so
                        // "#Motor.Speed" and "#Motor.Run" both give "Motor"; the set then yields
                        // one handler per prefix.
                        string tag = gAlarmItem.TagName.Substring(1);
                        if (tag.Contains('.'))
                            tag = tag.Split('.', 2, StringSplitOptions.None)[0];
                        if (!stringSet.Contains(tag))
                            stringSet.Add(tag);
                    }
                    foreach (string tag in stringSet)
                    {
                        // For example, with name Alarm1 and tag Motor this emits
                        // Expr_Alarm1_Motor_ScreenTagChanged, which calls
                        // UpdateScreenTag('Motor#') and is registered under
                        // "Expr_Alarm1_Motor_ScreenTagChanged$Motor#".
                        string functionName = "Expr_" + this.Name.Text + "_" + tag + "_ScreenTagChanged";
                        str = str + "\t\tfunction " + functionName + "() {\n";
                        str = str + "\t\t\t" + this.Name.Text + ".UpdateScreenTag('" + tag + "#');\n";
                        str += "\t\t}\n";
                        str = str + "\t\tAddExpressionToList('" + this.ParentDocument.ParseAddExpressionTags(functionName + "$" + tag + "#") + "');\n";
                    }
                }
                // When the expression refers to tags, it is parsed into script and its tag list
                // becomes part of the registration key; otherwise the raw text is used as a
                // number.
                if (this.SelectedGridIndex.Expression != string.Empty)
                {
                    string selectedIndexName = "Expr_" + this.Name.Text + "_SelectedIndex";
                    if (this.SelectedGridIndex.LogicalExpr != null && ((ILogicalUnit) this.SelectedGridIndex.LogicalExpr).HasTagExpression)
                    {
                        string parsedExpression = this.ParentDocument.Parse(this.SelectedGridIndex.Expression, out string tags, false, false).TrimEnd('\n');
                        string expressionKey = selectedIndexName + "$" + tags;
                        str = str + "\t\tfunction " + selectedIndexName + "()\n\t\t{\n";
                        if (parsedExpression.Contains("ScriptTagValues[GetKey("))
                        {
                            // The first ScriptTagValues[GetKey(...)] lookup, up to and including
                            // the first ")]" after it, is copied into an if, so set_SelectedLine
                            // runs only when that value is defined; later lookups in the
                            // expression are not guarded.
                            int num1 = parsedExpression.IndexOf("ScriptTagValues[GetKey(", 0);
                            int num2 = parsedExpression.IndexOf(")]", num1) + 2;
                            str = str + "\t\t\tif (" + parsedExpression.Substring(num1, num2 - num1) + " != undefined)\n";
                        }
                        str = str + "\t\t\t" + this.Name.Text + ".set_SelectedLine(" + parsedExpression + ");\n\n";
                        str = str + "\t\t}\n\t\tAddExpressionToList('" + this.ParentDocument.ParseAddExpressionTags(expressionKey) + "');\n";
                    }
                    else
                    {
                        str = str + "\t\tfunction " + selectedIndexName + "()\n\t\t{\n";
                        // The literal branch stores Number of the raw text, then walks the table
                        // body rows and highlights the row whose zero-based index string loosely
                        // equals (==) that number, clearing the old highlight and scrolling to the
                        // new row.
                        str = str + "\t\t\t" + this.Name.Text + ".selectedArrayIndex = Number(\"" + this.SelectedGridIndex.Expression + "\");\n\n";
                        str = str + "\t\t\t$('#tbl" + this.Name.Text + " > tbody').find('tr').each(function () {\n";
                        str += "\t\t\t\tvar line = $(this);\n";
                        str = str + "\t\t\t\tif (line.index().toString() == " + this.Name.Text + ".selectedArrayIndex) {\n";
                        str = str + "\t\t\t\t\t$(\"#tbl" + this.Name.Text + " .highlight\").removeClass(\"highlight\")\n";
                        str += "\t\t\t\t\tline.addClass(\"highlight\");\n";
                        str = str + "\t\t\t\t\t" + this.Name.Text + ".scrollToLine(line);\n\n";
                        str += "\t\t\t\t\treturn;\n";
                        str += "\t\t\t\t}\n \t\t\t});\n \t\t}\n";
                    }
                }
                // The result is empty when no branch applies.
                return str;
            }
        }
    }
}
