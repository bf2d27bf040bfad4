/*
 * Builds the client-side JavaScript that drives a jQuery UI tab control: per-tab visibility and
 * enable functions, a selection handler that lazily loads each tab's page, initial disabling and
 * hiding, hotkeys, and optional scrollbar suppression. Every tab is addressed by its position in
 * TabConfig.ColumnsFields and by the id at the same position in itemIds, so both lists must stay
 * aligned and itemIds must hold at least as many entries. The getter also rebuilds childNames and
 * records ids in the shared UsedItems map, which a nested tab control reads to learn which outer
 * tab holds it.
 */
using ConfigSuite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ConfigSuite.RuntimeTypeControl;
using Kernel;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_GTab")]
    [DataContract(Namespace = "Graphics.Objects", Name = "GTab")]
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        public override string HTMLLogics
        {
            get
            {
                // Web-relative prefix placed in front of every tab page URL built below.
                string a = ParentDocument.WebRelativePath;
                // Rebuilt on each read, so childNames reflects only the paths of the current tabs.
                childNames = new List<string>();
                string b = Name.Text;

                // A scroll flag that is on allows overflow ("auto"), and one that is off
                // suppresses it ("hidden"); these values are used only by the scroll-hiding script
                // near the end.
                string eScroll1 = HorizontalScroll.Value ? "auto" : "hidden";
                string eScroll2 = VerticalScroll.Value ? "auto" : "hidden";

                // Funções das expressões de visibilidade e de habilitação das abas
                int tag = 0;
                // Collects the generated expression functions, which are appended after the main
                // script in the return value.
                string showJs = "";
                foreach (GTabItem tabItem in TabConfig.ColumnsFields)
                {
                    // An enable expression gets a runtime function only when it contains "@"; a
                    // constant such as "false" is applied once when the tabs are created instead.
                    bool containsFilter = tabItem.IsEnabled.Expression != null && tabItem.IsEnabled.Expression.Contains("@");

                    if (tabItem.IsVisible.Expression != null)
                    {
                        string innerIsShow = "";
                        // Parse returns the JavaScript form of the expression and, through the out
                        // value, what it depends on; an empty dependency string means no function
                        // is generated for this tab.
                        string diff = ParentDocument.Parse(tabItem.IsVisible.Expression, out innerIsShow, false, false).TrimEnd('\n');
                        if (innerIsShow != "")
                        {
                            string expShow = "Expr_" + b + itemIds[tag] + "_Visible";
                            string expFirstTimeShow = "firstTime" + b + itemIds[tag] + "_Visible";
                            showJs = showJs + "\t\t\tvar " + expFirstTimeShow + " = true;\n";
                            showJs = showJs + "\t\t\tfunction " + expShow + "()\n\t\t\t{\n";
                            string compleExprisShow = expShow + "$" + innerIsShow;
                            // The value is upper-cased as text, so a result of false, "false" or 0
                            // hides the tab, and any other value, such as 1 or "yes", shows it.
                            diff = "(" + diff + ").toString().toUpperCase()";
                            showJs = showJs + "\t\t\t\tif(" + diff + " == 'FALSE' || " + diff + " == '0'){\n";
                            showJs = showJs + "\t\t\t\t\t" + b + ".SetVisibilityTag(" + tag.ToString() + ",false," + expFirstTimeShow + ");\n";
                            showJs = showJs + "\t\t\t\t}else{\n";
                            showJs = showJs + "\t\t\t\t\t" + b + ".SetVisibilityTag(" + tag.ToString() + ",true," + expFirstTimeShow + ");\n";
                            showJs = showJs + "\t\t\t\t}\n";
                            showJs = showJs + "\t\t\t\t" + expFirstTimeShow + " = false;\n";
                            // The name plus "$" plus the dependencies is registered, so the page
                            // can call this function when those inputs change.
                            showJs = showJs + "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(compleExprisShow) + "');\n";
                        }
                    }

                    if (containsFilter)
                    {
                        string enableJs = "";
                        string innerIsEnebled = "";
                        string expEnable = "Expr_" + b + itemIds[tag] + "_Enabled";
                        string expFirstTimeEnable = "firstTime" + b + itemIds[tag] + "_Enabled";
                        enableJs = enableJs + "\t\t\tvar " + expFirstTimeEnable + " = true;\n";
                        enableJs = enableJs + "\t\t\tfunction " + expEnable + "()\n\t\t\t{\n";
                        string diff = ParentDocument.Parse(tabItem.IsEnabled.Expression, out innerIsEnebled, false, false).TrimEnd('\n');
                        if (innerIsEnebled != "")
                        {
                            string compleExprisEnable = expEnable + "$" + innerIsEnebled;
                            diff = "(" + diff + ").toString().toUpperCase()";
                            enableJs = enableJs + "\t\t\t\tif(" + diff + " == 'FALSE' || " + diff + " == '0'){\n";
                            enableJs = enableJs + "\t\t\t\t\t" + b + ".SetIsEnabledTag(" + tag.ToString() + ",false," + expFirstTimeEnable + ");\n";
                            enableJs = enableJs + "\t\t\t\t}else{\n";
                            enableJs = enableJs + "\t\t\t\t\t" + b + ".SetIsEnabledTag(" + tag.ToString() + ",true," + expFirstTimeEnable + ");\n";
                            enableJs = enableJs + "\t\t\t\t}\n";
                            enableJs = enableJs + "\t\t\t\t" + expFirstTimeEnable + " = false;\n";
                            enableJs = enableJs + "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(compleExprisEnable) + "');\n";
                            // Enable code is added only when its expression has dependencies;
                            // otherwise the function opened above is discarded.
                            showJs = showJs + enableJs;
                        }
                    }
                    // The position counter advances for every item, so the index passed to
                    // SetVisibilityTag and SetIsEnabledTag matches the tab's position.
                    tag++;
                }

                // Before jQuery UI switches tabs, the index of the new tab is passed to the
                // SelectionChange function defined further down.
                string jsAll = "\n\t\t$(\"#" + b + "\").on(\"tabsbeforeactivate\", function(event, ui) {\n";
                jsAll = jsAll + "\t\tvar index = ui.newTab.index();\n";
                jsAll = jsAll + "\t\t" + b + "SelectionChange(event, index);\n\t\t});\n";

                string itemOffset = b + "ItemOffset";
                jsAll = jsAll + "\t\tvar " + itemOffset + " = 10;\n";
                if (TabConfig.ColumnsFields.Count > 0)
                {
                    jsAll = jsAll + "\t\tvar defaultTabItem = $('#link" + b + itemIds[0] + "')\n";
                    jsAll = jsAll + "\t\tif(defaultTabItem.length > 0)\n";
                    // The offset becomes the bottom edge of the first tab link plus 2 pixels. For
                    // example, a link 30 high at top 4 gives 36; without a first tab it stays 10.
                    jsAll = jsAll + "\t\t\t" + itemOffset + " = defaultTabItem[0].offsetHeight + defaultTabItem[0].offsetTop + 2;\n";
                }

                // Função de troca de aba
                jsAll = jsAll + "\t\tfunction " + b + "SelectionChange(event, index) {\n";
                jsAll = jsAll + "\t\t\tlet tabs = document.querySelectorAll(\"#" + b + " li\");\n";
                // The selected tab's background is kept, and the unselected background is taken
                // from tab 1 when tab 0 is selected and more than one tab exists, otherwise from
                // tab 0.
                jsAll = jsAll + "\t\t\tlet selectedBackground = tabs[" + b + "SelectedIndex].style.background;\n";
                jsAll = jsAll + "\t\t\tlet background = tabs[" + b + "SelectedIndex == 0 && tabs.length > 1 ? 1 : 0].style.background;\n";
                jsAll = jsAll + "\t\t\t" + b + "SelectedIndex = index;\n";
                jsAll = jsAll + "\t\t\ttabs.forEach(tab => tab.style.background = background);\n";
                jsAll = jsAll + "\t\t\ttabs[" + b + "SelectedIndex].style.background = selectedBackground;\n";

                // Every tab's content is emptied before the chosen tab is loaded, so only one tab
                // page is in the DOM at a time.
                for (int j = 0; j < itemIds.Count; j++)
                {
                    jsAll = jsAll + "\t\t\t$('#" + b + itemIds[j] + "').html(\"\");\n";
                }

                int index = 0;
                bool first = true;
                foreach (GTabItem tabItem2 in TabConfig.ColumnsFields)
                {
                    // "else" is prefixed only after an item has been newly registered in
                    // UsedItems; otherwise the next test starts a fresh if. The indices differ, so
                    // at most one branch runs either way.
                    jsAll = jsAll + "\t\t\t" + (first ? "" : "else ") + "if (index === " + index.ToString() + ") {\n";
                    // Backslashes in the item path become slashes. A path "A\B" loads prefix +
                    // "A/B__tab__.html".
                    jsAll = jsAll + "\t\t\t\t$('#" + b + itemIds[index] + "').load(\"" + a + tabItem2.Path.Replace(@"\", "/") + "__tab__.html\");\n";
                    jsAll = jsAll + "\t\t\t\t$('#" + b + itemIds[index] + "')[0].style.cssText = \"position:absolute; margin:4px; z-index:-6;\";\n";
                    jsAll = jsAll + "\t\t\t}\n";
                    // The first control to register an id keeps it, stored as "index.name", for
                    // example "2.Tabs1".
                    if (!UsedItems.ContainsKey(itemIds[index]))
                    {
                        UsedItems.Add(itemIds[index], index.ToString() + "." + b);
                        first = false;
                    }
                    index++;
                }
                jsAll = jsAll + "\t\t}\n";

                // Criação das abas com os ocultamentos e desabilitações iniciais
                jsAll = jsAll + "\t\t$(\"#" + b + "\").on(\"tabscreate\", function( event, ui ) {});\n";
                jsAll = jsAll + "\t\t$(\"#" + b + "\").tabs({\n";
                jsAll = jsAll + "\t\t\tcreate: function(event, ui)\n\t\t\t{";
                index = 0;
                foreach (GTabItem tabItem3 in TabConfig.ColumnsFields)
                {
                    // Only the literal text "false" disables or hides a tab at creation; tabs with
                    // dynamic expressions rely on the generated functions.
                    if (tabItem3.IsEnabled.Expression == "false")
                    {
                        jsAll = jsAll + "$(\"#" + b + "\").tabs(\"disable\"," + index.ToString() + ");\n";
                    }
                    if (tabItem3.IsVisible.Expression == "false")
                    {
                        jsAll = jsAll + "\t\t\t\t$(\"#link" + b + itemIds[index] + "\").hide();\n";
                        jsAll = jsAll + "\t\t\t\t$(\"#" + b + itemIds[index] + "\").hide();\n";
                    }
                    index++;
                }
                // The create callback ends by calling preventDefault on the creation event.
                jsAll = jsAll + "event.preventDefault();}\n\t\t});\n";

                jsAll = jsAll + "\t\tvar options" + b + " = $('#" + b + "').tabs( 'option' );\n";
                // Active and disabled tabs are read from fields on the client object named after
                // this control and then reapplied as widget options.
                jsAll = jsAll + "\t\toptions" + b + ".active = " + b + ".active;\n";
                jsAll = jsAll + "\t\toptions" + b + ".disabled = " + b + ".disabledTabs;\n";
                jsAll = jsAll + "\t\t$(\"#" + b + "\").tabs(options" + b + ");\n";

                // Teclas de atalho e carga da primeira aba
                index = 0;
                first = true;
                Dictionary<int, GHotKeys> hotKeysDictionary = new Dictionary<int, GHotKeys>();
                foreach (GTabItem iTab_1 in TabConfig.ColumnsFields)
                {
                    if ((iTab_1.HotKey != null) && (!String.IsNullOrEmpty(iTab_1.HotKey.HKKey)))
                    {
                        hotKeysDictionary.Add(index, iTab_1.HotKey);
                    }
                    childNames.Add(iTab_1.Path);
                    if (first)
                    {
                        // Only the first tab is preloaded. The search checks whether its id was
                        // registered under another control's name.
                        bool activeFound = false;
                        foreach (string key in UsedItems.Keys)
                        {
                            if (key.Equals(itemIds[index]))
                            {
                                string parent;
                                UsedItems.TryGetValue(key, out parent);
                                // The stored value is split at the first dot. "2.Outer" yields
                                // parentIndex 2 and parent "Outer".
                                int parentIndex = int.Parse(parent.Substring(0, parent.IndexOf(".")));
                                parent = parent.Substring(parent.IndexOf(".") + 1);
                                // When another control registered the id, this control sits inside
                                // that control's tab. If that tab is active, the selection handler
                                // runs after 20 ms; otherwise the page is loaded directly.
                                if (parent != b)
                                {
                                    jsAll = jsAll + "\t\tvar active = $('#" + parent + "').tabs('option', 'active');\n";
                                    jsAll = jsAll + "\t\tif (active == " + parentIndex.ToString() + ") {\n";
                                    jsAll = jsAll + "\t\t\tsetTimeout(function() {\n\t\t\t\t" + b + "SelectionChange(\"\", 0);\n\t\t\t}, 20);\n";
                                    jsAll = jsAll + "\t\t} else {\n";
                                    jsAll = jsAll + "\t\t\t$('#" + b + itemIds[index] + "').load(\"" + a + iTab_1.Path.Replace(@"\", "/") + "__tab__.html\");\n";
                                    jsAll = jsAll + "\t\t\t$('#" + b + itemIds[index] + "')[0].style.cssText = \"position:absolute; margin:4px; z-index:-6;\";\n\t\t}\n";
                                    activeFound = true;
                                    break;
                                }
                            }
                        }
                        // When no other control claimed the id, the first tab's page is loaded
                        // straight away.
                        if (!activeFound)
                        {
                            jsAll = jsAll + "\t\t$('#" + b + itemIds[index] + "').load(\"" + a + iTab_1.Path.Replace(@"\", "/") + "__tab__.html\");\n";
                            jsAll = jsAll + "\t\t$('#" + b + itemIds[index] + "')[0].style.cssText = \"position:absolute; margin:4px; z-index:-6;\";\n";
                        }
                        first = false;
                    }
                    index++;
                }

                jsAll = jsAll + "\n\t\tsetTimeout(function() {\n";
                // After 10 ms, ChangeSelectedTab(control, 0) is called for this control.
                jsAll = jsAll + "\t\t\tChangeSelectedTab(" + b + ", 0);\n";
                jsAll = jsAll + "\t\t}, 10);\n";

                // Keydown handling is emitted only when at least one tab defines a key.
                if (hotKeysDictionary.Count > 0)
                {
                    jsAll = jsAll + "\t\t$(document).ready(function()\n";
                    jsAll = jsAll + "\t\t{\n";
                    jsAll = jsAll + "\t\t\t$(document).keydown(function(e)\n";
                    jsAll = jsAll + "\t\t\t{\n";
                    // The key code is turned into a character and compared with the upper-cased
                    // configured key. Modifiers that are not configured are not tested, so Ctrl+Q
                    // also matches a plain Q binding.
                    jsAll = jsAll + "\t\t\t\tvar k = String.fromCharCode(e.keyCode);\n";
                    foreach (KeyValuePair<int, GHotKeys> hk in hotKeysDictionary)
                    {
                        string ctrl = hk.Value.HasCtrlMod ? "e.ctrlKey == true && " : "";
                        string shift = hk.Value.HasShiftMod ? "e.shiftKey == true && " : "";
                        string alt = hk.Value.HasAltMod ? "e.altKey == true && " : "";
                        // For Ctrl+Q on tab 2 this emits: if(e.ctrlKey == true && k == 'Q')
                        // ChangeSelectedTab(control, 2).
                        jsAll = jsAll + "\t\t\t\tif(" + ctrl + shift + alt + "k == '" + hk.Value.HKKey.ToUpper() + "')\n";
                        jsAll = jsAll + "\t\t\t\t\tChangeSelectedTab(" + b + ", " + hk.Key.ToString() + ");\n";
                    }
                    jsAll = jsAll + "\t\t\t});\n";
                    jsAll = jsAll + "\t\t});\n";
                }

                // Ocultamento das barras de rolagem do conteúdo das abas
                if (!HorizontalScroll.Value || !VerticalScroll.Value)
                {
                    jsAll = jsAll + "\t\tsetTimeout(" + b + "TryHideTabScroll, 50);\n";
                    jsAll = jsAll + "\t\tfunction " + b + "TryHideTabScroll(){\n";
                    // The generated HideTabScroll always ends by returning false, so the retry
                    // keeps re-applying the overflow styles every 50 ms.
                    jsAll = jsAll + "\t\t\tvar canFinalize = " + b + "HideTabScroll();\n";
                    jsAll = jsAll + "\t\t\tif(!canFinalize){\n";
                    jsAll = jsAll + "\t\t\t\tsetTimeout(" + b + "TryHideTabScroll, 50);\n";
                    jsAll = jsAll + "\t\t\t}\n";
                    jsAll = jsAll + "\t\t}\n";
                    jsAll = jsAll + "\t\tfunction " + b + "HideTabScroll(){\n";
                    jsAll = jsAll + "\t\t\tvar selectedTab = $('#" + b + "').tabs('option', 'active');\n";

                    for (int i = 0; i < TabConfig.ColumnsFields.Count; i++)
                    {
                        string style = "";
                        UsedItems.TryGetValue(itemIds[i], out style);
                        // Only ids registered under this control's name get overflow rules, so
                        // tabs owned by an outer control are left alone; a missing id leaves the
                        // value null and is skipped.
                        if (style != null && style.Substring(style.IndexOf(".") + 1) == b)
                        {
                            // The rules apply only to the active tab's frame, and only once the
                            // frame exists and its document body has loaded.
                            jsAll = jsAll + "\t\t\tif (selectedTab == " + i.ToString() + " && $('#tab" + itemIds[i] + "') != undefined  && $('#tab" + itemIds[i] + "').length > 0 && $('#tab" + itemIds[i] + "')[0].contentDocument.body != null) {\n";
                            jsAll = jsAll + "\t\t\t\t$('#tab" + itemIds[i] + "')[0].contentDocument.body.style.overflowX = '" + eScroll1 + "';\n";
                            jsAll = jsAll + "\t\t\t\t$('#tab" + itemIds[i] + "')[0].contentDocument.body.style.overflowY = '" + eScroll2 + "';\n";
                            jsAll = jsAll + "\t\t\t}\n";
                        }
                    }
                    jsAll = jsAll + "\t\t\treturn false;\n";
                    jsAll = jsAll + "\t\t}\n";
                }

                // The expression functions follow the tab setup in the returned script.
                return jsAll + showJs;
            }
        }
    }
}
