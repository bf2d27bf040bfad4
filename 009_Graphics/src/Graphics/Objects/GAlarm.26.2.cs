/*
 * Builds the page JavaScript for an alarm or event table control from its configuration and
 * returns it as one string. Two buffers are filled side by side: html holds function definitions
 * and expression registrations, and script holds statements that run inside a jQuery
 * document-ready callback. The alarm type index picks the branch: 2 loads event history with a
 * filter, while 0, 1 and 3 resolve the configured tags into alarm objects and subscriptions.
 * Indexes 1 and 3 also get a date range and a history load. The script buffer is opened first,
 * closed last and appended after everything else in html.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Tag;
using Editors;
using Kernel.Logic;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using TagsGroupEditor.Util;
using Kernel.Helpers;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// The getter builds fresh text on every read from the current configuration. Name.Text is
        /// used throughout as the name of the JavaScript object and as the prefix of the generated
        /// global functions.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // The base output comes first, so the control's own functions and registrations
                // follow the inherited markup.
                string html = base.HTMLExpressions;

                // Statements in this buffer end up inside the ready callback. It is kept apart
                // from html and appended only at the end, after all function definitions.
                string script = "";

                // This stays empty. IndexOf('=') on it returns -1, so the Substring calls on the
                // date expressions below start at index 0.
                string jsExpression = "";

                //Format color
                var activeAckBrush = this.activeAckBrush.GetSelectedColorHexaWithOpacity();
                // Each brush becomes a hex colour string with opacity, which is emitted below
                // inside single quotes as a JavaScript string literal.
                var activeUnackBrush = this.activeUnackBrush.GetSelectedColorHexaWithOpacity();
                var returnedUnackBrush = this.returnedUnackBrush.GetSelectedColorHexaWithOpacity();
                var eventBrush = this.eventBrush.GetSelectedColorHexaWithOpacity();

                // Opens the ready callback. The matching "});" is added to script just before
                // script is appended to html.
                script += "\t\t\t$(document).ready(function() {\n";
                // A C# bool prints as "True" or "False"; ToLower turns it into a valid JavaScript
                // literal true or false.
                script += $"\t\t\t\t{Name.Text}.isAutoScroll = {autoScroll.Value.ToString().ToLower()};\n";
                script += $"\t\t\t\t{Name.Text}.activeAckBrush = '{activeAckBrush}';\n";
                script += $"\t\t\t\t{Name.Text}.activeUnackBrush = '{activeUnackBrush}';\n";
                script += $"\t\t\t\t{Name.Text}.returnedUnackBrush = '{returnedUnackBrush}';\n";
                script += $"\t\t\t\t{Name.Text}.eventBrush = '{eventBrush}';\n";
                // This is true only for alarm type 0. The generated AlarmChanged function skips
                // its time-range check when it is true.
                script += $"\t\t\t\t{Name.Text}.isAlarmOnline = {(alarmConfiguration.AlarmType.SelectedIndex == 0).ToString().ToLower()};\n";

                // The alarm data script goes into html outside the callback. The alarm script runs
                // inside the callback, after the settings above are assigned.
                html += BuildAlarmDataScript() + "\n";
                script += BuildAlarmScript() + "\n";

                // Only types 1 and 3 get a date range, the two that later call LoadAlarmHistory or
                // LoadAlarmAndEventHistory.
                if (alarmConfiguration.AlarmType.SelectedIndex == 1 || alarmConfiguration.AlarmType.SelectedIndex == 3)
                {
                    script += $"\t\t\t\t{Name.Text}.dateIsAbsolut = {alarmConfiguration.AlarmDates.IsAbsolut.ToString().ToLower()};\n";
                    script += $"\t\t\t\t{Name.Text}.dateIsForward = {alarmConfiguration.AlarmDates.IsForward.ToString().ToLower()};\n";
                    script += $"\t\t\t\t{Name.Text}.dateIsBackward = {alarmConfiguration.AlarmDates.IsBackward.ToString().ToLower()};\n";
                    // Emitted as a string. The runtime timeStrToMilliseconds splits it on ':' and
                    // reads hours, minutes and seconds.
                    script += $"\t\t\t\t{Name.Text}.relativeDate = '{alarmConfiguration.AlarmDates.DateRelative.ToString()}';\n";

                    // Fixed dates are written with the project's date and time formats joined by a
                    // space.
                    string dateTimeFormat = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat;
                    string startDate = "";
                    string endDate = "";
                    bool startDateIsExpression = false;
                    bool endDateIsExpression = false;

                    //Initialise DatePicker
                    if (alarmConfiguration.AlarmDates.IndexCBStart == 0)
                    {
                        // The quotes make the formatted date a JavaScript string, which the
                        // runtime passes to ParseTimeStringToTime.
                        startDate = "'" + alarmConfiguration.AlarmDates.StartDate.Value.ToString(dateTimeFormat) + "'";
                    }
                    else if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                    {
                        // Fetches the generated JavaScript of the start-date expression function,
                        // then trims whitespace and one trailing semicolon.
                        startDate = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName("startDatemExpr"), false).Substring(jsExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                        // When the code has the form "var a = X", the 8 characters of "var a = "
                        // are removed and X is wrapped. For example, "var a = Tag1" becomes
                        // "parseDatetime(Tag1)".
                        if (startDate.StartsWith("var a = "))
                        {
                            startDate = startDate.Substring(8);
                            startDate = $"parseDatetime({startDate})";
                        }

                        // This flag causes the refresh function below to be generated and
                        // registered.
                        startDateIsExpression = true;
                    }
                    else
                    {
                        // 'Now' is a sentinel string. The runtime maps it to Date.now() when it
                        // compares alarm times.
                        startDate = "'Now'";
                    }

                    script += $"\t\t\t\t{Name.Text}.startDate = {startDate};\n";

                    //Initialise TimePicker EndDate
                    if (alarmConfiguration.AlarmDates.IndexCBEnd == 0)
                    {
                        endDate = "'" + alarmConfiguration.AlarmDates.EndDate.Value.ToString(dateTimeFormat) + "'";
                    }
                    else if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                    {
                        // Same extraction as for the start date, using the end-date expression
                        // function.
                        endDate = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName("endDatemExpr"), false).Substring(jsExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                        if (endDate.StartsWith("var a = "))
                        {
                            endDate = endDate.Substring(8);
                            endDate = $"parseDatetime({endDate})";
                        }

                        endDateIsExpression = true;
                    }
                    else
                    {
                        endDate = "'Now'";
                    }

                    script += $"\t\t\t\t{Name.Text}.endDate = {endDate};\n";

                    // This stays empty unless at least one bound is an expression, in which case
                    // nothing extra reaches html.
                    string dateExpressions = string.Empty;

                    if (startDateIsExpression || endDateIsExpression)
                    {
                        // A single refresh function serves both bounds. It re-evaluates both
                        // expressions, even when only one of them is bound to a tag.
                        string expressionName = "Expr_" + Name.Text + "_StartEndDate";

                        dateExpressions = "\n\t\t\tfunction " + expressionName + "()\n\t\t\t{\n";
                        // The guard skips the reload while the control has no alarm type keys yet.
                        dateExpressions += $"\t\t\t\tif ({Name.Text}.tagsAlarmTypes.dicKeys.length > 0) {{\n";
                        dateExpressions += $"\t\t\t\t\t{Name.Text}.startDate = {startDate};\n";
                        dateExpressions += $"\t\t\t\t\t{Name.Text}.endDate = {endDate};\n";
                        // The rows are cleared before the history is reloaded, so entries from the
                        // previous range do not stay on screen.
                        dateExpressions += $"\n\t\t\t\t\t{Name.Text}.ClearAlarmRows();\n";

                        // The reload matches the initial load chosen for the type: 3 loads alarms
                        // and events, 1 loads alarms only.
                        if (alarmConfiguration.AlarmType.SelectedIndex == 3)
                            dateExpressions += $"\t\t\t\t\t{Name.Text}.LoadAlarmAndEventHistory();\n";
                        else if (alarmConfiguration.AlarmType.SelectedIndex == 1)
                            dateExpressions += $"\t\t\t\t\t{Name.Text}.LoadAlarmHistory();\n";

                        dateExpressions += "\t\t\t\t}\n\t\t\t}\n";

                        if (startDateIsExpression)
                        {
                            string tagStartDate = alarmConfiguration.AlarmDates.TagNameStartDate;

                            // A name without a prefix is treated as a tag by adding '@'. Names
                            // starting with '#' are left unchanged.
                            if (!tagStartDate.StartsWith('@') && !tagStartDate.StartsWith('#'))
                                tagStartDate = "@" + tagStartDate;

                            ParentDocument.Parse(tagStartDate, out string cs, false).TrimEnd('\n');
                            // The registration string is the function name and the parsed code
                            // joined by '$'. It is passed through ParseAddExpressionTags and
                            // embedded in a single-quoted AddExpressionToList call.
                            dateExpressions += $"\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionName + "$" + cs) + "');\n";
                        }

                        if (endDateIsExpression)
                        {
                            string tagEndDate = alarmConfiguration.AlarmDates.TagNameEndDate;

                            if (!tagEndDate.StartsWith('@') && !tagEndDate.StartsWith('#'))
                                tagEndDate = "@" + tagEndDate;

                            ParentDocument.Parse(tagEndDate, out string cs, false).TrimEnd('\n');
                            dateExpressions += $"\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionName + "$" + cs) + "');\n";
                        }
                    }

                    // The date refresh function and its registrations go to html, outside the
                    // ready callback.
                    html += dateExpressions;
                }

                // Event history mode has no tag subscriptions. It only builds the filter
                // dictionary, loads the history and applies the filter.
                if (alarmConfiguration.AlarmType.SelectedIndex == 2)
                {
                    script += alarmConfiguration.EventsFilter.GetHTMLDicFilter("\t\t\t\t");
                    script += $"\t\t\t\t{Name.Text}.LoadEventHistory();\n";
                    script += $"\t\t\t\t{Name.Text}.Filter(dicFilter);\n";
                }
                else
                {
                    string tagValueScript = "";
                    bool hasAlarmTags = false;
                    bool hasScreenTags = false;
                    // This is evaluated once, before the loop, and reused for every tag.
                    bool isTagValueConfigured = IsTagValueConfigured();

                    script += "\t\t\t\tvar alarmsTags = [];\n";

                    //charger les alarmes dans le alarms control 
                    List<GAlarmItem> listTagConfig = new List<GAlarmItem>();
                    // A group entry expands into one new GAlarmItem per member tag. Plain entries
                    // are added as they are, keeping the configured order.
                    foreach (var tag in alarmConfiguration.TagConfig.Items)
                    {
                        if (tag.IsGroup)
                        {
                            foreach (string tagName in TagsGroupUtil.GetTagsFromGroup(tag.TagName))
                            {
                                listTagConfig.Add(new GAlarmItem(tagName));
                            }
                        }
                        else
                            listTagConfig.Add(tag);
                    }

                    foreach (GAlarmItem lb in listTagConfig)
                    {
                        ITag tag = null;
                        string tagDesc = "";
                        string tagName = lb.TagName;

                        // Empty names are skipped and do not set hasAlarmTags.
                        if (string.IsNullOrEmpty(tagName))
                            continue;

                        // Screen tags are only recorded here. They are emitted later through
                        // AddScreenTag, not as alarm objects.
                        if (tagName.StartsWith('#'))
                        {
                            hasScreenTags = true;
                            continue;
                        }

                        if (!tagName.StartsWith("@"))
                            tagName = "@" + tagName;

                        GExpr.CanAssingValueToTag(tagName, null);

                        // The enumerator resolves the name against the screen tags dictionary.
                        // Only a first result whose error code is the default enum value is used.
                        var tagEnumerator = new TagEnumerator(tagName, ParentDocument.ScreenTags.Dic);

                        if (tagEnumerator.MoveNext() && tagEnumerator.Current.ErrorCode.Key == default(EnumTagStringErrors))
                        {
                            // The runtime tag is tried first. If it is null, the tag is taken from
                            // the resolved property, or from the member's property.
                            tag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;

                            if (tag == null)
                            {
                                if (tagEnumerator.Current.Prop != null)
                                    tag = tagEnumerator.Current.Prop.Tag as ITag;
                                else if (tagEnumerator.Current.Member.Prop != null)
                                    tag = tagEnumerator.Current.Member.Prop.Tag as ITag;
                            }

                            // Numeric and boolean tags fill the item's alarm properties. Other tag
                            // kinds leave the item unchanged.
                            if (tag is ITagNumeric numericTag)
                                lb.InitializeNumericAlarmProperties(numericTag);
                            else if (tag is ITagBool boolTag)
                                lb.InitializeBooleanAlarmProperties(boolTag);
                        }

                        tagEnumerator.Dispose();
                        // This is set for every non-empty, non-screen name, even when no tag was
                        // resolved and no alarm object was pushed.
                        hasAlarmTags = true;

                        if (tag != null)
                        {
                            // Keeps only the part after the last '/', so "Area/Line/Pump1" becomes
                            // "Pump1". A name without '/' is kept whole, because LastIndexOf
                            // returns -1.
                            tagName = tag.Name.ValueString.Substring(tag.Name.ValueString.LastIndexOf('/') + 1);
                            tagDesc = tag.Description.ValueString;

                            // A numeric tag gets eight alarm objects, one per alarm kind. A
                            // boolean tag gets two: AlarmTrue and AlarmFalse.
                            if (tag is TagNumeric)
                            {
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','LoLo'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','Lo'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','Hi'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','HiHi'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','Deviation'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','Freeze'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','WatchDog'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','Enumeration'));\n";
                            }
                            else if (tag is TagBool)
                            {
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','AlarmTrue'));\n";
                                script += $"\t\t\t\talarmsTags.push({Name.Text}.CreateAlarmObject('{tagName}','{tagDesc}','AlarmFalse'));\n";
                            }
                        }

                        // The value-update function is produced only in online mode and only when
                        // a tag value is configured. Its body does not depend on the current tag,
                        // because the tag name is a runtime parameter.
                        if (isTagValueConfigured && alarmConfiguration.AlarmType.SelectedIndex == 0)
                        {
                            string tab = "\t\t\t";
                            string tagValueFunctionName = "Expr_" + Name.Text + "_TagValueChanged";
                            tagValueScript += tab + $"function {tagValueFunctionName}(tagName) {{\n";
                            // Reads the current value under key tagName + ';0'. It then rewrites
                            // each element named 'Tag Value_' + tagName whose third ancestor has
                            // the class Online.
                            tagValueScript += tab + "\tvar newValue = ScriptTagValues[GetKey(tagName + ';0')];\n";
                            tagValueScript += tab + "\tvar list = document.getElementsByName('Tag Value_' + tagName);\n";
                            tagValueScript += tab + "\tfor(var i=0;i<list.length;i++){\n";
                            tagValueScript += tab + "\t\tif (list[i].parentElement.parentElement.parentElement.className == \"Online\")\n";
                            tagValueScript += tab + "\t\t\tlist[i].textContent = newValue;\n";
                            tagValueScript += tab + "\t}\n";
                            tagValueScript += tab + "}\n";
                        }
                    }

                    // AddAlarmTags runs before Subscribe, so the alarm objects exist when
                    // subscription starts.
                    if (hasAlarmTags)
                    {
                        script += $"\t\t\t\t{Name.Text}.AddAlarmTags(alarmsTags);\n";
                        script += $"\t\t\t\t{Name.Text}.Subscribe(true);\n";
                    }

                    // A second pass over the expanded list emits each '#' name without its prefix,
                    // formatted by FormatScreenTag.
                    if (hasScreenTags)
                    {
                        foreach (var item in listTagConfig)
                        {
                            if (item.TagName?.StartsWith('#') == true)
                            {
                                string tagConfigName = FormatScreenTag(item.TagName.Substring(1));

                                script += $"\t\t\t\t{Name.Text}.AddScreenTag('{tagConfigName}');\n";
                            }
                        }
                    }

                    //Initialise Alarm histories
                    if (alarmConfiguration.AlarmType.SelectedIndex == 3)
                    {
                        script += $"\t\t\t\t{Name.Text}.HistInitTime = new Date();\n";
                        script += $"\t\t\t\t{Name.Text}.LoadAlarmAndEventHistory();\n";
                    }
                    else if (alarmConfiguration.AlarmType.SelectedIndex == 1)
                    {
                        script += $"\t\t\t\t{Name.Text}.HistInitTime = new Date();\n";
                        script += $"\t\t\t\t{Name.Text}.LoadAlarmHistory();\n";
                    }

                    // When order equals 1, the data is sorted on column index 2 with AlarmSort and
                    // the result replaces AlarmData.
                    script += $"\t\t\t\tconst orderByPriority = 1;\n\t\t\t\tif (" + Name.Text + ".order == orderByPriority) {\n\t\t\t\t\tconst priorityColumnIndex = 2;\n\t\t\t\t\tlet sortedData = AlarmSort(" + Name.Text + ".regularTable, priorityColumnIndex, " + Name.Text + ");\n" +
                                    "\t\t\t\t\t" + Name.Text + ".AlarmData = sortedData\n\t\t\t\t}\n";

                    // The filter dictionary is declared first, so the Filter call below can read
                    // dicFilter.
                    script += alarmConfiguration.EventsFilter.GetHTMLDicFilter("\t\t\t\t");

                    script += $"\t\t\t\t{Name.Text}.Filter(dicFilter);\n";

                    // These functions live outside the callback. timeStrToMilliseconds turns
                    // "01:30:00" into 5400 seconds, that is 5,400,000 ms. AlarmChanged ignores
                    // unknown tags and state 0. Outside online mode it picks AckTime, then
                    // ReturnTime, then StartTime, and drops events outside the window. Example:
                    // relative backward with a start of 'Now' and "01:00:00" gives the window from
                    // now minus one hour to now.
                    html += $"\r\n\t\t\tfunction getAlarmTagPropertyValue(alarmTag, propertyName) {{\r\n" +
                        $"\t\t\t\treturn ScriptTagValues[GetKey(RemoveTagFullName(alarmTag.properties[propertyName]))]\r\n" +
                        $"\t\t\t}}\r\n\r\n" +
                        $"            function timeStrToMilliseconds(timeStr) {{\r\n" +
                        $"                let hms = timeStr.split(':');\r\n" +
                        $"                let seconds = (+hms[0]) * 60 * 60 + (+hms[1]) * 60 + (+hms[2]); \r\n" +
                        $"                return seconds * 1000;\r\n" +
                        $"            }}\r\n\r\n" +
                        $"\t\t\tfunction {Name.Text}_AlarmChanged(tagPropertyName) {{\r\n" +
                        $"\t\t\t\tlet alarmTag = {Name.Text}.alarmTags[tagPropertyName.toUpperCase()];\r\n\r\n" +
                        $"\t\t\t\tif (alarmTag === undefined)\r\n" +
                        $"\t\t\t\t\treturn;\r\n\r\n" +
                        $"\t\t\t\tlet state = getAlarmTagPropertyValue(alarmTag, 'State');\r\n" +
                        $"\t\t\t\tif (state === 0)\r\n" +
                        $"\t\t\t\t\treturn;\r\n\r\n" +
                        $"\t\t\t\t// Check if updated tag is in the time range\r\n" +
                        $"\t\t\t\tif ({Name.Text}.startDate !== undefined && {Name.Text}.endDate !== undefined && !{Name.Text}.isAlarmOnline) {{\r\n" +
                        $"\t\t\t\t\tlet isAck = !!getAlarmTagPropertyValue(alarmTag, 'IsAck');\r\n" +
                        $"\t\t\t\t\tlet returnTime = getAlarmTagPropertyValue(alarmTag, 'ReturnTime');\r\n" +
                        $"\t\t\t\t\tlet isReturn = (returnTime && !isEmptyDate(returnTime));\r\n" +
                        $"\t\t\t\t\tlet timeProperty = isAck ? 'AckTime' : isReturn ? 'ReturnTime' : 'StartTime';\r\n" +
                        $"\t\t\t\t\tlet time = getAlarmTagPropertyValue(alarmTag, timeProperty);\r\n" +
                        $"                    time = time === 'Now' ? Date.now() : ParseTimeStringToTime(time);\r\n" +
                        $"\t\t\t\t\tlet startDate = {Name.Text}.startDate === 'Now' ? Date.now() : ParseTimeStringToTime({Name.Text}.startDate);\r\n" +
                        $"                    let endDate;\r\n" +
                        $"                    if ({Name.Text}.dateIsAbsolut) {{\r\n" +
                        $"\t\t\t\t\t    endDate = {Name.Text}.endDate === 'Now' ? Date.now() : ParseTimeStringToTime({Name.Text}.endDate);\r\n" +
                        $"                    }} else {{\r\n" +
                        $"                        endDate = startDate;\r\n" +
                        $"                        let offset = timeStrToMilliseconds({Name.Text}.relativeDate);\r\n" +
                        $"                        if ({Name.Text}.dateIsForward)\r\n" +
                        $"                            endDate += offset;\r\n" +
                        $"                        if ({Name.Text}.dateIsBackward)\r\n" +
                        $"                            startDate -= offset;\r\n" +
                        $"                    }}\r\n" +
                        $"\t\t\t\t\tif (time < startDate || time > endDate)\r\n" +
                        $"\t\t\t\t\t\treturn;\r\n" +
                        $"\t\t\t\t}}\r\n\r\n" +
                        $"\t\t\t\talarmTag.AlarmChanged();\r\n" +
                        $"\t\t\t}}\r\n\r\n";

                    // The four handlers below share one pattern: look up the alarm tag by its
                    // upper-cased property name and forward the call only when it exists.
                    html += $"\t\t\tfunction {Name.Text}_AlarmAckChanged(tagPropertyName) {{\n";
                    html += $"\t\t\t\tif ({Name.Text}.alarmTags[tagPropertyName.toUpperCase()] !== undefined)\n";
                    html += $"\t\t\t\t\t{Name.Text}.alarmTags[tagPropertyName.toUpperCase()].AlarmAckChanged();\n";
                    html += "\t\t\t}\n\n";
                    
                    html += $"\t\t\tfunction {Name.Text}_DateChanged(tagPropertyName) {{\n";
                    html += $"\t\t\t\tif ({Name.Text}.alarmTags[tagPropertyName.toUpperCase()] !== undefined)\n";
                    html += $"\t\t\t\t\t{Name.Text}.alarmTags[tagPropertyName.toUpperCase()].DatesChanged();\n";
                    html += "\t\t\t}\n\n";

                    html += $"\t\t\tfunction {Name.Text}_CheckAlarm(tagPropertyName) {{\n";
                    html += $"\t\t\t\tif ({Name.Text}.alarmTags[tagPropertyName.toUpperCase()] !== undefined)\n";
                    html += $"\t\t\t\t\t{Name.Text}.alarmTags[tagPropertyName.toUpperCase()].CheckAlarm();\n";
                    html += "\t\t\t}\n\n";

                    html += $"\t\t\tfunction {Name.Text}_EnableChanged(tagPropertyName) {{\n";
                    html += $"\t\t\t\tif ({Name.Text}.alarmTags[tagPropertyName.toUpperCase()] !== undefined)\n";
                    html += $"\t\t\t\t\t{Name.Text}.alarmTags[tagPropertyName.toUpperCase()].EnableChanged();\n";
                    html += $"\t\t\t}}\n\n";

                    // The value-update function, if any, is appended after the dispatch handlers.
                    html += tagValueScript;
                }

                string tooltipScript = string.Empty;

                // A tooltip with a tag expression uses HTMLToolTipCode. Otherwise, when languages
                // are enabled, the text is set as the element title in its own ready callback.
                if (Tooltip.LogicalExpr != null)
                {
                    if (Tooltip.LogicalExpr.HasTagExpression)
                    {
                        html += HTMLToolTipCode;
                    }
                    else if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        tooltipScript += $"\t\t\t\tdocument.getElementById('{Name.Text}').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    }

                    if (!string.IsNullOrEmpty(tooltipScript))
                    {
                        html += "\n\t\t\t$(document).ready(function() {\n";
                        html += tooltipScript;
                        html += "\t\t\t});\n";
                    }
                }

                // Closes the ready callback opened at the start of script.
                script += "\t\t\t});\n";

                // The ready-callback statements are appended after all function definitions and
                // registrations collected in html.
                html += script;

                return html;
            }
        }
    }
}
