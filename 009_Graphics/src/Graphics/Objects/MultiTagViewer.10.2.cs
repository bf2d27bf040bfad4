using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using ConfigSuite.AttributeHelper;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region Render

        public override string HTMLExpressions
        {
            get
            {
                var strBuilder = base.HTMLExpressions;
                List<string> _ValueList;
                string _Culture;

                // Always declared, even when empty, because the focusin and mouseup handlers below
                // read it unconditionally.
                strBuilder += "\t\t\tvar selectOnFocusList = [];\n";
                MultiTagViewerItem item;
                using (var iterator = Config.ColumnsFields.GetEnumerator())
                {
                    while (iterator.MoveNext())
                    {
                        item = iterator.Current;

                        if (item.SelectTextOnFocus)
                            strBuilder += $"\t\t\tselectOnFocusList.push(\"{Name.Text}{item.InternalPath}\");\n";
                    }
                }

                strBuilder += $"\t\t\t$(\"#tbl{Name.Text}\").on('focusin', 'tbody > tr > td > div > input', function(e){{\n";
                strBuilder += "\t\t\t\tif(selectOnFocusList.length>0){\n";
                strBuilder += "\t\t\t\t\tfor (var i = 0; i < selectOnFocusList.length; i++) {\n";
                // The match is on the id of the input's offset parent, so this only works while
                // the cell wrapper is the positioned element carrying the "{Name}{InternalPath}"
                // id pushed above.
                strBuilder += "\t\t\t\t\t\tif(selectOnFocusList[i] == this.offsetParent.id){\n";
                strBuilder += "\t\t\t\t\t\t\t$(this).select();\n";
                strBuilder += "\t\t\t\t\t\t}\n";
                strBuilder += "\t\t\t\t\t}\n";
                strBuilder += "\t\t\t\t}\n";
                strBuilder += "\t\t\t});\n";

                // Without this, the mouseup that follows a click-focus would move the caret and
                // undo the selection made in the focusin handler above.
                strBuilder += $"\t\t\t$(\"#tbl{Name.Text}\").on('mouseup', 'tbody > tr > td > div > input', function(e){{\n";
                strBuilder += "\t\t\t\tif(selectOnFocusList.length>0){\n";
                strBuilder += "\t\t\t\t\tfor (var i = 0; i < selectOnFocusList.length; i++) {\n";
                strBuilder += "\t\t\t\t\t\tif(selectOnFocusList[i] == this.offsetParent.id){\n";
                strBuilder += "\t\t\t\t\t\t\te.preventDefault();\n";
                strBuilder += "\t\t\t\t\t\t}\n";
                strBuilder += "\t\t\t\t\t}\n";
                strBuilder += "\t\t\t\t}\n";
                strBuilder += "\t\t\t});\n";

                // A second focusin handler on the same selector; both run, so select-on-focus and
                // cell highlighting stay independent of each other.
                strBuilder += $"\t\t\t$(\"#tbl{Name.Text}\").on('focusin', 'tbody > tr > td > div > input', function(e){{\n";
                strBuilder += "\t\t\t\te.preventDefault();\n";
                strBuilder += "\t\t\t\tvar $this = $(this);\n";
                strBuilder += "\t\t\t\t$(\"#tbl" + Name.Text + " .highlightInput\").removeClass(\"highlightInput\");\n";
                // Two levels up from the input is the td, given the selector's td > div > input
                // structure; changing the cell markup breaks this highlight.
                strBuilder += "\t\t\t\t$this.parent().parent().addClass(\"highlightInput\");\n";
                strBuilder += "\t\t\t});\n";

                strBuilder += $"\t\t\t$(\"#tbl{Name.Text}\").on('blur', 'tbody > tr > td > div > input', function(e){{\n";
                strBuilder += "\t\t\t\te.preventDefault();\n";
                strBuilder += "\t\t\t\tvar $this = $(this);\n";
                strBuilder += "\t\t\t\t$(\"#tbl" + Name.Text + " .highlightInput\").removeClass(\"highlightInput\");\n";
                strBuilder += "\t\t\t});\n";

                // Right button (which == 3) marks the row as selected before the context menu
                // opens; left button closes any open context menu instead.
                strBuilder += $"\t\t\t$(\"#tbl{Name.Text}\").on('mousedown', 'tbody > tr > td', function(e){{\n";
                strBuilder += "\t\t\tif(e.which == 3){\n";
                strBuilder += "\t\t\t\te.preventDefault();\n";
                strBuilder += "\t\t\t\tvar $this = $(this);\n";
                strBuilder += "\t\t\t\t$(\"#tbl" + Name.Text + " .highlight\").removeClass(\"highlight\");\n";
                strBuilder += "\t\t\t\t$this.parent().addClass(\"highlight\");\n";
                strBuilder += "\t\t\t}\n";
                strBuilder += "\t\t\telse if (e.which == 1)\n";
                strBuilder += "\t\t\t\t$(\"#div" + Name.Text + "\").contextMenu(\"close\");\n";
                strBuilder += "\t\t\t});\n";

                if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                    strBuilder += HTMLToolTipCode;

                // Collects the names of binding functions produced below; each is called once when
                // the document is ready so initial colours apply without waiting for a tag change.
                _ValueList = new List<string>();

                strBuilder += Background.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref _ValueList);
                strBuilder += BorderColor.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text,
                    "border-color", ref _ValueList);

                strBuilder += HeaderBackground.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background",
                    ref _ValueList, null, false, "", "th");

                strBuilder += HeaderForeground.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "color",
                    ref _ValueList, null, false, "", "th");

                strBuilder += LineStyle.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background",
                    ref _ValueList, null, false, "", "td");

                strBuilder += AlternatedLineStyle.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text,
                    "background", ref _ValueList, null, false, "", "tr.erow td");

                // The callback passes the selected-row colour into the table object, because
                // selected rows are styled there as well as through the "tr.highlight td" rule.
                strBuilder += SelectedLineStyle.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text,
                    "background", ref _ValueList, null, false, "", "tr.highlight td",
                    "", "(color) => { " + Name.Text + ".setSelectionBackground(color); }");

                _Culture = HTMLLanguageCode;

                // The ready block is emitted only when there is something to run; translated text
                // is set before the colour bindings are called.
                if (_ValueList.Count > 0 || !string.IsNullOrEmpty(_Culture))
                {
                    strBuilder += "\n\t\t\t$(document).ready(function() {\n";
                    if (!string.IsNullOrEmpty(_Culture))
                        strBuilder += _Culture;
                    foreach (string _Binding in _ValueList)
                        strBuilder += "\t\t\t" + _Binding + "();\n";
                    strBuilder += "\t\t\t});\n";
                }

                // A leading '#' marks the data source as a screen tag rather than a fixed source;
                // the table is then reloaded whenever that tag's value changes, and the '#' itself
                // is stripped before formatting.
                if (Config.DataSource.StartsWith('#'))
                {
                    var tagToShow = config.DataSource.Substring(1);

                    string TagName = "Epxr_" + Name.Text + "_ScreenTag";

                    string functionCode = $"\t\t\tfunction {TagName}() {{\n";
                    string tempTagToShow = FormatScreenTag(tagToShow);

                    functionCode += $"\t\t\t\t{Name.Text}.Reload(GetTagFromScreenTag('{tempTagToShow}'), false);";
                    functionCode += $"\n\t\t\t\t{Name.Text}.idMTV();\n";

                    // Registering the function with the tag list lets the page call it on tag
                    // updates; the "$" separates the function name from the tag it depends on, so
                    // neither part may contain that character.
                    functionCode += $"\t\t\t}}\n\t\t\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags($"{TagName}${tempTagToShow}")}');\n";
                    strBuilder += functionCode;
                }

                return strBuilder;
            }
        }

#if false // repeat of MultiTagViewer.11.cs
        /// <summary>
        /// Returns an empty string when languages are disabled, which lets the caller skip the
        /// ready block when no bindings exist either.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string ExpressionValue = "";
                var DivID = Name.Text;

                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    MultiTagViewerItem item;
                    using var iterator = Config.ColumnsFields.GetEnumerator();
                    while (iterator.MoveNext())
                    {
                        item = iterator.Current;
                        // Header ids must match the "th_{Name}_{InternalPath}" ids of the rendered
                        // table, otherwise getElementById returns null and the script fails at
                        // that line.
                        var elementId = $"th_{Name.Text}_{item.InternalPath}";
                        ExpressionValue += $"\t\t\t\tdocument.getElementById('{elementId}').textContent = {Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(item.Header, true)};\n";
                    }

                    // Refreshes the tooltip's language keys before its text is read on the
                    // following lines.
                    if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression); // Update languages keys for the tooltip

                    if (!string.IsNullOrEmpty(Tooltip.Expression))
                        ExpressionValue += $"\t\t\t\tdocument.getElementById('div{DivID}').title = {Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true)};\n";
                }

                return ExpressionValue;
            }
        }
#endif

        #endregion
    }

}
