using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        [AttributeDisplayName("DisplayName_ItemList")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_ItemList")]
        [AttributeTooltip("PropertyGrid_Config_Items")]
        [OrderCategory(1)]
        public GItemList ItemsList
        {
            get
            {
                return this.itemsList;
            }
            set
            {
                this.itemsList = value;
            }
        }

        /// <summary>
        /// Item selecionado no combo
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_SelectedIndex")]
        [AttributeDisplayName("DisplayName_SelectedIndex")]
        [AttributeTooltip("PropertyGrid_Config_SelectedIndex")]
        [OrderCategory(2)]
        public GExpr SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                this.selectedIndex = value;
            }
        }

#if false // repeat of GComboBox.7.2.cs
        /// <summary>
        /// Texto selecionado no combo
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_SelectedText")]
        [AttributeDisplayName("DisplayName_SelectedText")]
        [AttributeTooltip("PropertyGrid_Config_SelectedText")]
        [OrderCategory(3)]
        public GExpr SelectedText
        {
            get
            {
                return selectedText;
            }
            set
            {
                this.selectedText = value;
            }
        }
#endif

        /// <summary>
        /// Obtém o código HTML a ser executado quando screenTag altera
        /// </summary>
        public override string HTMLScreenTagChanged
        {
            get
            {
                string eventsCode = "";

                int index = 0;

                int i = 0;

                bool hasScreenTag = false;

                eventsCode += "\t\t\tvar comboName;\n";
                eventsCode += "\t\t\tvar optIndex;\n";

                // Only items whose expression starts with "#" add a branch. "@" items go through
                // BuildTagScript, which receives index by reference, and plain text items just
                // advance index.
                foreach(var it in CBItems)
                {
                    string expr = comboItems[i].Text.Expression;

                    if(expr.StartsWith("@"))
                    {
                        BuildTagScript(expr, Name.Text, ref index, false);
                    }
                    else if(expr.StartsWith("#"))
                    {
                        string screenTag = expr.Substring(1);

                        // Branches are chained with else, so a screen tag selects a single combo
                        // option. optIndex is the item position i, so "#Sel" as the third item
                        // gives optIndex '2'.
                        eventsCode += "\t\t\t" + (hasScreenTag ? "else " : "") + $"if(screenTag == '{screenTag}') {{\n";
                        eventsCode += "\t\t\t\tcomboName = '" + Name.Text + "';\n";
                        eventsCode += "\t\t\t\toptIndex = '" + i.ToString() + "';\n";
                        eventsCode += "\t\t\t}\n";

                        hasScreenTag = true;
                        index++;
                    }
                    else
                    {
                        index++;
                    }

                    i++;
                }

                // With no screen-tag item, no handler code is produced at all.
                if (!hasScreenTag)
                    return "";

                eventsCode += "\t\t\tvar optCombo = document.getElementById('opt' + optIndex + comboName);\t\n";
                eventsCode += "\t\t\tvar combo = document.getElementById(comboName);\n";
                // The option with id 'opt' + optIndex + comboName marks where generated options
                // go. When it is absent, index is -1 and inserts start at position 0.
                eventsCode += "\t\t\tvar index = optCombo !== undefined && optCombo !== null ? optCombo.index : -1;\n";
                // A value wrapped in single quotes, such as 'Auto', is added as the literal option
                // Auto right after the marker option instead of being resolved as a tag list.
                eventsCode += "\t\t\tvar isConstant = tag.length > 1 && tag[0] == \"'\" &&  tag[tag.length-1] == \"'\";\n";
                eventsCode += "\t\t\tif(isConstant) {\n";
                eventsCode += "\t\t\t\tvar newOption = document.createElement('option');\n";
                eventsCode += "\t\t\t\tnewOption.text = tag.substring(1, tag.length - 1);\n";
                eventsCode += "\t\t\t\tcombo.add(newOption, index + 1);\n";
                eventsCode += "\t\t\t} else {\n";
                eventsCode += "\t\t\t\tvar tagName = tag.toUpperCase();\n";
                eventsCode += "\t\t\t\tvar tags = GetITagsNames(tagName);\n";
                eventsCode += "\t\t\t\tvar selIndex = combo.selectedIndex;\n";
                eventsCode += "\t\t\t\tvar needSelect = false;\n";
                // Walks backwards so that removing an option does not shift the ones still to be
                // checked. Only options from an earlier refill of this item, found by their id
                // prefix, are dropped, together with their refresh expression.
                eventsCode += "\t\t\t\tfor(var i=combo.options.length-1;i>=0;i--) {\n";
                eventsCode += "\t\t\t\t\tvar opt = combo.options[i];\n";
                eventsCode += "\t\t\t\t\tif(opt.id.startsWith('opt' + optIndex + comboName + '_')) {\n";
                eventsCode += "\t\t\t\t\t\tcombo.remove(i);\n";
                eventsCode += "\t\t\t\t\t\tRemoveExpressionToList('Expr_opt' + optIndex + comboName + '_items');\n";
                eventsCode += "\t\t\t\t\t\tif(selIndex == i)\n";
                eventsCode += "\t\t\t\t\t\t\tneedSelect = true;\n";
                eventsCode += "\t\t\t\t\t}\n";
                eventsCode += "\t\t\t\t}\n";
                eventsCode += "\t\t\t\tfor (var i=0;i<tags.length;i++) {\n";
                eventsCode += "\t\t\t\t\tvar tagValue = ScriptTagValues[GetKey(tags[i].toUpperCase() + ';0')]\n";
                eventsCode += "\t\t\t\t\tvar newOption = document.createElement('option');\n";
                // Ids continue from the marker position. With the marker at 1, the first tag gets
                // id suffix _1 and lands at position 2.
                eventsCode += "\t\t\t\t\tnewOption.id = 'opt' + optIndex + comboName + '_' + index;\n";
                eventsCode += "\t\t\t\t\tnewOption.tag = tags[i];\n";
                eventsCode += "\t\t\t\t\tnewOption.text = tagValue;\n";
                eventsCode += "\t\t\t\t\tcombo.add(newOption, index + 1);\n";
                eventsCode += "\t\t\t\t\tAddExpressionToList('Expr_opt' + + optIndex + comboName + '_items' + tagValueSeparator + newOption.id + '$' + tags[i], true);\n";
                // The selection is restored only when a removed option was selected and a new
                // option fills the same position.
                eventsCode += "\t\t\t\t\tif(needSelect && selIndex == index+1)\n";
                eventsCode += "\t\t\t\t\t\tcombo.selectedIndex = index+1;\n";
                eventsCode += "\t\t\t\t\tindex++;\n";
                eventsCode += "\t\t\t\t}\n";
                eventsCode += "\t\t\t}\n";

                return eventsCode;
            }
        }

        public override string HTMLScreenTagExpressions
        {
            get
            {
                string scriptCode = "";

                var index = 0;

                foreach (var it in CBItems)
                {
                    string expr = it.Text.Expr;

                    if (!expr.StartsWith("#"))
                    {
                        index++;
                        continue;
                    }

                    // index counts every item, so this name matches the 'Expr_opt' + optIndex +
                    // comboName + '_items' name registered by the screen-tag handler.
                    scriptCode += "\t\tfunction Expr_opt" + index.ToString() + Name.Text + "_items(id){\n";
                    scriptCode += "\t\t\tvar opt = document.getElementById(id);\n";
                    // Only options created by the refill carry a tag property, and the rest are
                    // left untouched.
                    scriptCode += "\t\t\tif(opt !== undefined && opt.tag !== undefined) {\n";
                    scriptCode += "\t\t\t\tvar tagValue = ScriptTagValues[GetKey(opt.tag.toUpperCase() + ';0')];\n";
                    scriptCode += "\t\t\t\topt.text = tagValue;\n";
                    scriptCode += "\t\t\t}\n";
                    scriptCode += "\t\t}\n";

                    index++;
                }

                // The load handler is added only when at least one refresh function exists. It
                // replays InitialScreenTagDic through ScreenTagChanged so lists are filled from
                // the initial screen-tag values.
                if (!string.IsNullOrEmpty(scriptCode))
                {
                    scriptCode += "\t\t$(document).ready(function() {\n";
                    scriptCode += "\t\t\tif(InitialScreenTagDic !== undefined)\n";
                    scriptCode += "\t\t\t\tfor (const [key, value] of Object.entries(InitialScreenTagDic))\n";
                    scriptCode += "\t\t\t\t\tScreenTagChanged(key, value);\n";
                    scriptCode += "\t\t});\n";
                }

                return scriptCode;
            }
        }

        public override string HTMLReloadCode
        {
            get
            {
                // Dynamic-reload statements are appended after the base reload code, and only when
                // dynamicReload is set.
                string scriptCode = base.HTMLReloadCode;

                if (dynamicReload)
                {
                    // The order is fixed: isReloading is set, toggleOption(true) runs on every id
                    // in optionIds, then ReloadDynamic, then toggleOption(false) on the same ids,
                    // and finally isReloading is cleared.
                    scriptCode += "\t\t\t\t" + Name.Text + ".isReloading = true;\n";

                    foreach (var i in optionIds)
                    {
                        scriptCode += "\t\t\t\tjQuery(" + i + ").toggleOption(true);\n";
                    }

                    scriptCode += "\t\t\t\t" + Name.Text + ".ReloadDynamic(\"" + Name.Text + "\");\n";

                    foreach (var i in optionIds)
                    {
                        scriptCode += "\t\t\t\tjQuery(" + i + ").toggleOption(false);\n";
                    }

                    scriptCode += "\t\t\t\t" + Name.Text + ".isReloading = false;\n";
                }

                return scriptCode;
            }
        }
    }
}
