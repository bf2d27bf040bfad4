/*
 * Builds, as one string, the client-side JavaScript that gives a MultiTagViewer table its dynamic
 * styling and its row and cell interaction on an HTML page. Each styling property adds its own
 * expression code and pushes function names into a shared list, and the document-ready block then
 * calls each of those functions. Mouse and blur handlers bound to the table "tbl"+name move the
 * highlight and highlightInput classes, and select input text for columns marked
 * SelectTextOnFocus. When the data source begins with "#", extra code reloads the grid from a
 * screen tag and registers that reload as a tracked expression.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Attributes;
using Graphics.Objects.EditorElements;
using Graphics.Objects.Indicators;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// The script is rebuilt on every read. Element ids and the client object name are all
        /// derived from Name.Text, so the name must work both as an id suffix and as a JavaScript
        /// identifier.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // Filled through ref by each GetHTMLDynamicExpressions call; every entry is later
                // emitted as a call "name();" inside the ready block.
                List<string> exprList = new List<string>();
                // Holds only the screen-tag function and its registration, which are appended to s
                // in the "#" branch.
                string l = string.Empty;
                // Every style fragment targets the container "div"+name. The optional trailing
                // selector ("tr.erow td", "th", "td") narrows the rule to alternate rows, headers
                // or cells.
                string s = Background.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref exprList);
                if (AlternatedLineStyle.ColorModel == Properties.GPropBrush.Model.Static)
                    s += AlternatedLineStyle.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref exprList, null, false, "", "tr.erow td");
                else
                {//non metto reload se il colore è statico, lo fa già jqgrid tramite altRows.
                    // The non-static color model passes two extra empty arguments, unlike the
                    // static branch above.
                    s += AlternatedLineStyle.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref exprList, null, false, "", "tr.erow td", "", "");
                }
                // The last argument is a JavaScript arrow function. For a viewer named MTV1 it
                // becomes "(color) => { MTV1.setSelectionBackground(color); }", so a changing
                // selected-row color also reaches the client object.
                s += SelectedLineStyle.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref exprList, null, false, "", "tr.highlight td", "", $"(color) => {{ {Name.Text}.setSelectionBackground(color); }}");
                s += BorderColor.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "border-color", ref exprList);
                s += HeaderForeground.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "color", ref exprList, null, false, "", "th");
                s += HeaderBackground.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref exprList, null, false, "", "th");
                s += LineStyle.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref exprList, null, false, "", "td");

                // Base-class expressions follow all style fragments and precede the ready block.
                s += base.HTMLExpressions;
                //Il funzionamento è il seguente quando si clicca su una cella vengono inseriti gli element id in uno stack. Quando si esegue il 'mouseup'
                // vengono rimossi tutti i 'highlightInput' e si fa la multiselezione.
                s += $"\n\t\t\t$(document).ready(function() {{\n\t\t\t\t$(\"#div{Name.Text}\").contextMenu(\"close\");\n";
                // idMTV is called only when the alternated color is dynamic, matching the branch
                // choice above.
                if (AlternatedLineStyle.ColorModel != Properties.GPropBrush.Model.Static)
                    s += $"\t\t\t\t{Name.Text}.idMTV();\n";
                if(!string.IsNullOrEmpty(HTMLLanguageCode))
                    s += $"{HTMLLanguageCode}";
                if (exprList.Count > 0)
                {
                    // Each collected function name is invoked once the DOM is ready, in list
                    // order.
                    foreach (var var in exprList)
                    {
                        {
                            s += $"\t\t\t{var}();\n";
                        }
                    }
                }


                s += "\t\t\t});\n";
                // JavaScript array of ids. A column contributes Name.Text followed by its
                // InternalPath.
                s += $"\t\t\tvar selectOnFocusList = [];\n";
                // When Config is null the array stays empty, so the text-selection branch in the
                // mouseup handler never fires.
                if(Config!=null)
                foreach (var selection in Config.ColumnsFields)
                {
                    if (selection.SelectTextOnFocus)
                    {
                        s += $"\t\t\tselectOnFocusList.push(\"{Name.Text}{selection.InternalPath}\");\n";

                    }
                }
                // Delegated jQuery handler on body cells, so rows created after binding are
                // covered too.
                s += $"\t\t\t$(\"#tbl{Name.Text}\").on('mousedown', 'tbody > tr > td', function(e){{\n";
                // which 3 is the right button, whose default is suppressed; which 1 is the left
                // button.
                s += $"\t\t\tif(e.which == 3){{\n";
                s += $"\t\t\t\te.preventDefault();\n";
                s += $"\t\t\t}}\n";
                s += $"\t\t\telse if (e.which == 1)\n";
                s += $"\t\t\t{{\n";
                s += $"\t\t\t\te.preventDefault();\n";


                s += $"\t\t\t\tvar $this = $(this);\n";
                // Only one row keeps highlight: the class is removed table-wide before the clicked
                // cell's row receives it.
                s += $"\t\t\t\t$(\"#tbl{Name.Text} .highlight\").removeClass(\"highlight\");\n";
                s += $"\t\t\t\t$this.parent().addClass(\"highlight\");\n";

                s += $"\t\t\t\tif(selectOnFocusList.length>0){{\n";
                s += $"\t\t\t\t\tfor (var i = 0; i < selectOnFocusList.length; i++) {{\n";
                s += $"\t\t\t\t\t\tif(selectOnFocusList[i] == this.offsetParent.id){{\n";
                s += $"\t\t\t\t\t\t}}\n";
                s += $"\t\t\t\t\t}}\n";
                s += $"\t\t\t\t}}\n";

                s += $"\t\t\t\t\n";
                s += $"\t\t\t\t\n";
                s += $"\t\t\t\t$(\"#tbl{Name.Text} .highlightInput\").removeClass(\"highlightInput\");\n";
                s += $"\t\t\t\tif(selectOnFocusList.length>0){{\n";
                s += $"\t\t\t\t\tfor (var i = 0; i < selectOnFocusList.length; i++) {{\n";
                s += $"\t\t\t\t\t\tif(selectOnFocusList[i] == this.offsetParent.id){{\n";
                s += $"\t\t\t\t\t\t}}\n";
                s += $"\t\t\t\t\t}}\n";
                s += $"\t\t\t\t}}\n";
                s += $"\t\t\t}}\n";
                s += $"\t\t\t}});\n";
                // On mouseup over a cell input, the cell (the input's grandparent, via the
                // wrapping div) gets highlightInput, replacing any previous one.
                s += $"\t\t\t$(\"#tbl{Name.Text}\").on('mouseup', 'tbody > tr > td > div > input', function(e){{\n";
                s += $"\t\t\t\te.preventDefault();\n";

                s += $"\t\t\t\tvar $this = $(this);\n";
                s += $"\t\t\t\t$(\"#tbl{Name.Text} .highlightInput\").removeClass(\"highlightInput\");\n";
                s += $"\t\t\t\t$this.parent().parent().addClass(\"highlightInput\");\n";

                s += $"\t\t\t\tif(selectOnFocusList.length>0){{\n";
                s += $"\t\t\t\t\tfor (var i = 0; i < selectOnFocusList.length; i++) {{\n";
                s += $"\t\t\t\t\t\tif(selectOnFocusList[i] == this.offsetParent.id){{\n";
                // Text is selected only when the input's offsetParent id appears in
                // selectOnFocusList.
                s += $"\t\t\t\t\t\t\t$(this).select();\n";
                s += $"\t\t\t\t\t\t}}\n";
                s += $"\t\t\t\t\t}}\n";
                s += $"\t\t\t\t}}\n";

                s += $"\t\t\t}});\n";

                // on focusOut può capitare che un utente prema fuori dai field per fargli ritornare il valore del multiviewer. Se un campo è vuoto restituisce un errore.
                s += $"\t\t\t$(\"#tbl{Name.Text}\").on('blur', 'tbody > tr > td > div > input', function(e){{\n";
                // Leaving an input clears both row and input highlighting.
                s += $"\t\t\t\te.preventDefault();\n";


                s += $"\t\t\t\tvar $this = $(this);\n";
                s += $"\t\t\t\t$(\"#tbl{Name.Text} .highlightInput\").removeClass(\"highlightInput\");\n";
                s += $"\t\t\t\t$(\"#tbl{Name.Text} .highlight\").removeClass(\"highlight\");\n";
                s += $"\t\t\t\tif(selectOnFocusList.length>0){{\n";
                s += $"\t\t\t\t\tfor (var i = 0; i < selectOnFocusList.length; i++) {{\n";
                s += $"\t\t\t\t\t\tif(selectOnFocusList[i] == this.offsetParent.id){{\n";
                s += $"\t\t\t\t\t\t}}\n";
                s += $"\t\t\t\t\t}}\n";
                s += $"\t\t\t\t}}\n";

                s += $"\t\t\t}});\n";
                // Aggiunge l'espressione dipendente da un abilitazione
                if (Tooltip.LogicalExpr != null && ((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                {
                    // Tooltip script is added only when its logical expression depends on tags.
                    s += HTMLToolTipCode;
                }
                // Espressioni gestite da un entry Parameter
                if(Config.DataSource.StartsWith("#"))
                {
                    // Drops the leading "#" to get the screen tag name.
                    string stringScreenTag = Config.DataSource.Substring(1);
                    string functionName = "Epxr_" + Name.Text + "_ScreenTag";
                    // The call is emitted before the function declaration and relies on JavaScript
                    // hoisting of function declarations.
                    s += $"\t\t\t{functionName}();\n";
                    // The registered name joins the function name and the formatted tag with "$",
                    // then goes through ParentDocument.ParseAddExpressionTags before
                    // AddExpressionToList.
                    string completeName = functionName + "$" + FormatScreenTag(stringScreenTag); ;
                    l += $"\t\t\tfunction {functionName}() {{\n";
                    // Reload receives the tag resolved at runtime by GetTagFromScreenTag, with
                    // false as its second argument.
                    l += $"\t\t\t\t{Name.Text}.Reload(GetTagFromScreenTag('{FormatScreenTag(stringScreenTag)}'), false);";
                    l += $"\t\t\t}}\n";
                    l += $"\t\t\tAddExpressionToList('{ParentDocument.ParseAddExpressionTags(completeName)}');\n";
                    s += l;

                    // This adds to, rather than replaces, the earlier blur handler; jQuery runs
                    // both in binding order.
                    s += $"\t\t\t$(\"#tbl{Name.Text}\").on('blur', 'tbody > tr > td > div > input', function(e){{\n";
                    s += "\t\t\t\te.preventDefault();\n";
                    s += $"\t\t\t\t$(\"#tbl{Name.Text} .highlightInput\").removeClass(\"highlightInput\");\n";
                    s += "\t\t\t});\n";
                    // focusin bubbles, so highlightInput moves as soon as an input gains focus,
                    // including by keyboard, not only on mouseup.
                    s += $"\t\t\t$(\"#tbl{Name.Text}\").on('focusin', 'tbody > tr > td > div > input', function(e){{\n";
                    s += "\t\t\t\te.preventDefault();\n";
                    s += $"\t\t\t\tvar $this = $(this);\n";
                    s += $"\t\t\t\t$(\"#tbl{Name.Text} .highlightInput\").removeClass(\"highlightInput\");\n";
                    s += $"\t\t\t\t$this.parent().parent().addClass(\"highlightInput\");\n";
                    s += $"\t\t\t}});\n";
                }



                return s;

            }
        }
    }

    
}
