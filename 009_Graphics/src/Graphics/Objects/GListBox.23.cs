/*
 * Generates the browser-side JavaScript for a list box: it appends to the base class's script,
 * translates static option labels, and wires the selected-index and selected-text expressions to
 * tags. When an expression starts with '@' or '#' and resolves to a tag, the getter emits a reader
 * function registered through AddExpressionToList and a writer function that pushes the user's
 * choice back to the tag. When a selected index or text is a literal, it only sets an initial
 * selectedIndex. Tooltip, background and foreground dynamics are added last, and collected startup
 * calls run inside one document-ready block.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Resources;

using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;

namespace Graphics.Objects
{
  internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
  {
    public override string HTMLExpressions
    {
      get
      {
        SelectedExpressionMatcher matcher = new SelectedExpressionMatcher();
        string name = Name.Text;
        int optionIndex = 0;
        int itemIndex = 0;
        string js = base.HTMLExpressions;
        string languageJs = string.Empty;

        // A null expression is treated as empty, which leaves the selected text static or unset.
        matcher.selectedTextExpression = m_exprSelectedText.Expression != null ? m_exprSelectedText.Expression.Trim() : string.Empty;
        bool isSelectedTextEmpty = string.IsNullOrEmpty(matcher.selectedTextExpression);
        // Only expressions starting with '@' or '#' are dynamic; any other non-empty text is
        // matched literally against the items further down.
        bool bHasTextExpr = (isSelectedTextEmpty == false) && (matcher.selectedTextExpression.StartsWith('@') || matcher.selectedTextExpression.StartsWith('#'));

        string valueOfIndex = string.Empty;
        if(m_exprSelectedIndex.Expression != null)
          valueOfIndex = m_exprSelectedIndex.Expression.Trim();
        bool isNonDynamicIndexSelectedIndex = string.IsNullOrEmpty(valueOfIndex);
        bool bHasIndexExpr = (isNonDynamicIndexSelectedIndex == false) && (valueOfIndex.StartsWith('@') || valueOfIndex.StartsWith('#'));

        // The loop variable is unused, and items are read from _items by itemIndex, so _items must
        // hold at least as many entries as LBItems.
        foreach(GText listboxItemValue in LBItems)
        {
          string itemText = _items[itemIndex].Text.Expression;
          if(itemText.StartsWith("@"))
          {
            // GetHtmlExpressionTags receives optionIndex by ref, so any advance of the option
            // counter for this item happens inside that call.
            js += GetHtmlExpressionTags(itemText, name, ref optionIndex, bHasTextExpr);
          }
          else
          {
            // Static labels are collected into languageJs rather than appended to js, so they run
            // only inside the document-ready block at the end.
            if(Kernel.Helpers.LanguageHelper.IsLanguageEnabled && (string.IsNullOrEmpty(itemText) == false) && (itemText.StartsWith("#") == false))
              languageJs = languageJs + "\t\t\t\tdocument.getElementById('opt" + optionIndex.ToString() + name + "').firstChild.textContent = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(itemText, true);
            optionIndex++;
          }
          itemIndex++;
        }

        var strFunctionPropSelectionName = "Expr_" + name + "_ChangeSelectedIndex";
        var strFunctionPropTextName = "Expr_" + name + "_ChangeSelectedText";

        if(bHasIndexExpr)
        {
          if(TagManager.GetITag(m_exprSelectedIndex.Expression) != null)
          {
            string strExpression = "Expr_" + name + "_SelectedIndex";
            ParentDocument.Parse(m_exprSelectedIndex.Expression, out string ScriptTagValues, false, false).TrimEnd('\n');

            //Add function to select the index
            js = js + "\n\t\t\tfunction " + strExpression + "() \n\t\t\t{ \n\t\t\t\tvar listBox = document.getElementById('" + name + "'); \n";
            js = js + "\t\t\t\tvar index = parseInt(ScriptTagValues[GetKey('" + ScriptTagValues.TrimEnd('$') + "')]); \n";
            // Returning when the tag already matches the current selection avoids firing
            // SelectionChanged again for an unchanged value.
            js = js + "\t\t\t\tif (index == " + Name.Text + ".get_SelectedIndex()) return;\n";
            // Option 0 is an empty entry, so tag value 0 selects the first real option at position
            // 1.
            js += "\t\t\t\t++index; // Offset by one to compensate for empty entry\n";
            js += "\t\t\t\tif(listBox.length > index && index >= -1)\n";
            js += "\t\t\t\t\tlistBox[index].selected=true;\n";
            js += "\t\t\t\telse\n\t\t\t";
            js += "\t\tlistBox.selectedIndex = -1;";
            // After a tag-driven index change, the text writer runs so that a bound text tag
            // follows the new selection.
            if(bHasTextExpr)
              js = js + "\n\t\t\t\t" + strFunctionPropTextName + "();";
            js = js + "\n\t\t" + name + "_SelectionChanged(true);\n";
            js = js + "\n\t\t\t}\n\t\t\tAddExpressionToList('" + strExpression + "$" + ScriptTagValues.TrimEnd('$') + "'); \n";

            js = js + "\t\t\tfunction " + strFunctionPropSelectionName + "()\n";
            string[] wtagInfoArr = ScriptTagValues.TrimEnd('$').Split('$')[0].Split(';');
            // The first key of the parsed list is split on ';'. The first part names the tag, and a missing second
            // part is written as 0.
            js = js + "\t\t\t{\n\t\t\t\tWriteTag(\"" + (wtagInfoArr.Length == 0 ? "" : wtagInfoArr[0]) + "\"," + (wtagInfoArr.Length > 1 ? wtagInfoArr[1] : "0") + ",'" + name + "','SelectedIndex');";
            js += "\n\t\t\t}";
          }
          else
          {
            try
            {
              // Negative numbers are clamped to -1, meaning no selection, and a FormatException is
              // swallowed so that no selection line is emitted.
              int index = Convert.ToInt32(m_exprSelectedIndex.Expression) >= 0 ? Convert.ToInt32(m_exprSelectedIndex.Expression) : -1;
              js = js + "\n\t\t//" + name + " - Selected Index contains a number\n";
              js = js + "\t\t$(\"#" + name + "\").prop('selectedIndex', " + index + ")\n";
            }
            catch(FormatException)
            {
            }
          }
        }

        int nSelectedIndex = -1;
        // Sets the initial selection only for literal values, with the same offset for the empty
        // entry. For example, an index of "2" gives 3, and text matching _items[0] gives 1.
        if((isNonDynamicIndexSelectedIndex == false) && (bHasIndexExpr == false) && int.TryParse(valueOfIndex, out int val))
        {
          nSelectedIndex = val + 1;
        }
        else if((isSelectedTextEmpty == false) && (bHasTextExpr == false))
        {
          nSelectedIndex = _items.FindIndex(matcher.MatchesSelectedExpression);
          // When no item matches, the value stays -1 and the list box starts with nothing
          // selected.
          if(nSelectedIndex != -1)
            nSelectedIndex += 1;
        }
        js += $"\t\t\t{Name.Text}.listBox.selectedIndex = {nSelectedIndex};\n";

        if(bHasTextExpr)
        {
          string selectedTextTag = m_exprSelectedText.Expression;
          ITag tag = TagManager.GetITag(selectedTextTag);
          // The resolved tag name is used from here on, so the '#' check below tests the tag's own
          // name instead of the raw expression.
          if(tag != null)
            selectedTextTag = tag.Name.Value.ToString();

          ParentDocument.Parse(m_exprSelectedText.Expression, out string ScriptTagValuesText, false, false).TrimEnd('\n');
          string strExpressionSelectedText = "Expr_" + name + "_SelectedText";

          //Select the item matching the text
          js = js + "\n\t\t\tfunction " + strExpressionSelectedText + "() \n\t\t\t{ \n\t\t\t\tvar combo = document.getElementById('" + name + "');";
          if(selectedTextTag.StartsWith("#"))
          {
            // A '#' name marks a screen tag, which the generated script resolves to a real tag at
            // run time through GetTagFromScreenTag.
            string screenTag = FormatScreenTag(selectedTextTag.Substring(1));
            js = js + "\n\t\t\t\tvar text = GetTagFromScreenTag('" + screenTag + "');";
            js += "\n\t\t\t\ttext = ScriptTagValues[GetKey(text)];";
          }
          else
          {
            js = js + "\n\t\t\t\tvar text = ScriptTagValues[GetKey('" + ScriptTagValuesText.TrimEnd('$') + "')].toString();";
          }
          // Returning early when the selected item already shows the tag text stops the text and
          // index functions from re-triggering each other.
          js += "\n\t\t\t\tif(combo.selectedIndex >= 0) {";
          js += "\n\t\t\t\t\tlet item = combo[combo.selectedIndex];";
          js += "\n\t\t\t\t\tif(item != undefined) {";
          js += "\n\t\t\t\t\t\tif(item.text == text)";
          js += "\n\t\t\t\t\t\t\treturn;";
          js += "\n\t\t\t\t\t}";
          js += "\n\t\t\t\t}";
          js += "\n\t\t\t\tvar found = false; \n\t\t\t\tfor(var cont = 0; cont < combo.length; cont++)\n\t\t\t\t{ \n\t\t\t\t\tif(text == combo[cont].text)";
          js += "\n\t\t\t\t\t{\n\t\t\t\t\t\tfound = true;\n\t\t\t\t\t\tcombo[cont].selected=true; \n\t\t\t\t\t\tbreak;";
          // When no option text equals the tag value, the selection is cleared instead of keeping
          // a stale item.
          js += "\n\t\t\t\t\t}\n\t\t\t\t} \n\t\t\t\tif(!found)\n\t\t\t\t\tcombo.selectedIndex = -1;";
          // When the index is also tag-bound, the index writer is called so that the index tag
          // stays consistent with the text-driven selection.
          if(bHasIndexExpr && TagManager.GetITag(m_exprSelectedIndex.Expression) != null)
            js = js + "\n\t\t\t\t" + strFunctionPropSelectionName + "()";
          js = js + "\n\t\t" + name + "_SelectionChanged(true);\n";
          js = js + "\n\t\t\t}\n\t\t\tAddExpressionToList('" + strExpressionSelectedText + "$" + ScriptTagValuesText.TrimEnd('$') + "');\n";

          //Add function for text change
          js = js + "\t\t\tfunction " + strFunctionPropTextName + "()\n";
          js = js + "\t\t\t{\n\t\t\t\tvar combo = document.getElementById('" + name + "');\n\t\t\t\tvar text = \"\";\n";
          js += "\t\t\t\tif(combo.selectedIndex >= 0)\n\t\t\t\t\ttext = combo[combo.selectedIndex].text;\n";
          // Same key split as the index writer: for parsed keys "T1;5$T2;0$", the first key "T1;5"
          // splits into "T1" and "5", giving DirectWriteTag("T1",5,text).
          string[] strArrVarSelectedText = ScriptTagValuesText.TrimEnd('$').Split('$')[0].Split(';');
          if(selectedTextTag.StartsWith('#'))
          {
            string screenTag = FormatScreenTag(selectedTextTag.Substring(1));
            js = js + "\n\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + name + "', 'Value');\n";
          }
          else
          {
            js = js + "\t\t\t\tDirectWriteTag(\"" + (strArrVarSelectedText.Length == 0 ? "" : strArrVarSelectedText[0]) + "\"," + (strArrVarSelectedText.Length > 1 ? strArrVarSelectedText[1] : "0") + ",text.toString());";
          }
          js += "\n\t\t\t}\n";
        }

        if(Tooltip.LogicalExpr != null)
        {
          // A tag-bound tooltip gets its own script from HTMLToolTipCode, while a plain tooltip is
          // only translated when languages are enabled.
          if(Tooltip.LogicalExpr.HasTagExpression)
          {
            js += HTMLToolTipCode;
          }
          else if(Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
          {
            if(string.IsNullOrEmpty(Tooltip.Expression) == false)
              languageJs = languageJs + "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
          }
        }

        List<string> expressions = new List<string>();
        // The expressions list gathers the names of functions that must be called at page load,
        // and both background and foreground append to it.
        js += Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref expressions, null, false, "", "", "", "");

        List<string> symbols = new List<string>();
        // These ids follow the same opt{index}{name} pattern used for option elements above, so
        // the foreground color is also applied to each option.
        for(int i = 0; i < LBItems.Count; i++)
          symbols.Add("opt" + i + Name.Text);

        js += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref expressions, symbols, false, "", "", "", "");

        // The ready block is written only when there are startup calls or translations to run.
        if((expressions.Count > 0) || (string.IsNullOrEmpty(languageJs) == false))
        {
          js += "\n\t\t\t$(document).ready(function() {\n";
          if(string.IsNullOrEmpty(languageJs) == false)
            js += languageJs;
          foreach(string expression in expressions)
            js = js + "\t\t\t" + expression + "();\n";
          js += "\t\t\t});\n";
        }

        return js;
      }
    }

  }
}
