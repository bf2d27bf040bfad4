/*
 * Generates the client-side JavaScript that keeps a combobox's options in step with screen tags,
 * alongside its property-grid item list and default index. Items whose expression starts with "#"
 * name a tag. HTMLScreenTagChanged emits one branch per such tag that picks the combo and option
 * slot, followed by a block that replaces the options under that slot with the tag's current names
 * and values. HTMLScreenTagExpressions emits the Expr_opt…_items refresh functions that those
 * options register with. HTMLReloadCode wraps ReloadDynamic for comboboxes with dynamic items.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyGridEditors;
using Graphics.Managers;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// The combobox object
    /// </summary>
    public partial class GComboBox : AbstractGObjectWithActionRotatable, System.ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// A pass-through to the itemsList field; the setter stores the given reference without a
        /// null check.
        /// </summary>
        [AttributeCategory("Category_Configuration"), AttributeTooltip("PropertyGrid_Config_Items"), AttributeDisplayName("DisplayName_ItemList")]
        [OrderCategory(1), AttributeDescription("Description_ItemList")]
        public GItemList ItemsList
        {
            get => itemsList;
            set
            {
                itemsList = value;
            }
        }

		/// <summary>
		/// The index of the default item
		/// </summary>
		[AttributeCategory("Category_Configuration"), AttributeDescription("Description_SelectedIndex"), AttributeDisplayName("DisplayName_SelectedIndex"), AttributeTooltip("PropertyGrid_Config_SelectedIndex")]
		[OrderCategory(2)]
		public GExpr SelectedIndex
        {
            get => selectedIndex;
            set
            {
                selectedIndex = value;
            }
        }

        /// <summary>
        /// Script that updates the combobox options when a screen tag changes
        /// </summary>
        /// <value>Script code</value>
        public override string HTMLScreenTagChanged
        {
            get
            {
                var html = "";
                var optionIndex = 0;
                var index = 0;
                var hasTags = false;
                html += "\t\t\tvar comboName;\n";
                html += "\t\t\tvar optIndex;\n";
                // index counts CBItems, but each expression is read from comboItems at the same
                // position, so comboItems must hold at least as many entries.
                foreach (var item in CBItems)
                {
                    var expr = comboItems[index].Text.Expression;
                    if (expr.StartsWith("@"))
                    {
                        // Expressions starting with "@" go to BuildOptionsScript, which receives
                        // optionIndex by reference.
                        BuildOptionsScript(expr, Name.Text, ref optionIndex, false);
                    }
                    else if (expr.StartsWith("#"))
                    {
                        var tag = expr.Substring(1);
                        // The branches are chained with else, so only the first tag equal to
                        // screenTag sets comboName and optIndex. For example, items "#Motor",
                        // "Text", "#Pump" on combo cb1 give if(screenTag == 'Motor') with optIndex
                        // '0', then else if(screenTag == 'Pump') with optIndex '2'.
                        html += "\t\t\t" + (hasTags ? "else " : "") + "if(screenTag == '" + tag + "') {\n";
                        html += "\t\t\t\tcomboName = '" + Name.Text + "';\n";
                        // optIndex is the item's list position, written as a quoted string, so
                        // 'opt' + optIndex + comboName becomes, for example, 'opt2cb1'.
                        html += "\t\t\t\toptIndex = '" + index + "';\n";
                        html += "\t\t\t}\n";
                        hasTags = true;
                        optionIndex++;
                    }
                    else
                    {
                        optionIndex++;
                    }
                    index++;
                }

                // Without any "#" item nothing is emitted, even when "@" items exist, because the
                // block below needs comboName and optIndex to be set.
                if (!hasTags) return "";

                html += "\t\t\tvar optCombo = document.getElementById('opt' + optIndex + comboName);\t\n";
                html += "\t\t\tvar combo = document.getElementById(comboName);\n";
                // index falls back to -1 when no anchor option exists, so inserted options start
                // at position 0.
                html += "\t\t\tvar index = optCombo !== undefined && optCombo !== null ? optCombo.index : -1;\n";
                // A tag wrapped in single quotes, such as 'Idle', is a literal: a single option
                // with the text Idle is inserted right after the anchor.
                html += "\t\t\tvar isConstant = tag.length > 1 && tag[0] == \"'\" &&  tag[tag.length-1] == \"'\";\n";
                html += "\t\t\tif(isConstant) {\n";
                html += "\t\t\t\tvar newOption = document.createElement('option');\n";
                html += "\t\t\t\tnewOption.text = tag.substring(1, tag.length - 1);\n";
                html += "\t\t\t\tcombo.add(newOption, index + 1);\n";
                html += "\t\t\t} else {\n";
                html += "\t\t\t\tvar tagName = tag.toUpperCase();\n";
                html += "\t\t\t\tvar tags = GetITagsNames(tagName);\n";
                html += "\t\t\t\tvar selIndex = combo.selectedIndex;\n";
                html += "\t\t\t\tvar needSelect = false;\n";
                // Removes this slot's earlier options by their id prefix. Iterating backwards
                // keeps the unvisited indices valid during removal, and needSelect records whether
                // the selected option was removed.
                html += "\t\t\t\tfor(var i=combo.options.length-1;i>=0;i--) {\n";
                html += "\t\t\t\t\tvar opt = combo.options[i];\n";
                html += "\t\t\t\t\tif(opt.id.startsWith('opt' + optIndex + comboName + '_')) {\n";
                html += "\t\t\t\t\t\tcombo.remove(i);\n";
                html += "\t\t\t\t\t\tRemoveExpressionToList('Expr_opt' + optIndex + comboName + '_items');\n";
                html += "\t\t\t\t\t\tif(selIndex == i)\n";
                html += "\t\t\t\t\t\t\tneedSelect = true;\n";
                html += "\t\t\t\t\t}\n";
                html += "\t\t\t\t}\n";
                html += "\t\t\t\tfor (var i=0;i<tags.length;i++) {\n";
                html += "\t\t\t\t\tvar tagValue = ScriptTagValues[GetKey(tags[i].toUpperCase() + ';0')]\n";
                html += "\t\t\t\t\tvar newOption = document.createElement('option');\n";
                // Each new option gets the slot-prefixed id and keeps its tag name for later
                // refreshes. It takes the tag's value as its text and is registered with the
                // slot's Expr_opt…_items function.
                html += "\t\t\t\t\tnewOption.id = 'opt' + optIndex + comboName + '_' + index;\n";
                html += "\t\t\t\t\tnewOption.tag = tags[i];\n";
                html += "\t\t\t\t\tnewOption.text = tagValue;\n";
                html += "\t\t\t\t\tcombo.add(newOption, index + 1);\n";
                html += "\t\t\t\t\tAddExpressionToList('Expr_opt' + + optIndex + comboName + '_items' + tagValueSeparator + newOption.id + '$' + tags[i], true);\n";
                // Restores the selection at the same position when the previously selected option
                // was among those removed.
                html += "\t\t\t\t\tif(needSelect && selIndex == index+1)\n";
                html += "\t\t\t\t\t\tcombo.selectedIndex = index+1;\n";
                html += "\t\t\t\t\tindex++;\n";
                html += "\t\t\t\t}\n";
                html += "\t\t\t}\n";
                return html;
            }
        }

        /// <summary>
        /// HTML Event
        /// </summary>
        /// <value>Script code</value>
        public override string HTMLScreenTagExpressions
        {
            get
            {
                // declaração de cada uma das funções dinâmicas das opções

                var html = "";
                // i counts every item, so each function suffix matches the position-based optIndex
                // that HTMLScreenTagChanged emits.
                var i = 0;
                foreach (var item in CBItems)
                {
                    var expr = item.Text.Expr;
                    if (expr.StartsWith("#"))
                    {
                        // Emits a refresh function for one option element. It finds the option by
                        // id and rereads the value of the tag stored on it.
                        html += "\t\tfunction Expr_opt" + i + Name.Text + "_items(id){\n";
                        html += "\t\t\tvar opt = document.getElementById(id);\n";
                        html += "\t\t\tif(opt !== undefined && opt.tag !== undefined) {\n";
                        html += "\t\t\t\tvar tagValue = ScriptTagValues[GetKey(opt.tag.toUpperCase() + ';0')];\n";
                        html += "\t\t\t\topt.text = tagValue;\n";
                        html += "\t\t\t}\n";
                        html += "\t\t}\n";

                    }
                    i++;
                }

                // Returns empty when no item is tag-driven, so the ready handler is added only for
                // comboboxes that have tag items.
                if (string.IsNullOrEmpty(html)) return html;
                // On page load, each entry of InitialScreenTagDic is replayed through
                // ScreenTagChanged so tag options are filled before any change arrives.
                html += "\t\t$(document).ready(function() {\n";
                html += "\t\t\tif(InitialScreenTagDic !== undefined)\n";
                html += "\t\t\t\tfor (const [key, value] of Object.entries(InitialScreenTagDic))\n";
                html += "\t\t\t\t\tScreenTagChanged(key, value);\n";
                html += "\t\t});\n";
                return html;
            }
        }

        public override string HTMLReloadCode
        {
            get
            {
                var html = base.HTMLReloadCode;
                // Comboboxes without dynamic items keep the base reload code unchanged.
                if (!hasDynamicItems) return html;

                // isReloading is set before ReloadDynamic and cleared after it. Each itemStrings
                // selector is toggled with true before the call and with false after it, so the
                // reload runs between the two passes.
                html += "\t\t\t\t" + Name.Text + ".isReloading = true;\n";
                foreach (var xy in itemStrings)
                {
                    html += "\t\t\t\tjQuery(" + xy + ").toggleOption(true);\n";

                }
                html += "\t\t\t\t" + Name.Text +
                        ".ReloadDynamic(\"" + Name.Text + "\");\n";
                foreach (var xy in itemStrings)
                {
                    html += "\t\t\t\tjQuery(" + xy + ").toggleOption(false);\n";

                }
                html += "\t\t\t\t" + Name.Text + ".isReloading = false;\n";


                return html;
            }
        }
    }
}
