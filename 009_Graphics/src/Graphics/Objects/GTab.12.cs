/*
 * Produces a tab control's browser-side script and manages its keyboard shortcuts. HTMLExpressions
 * and HTMLLanguageCode both draw on BuildLanguageScript; the first wraps its output with dynamic
 * colour bindings in jQuery ready blocks, and the second returns it on its own.
 * GetRegisteredHotKeys fills a shared hotkey-to-objects map and rebuilds the private
 * hotKeyBindings map from hotkey to tab indexes. ExecuteHotKey reads that map, so it only selects
 * a tab after registration has run, and RemoveRegisteredHotKeys takes this object back out of the
 * shared map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Security;
using Kernel.Logic;
using ConfigSuite.Security;
using ConfigSuite.AttributeHelper;
using ConfigSuite;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {
        #region HTML

        /// <summary>
        /// The generated script is placed before the base class output. Function names that the
        /// dynamic colour helpers add to htmlExpression are called from a ready block near the end.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                string s = "";

                string result = base.HTMLExpressions;

                // Tooltip code is emitted here only for tag-driven tooltips; BuildLanguageScript
                // sets static tooltips as a translated title.
                if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                    s += this.HTMLToolTipCode;

                // Passing false leaves out the iframe language propagation, so only header and
                // tooltip text updates appear here.
                string languageCode = BuildLanguageScript(false);
                if (!string.IsNullOrEmpty(languageCode))
                {
                    s += "\n" +
                            "\t\t\t$(document).ready(function() {" + "\n";
                    s += languageCode;
                    s += "\t\t\t});" + "\n";
                }

                List<string> htmlExpression = new List<string>();
                List<string> elements = new List<string>();

                // Each tab column gets one link element id, "link" + control name + that column's
                // backgroundNames entry with hyphens removed, so a dynamic background recolours
                // every tab link.
                if (Background.IsDynamic)
                {
                    for (int j = 0; j < TabConfig.ColumnsFields.Count; j++)
                    {
                        GTabItem tabItem = (TabConfig.ColumnsFields[j]);
                        string linkElement = "link" + Name.Text + backgroundNames[j].Replace("-", "");

                        elements.Add(linkElement);
                    }

                    s += Background.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "background", ref htmlExpression, elements, false, "", "", "", "");
                }

                if (Foreground.IsDynamic)
                {
                    // The list is cleared because it still holds the link ids from the background
                    // pass, and the foreground targets the span ids instead.
                    elements.Clear();

                    for (int j = 0; j < TabConfig.ColumnsFields.Count; j++)
                    {
                        GTabItem tabItem = (TabConfig.ColumnsFields[j]);
                        string spanElement = "span" + Name.Text + backgroundNames[j].Replace("-", "");

                        elements.Add(spanElement);
                    }

                    s += Foreground.GetHTMLDynamicExpressions(ParentDocument, "div" + Name.Text, "color", ref htmlExpression, elements, false, "", "", "", "");
                }

                if (BackgroundHeader.IsDynamic)
                {
                    elements.Clear();
                    // No element list is passed here. The callback colours only the li of the
                    // currently selected tab, found through the page variable named after the
                    // control plus "SelectedIndex".
                    s += BackgroundHeader.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "selectedBackground", ref htmlExpression, null, false, "", "", "", $"(color) => {{ document.querySelectorAll(\"#{Name.Text} li\")[{Name.Text}SelectedIndex].style.background = color;}}");
                }

                // The ready block is written when there are registered dynamic functions or
                // language code. Each collected name is emitted as a call, for example "r" becomes
                // "r();".
                if (htmlExpression.Count > 0 || !string.IsNullOrEmpty(languageCode))
                {
                    s += "\n" +
                            "\t\t\t$(document).ready(function() {" + "\n";

                    if (!string.IsNullOrEmpty(languageCode))
                    {
                        s += languageCode;
                    }

                    foreach (string r in htmlExpression)
                    {
                        s += "\t\t\t" + r + "();" + "\n";
                    }

                    s += "\t\t\t});" + "\n";
                }

                return string.Concat(s, result);
            }
        }

        #endregion

        #region HTML
        public override string HTMLLanguageCode
        {
            get
            {
                // True adds the switch that hands the language to an embedded iframe in the
                // selected tab.
                return BuildLanguageScript(true);
            }
        }

        /// <summary>
        /// Returns an empty string when languages are disabled. Otherwise each tab with a header
        /// gets a statement that sets its span's textContent to the translated value.
        /// </summary>
        private string BuildLanguageScript(bool firstTime)
        {
            string tabName = this.Name.Text;
            string updateExpression = "";
            string result = "";
            if (LanguageHelper.IsLanguageEnabled)
            {
                int index = 0;
                foreach (GTabItem tabItem in TabConfig.ColumnsFields)
                {
                    if (!string.IsNullOrEmpty(tabItem.PHeader.Text))
                        result = result + "\t\t\t\t" + "document.getElementById('span" + tabName + backgroundNames[index] + "').textContent = " + LanguageHelper.GetHtmlLanguegeValue(tabItem.PHeader.Text, true);

                    if (firstTime)
                    {
                        // Backslashes in the path become hyphens when the target div id is built.
                        // For example, control "T1" with path "A\B" at index 0 produces "case 0:
                        // tabSelectedName = 'T1A-B';".
                        string path = tabItem.Path.Replace(@"\", "-");
                        updateExpression = updateExpression + "\t\t\t\t\tcase " + index + ":" + "\n";
                        updateExpression = updateExpression + "\t\t\t\t\t\t" + "tabSelectedName = '" + tabName + path + "';" + "\n";
                        updateExpression = updateExpression + "\t\t\t\t\t\tbreak;" + "\n";
                    }
                    index++;
                }

                if (!string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // The tooltip's logical expression is built on demand from its expression
                    // before HasTagExpression is read.
                    if (Tooltip.LogicalExpr == null)
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                    if (!Tooltip.LogicalExpr.HasTagExpression)
                        result = result + "\t\t\t\t" + "document.getElementById('" + tabName + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                }

                // The generated JS picks the selected tab's div by id. If it holds an iframe whose
                // window defines SetLanguage, that function is called with AppLanguage.
                if (firstTime)
                {
                    result = result + "\t\t\t\t" + "var tabSelectedName;" + "\n";
                    result = result + "\t\t\t\t" + "switch(" + tabName + "SelectedIndex) {" + "\n";
                    result = result + updateExpression;
                    result = result + "\t\t\t\t" + "}" + "\n";
                    result = result + "\t\t\t\t" + "var divTab = document.getElementById(tabSelectedName);" + "\n";
                    result = result + "\t\t\t\t" + "if(divTab != undefined) {" + "\n";
                    result = result + "\t\t\t\t\tvar iframesTab = divTab.getElementsByTagName('iframe');" + "\n";
                    result = result + "\t\t\t\t\tif(iframesTab != undefined && iframesTab.length > 0) {" + "\n";
                    result = result + "\t\t\t\t\t\tvar windowTab = iframesTab[0].contentWindow;" + "\n";
                    result = result + "\t\t\t\t\t\tif(windowTab != undefined && windowTab['SetLanguage'] != undefined)" + "\n";
                    result = result + "\t\t\t\t\t\t\twindowTab['SetLanguage'](AppLanguage);" + "\n";
                    result = result + "\t\t\t\t\t" + "}" + "\n";
                    result = result + "\t\t\t\t" + "}" + "\n";
                }
            }
            return result;
        }
        #endregion

        #region HotKey
        

        /// <summary>
        /// hotKeyBindings is recreated on every call with HotKeyComparer, so it reflects only the
        /// current tab items. Tabs without a key are skipped.
        /// </summary>
        public override void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            hotKeyBindings = new Dictionary<GHotKeys, List<int>>(new HotKeyComparer());
            foreach (var tabItem in TabConfig.ColumnsFields)
            {
                try
                {
                    if (tabItem.HotKey == null || string.IsNullOrEmpty(tabItem.HotKey.HKKey))
                        continue;

                    // The first owner of a key creates the shared entry. Later owners add
                    // themselves once, and if this control already bound the key, the tab index is
                    // appended to that key's list.
                    if (!registeredHotKeys.ContainsKey(tabItem.HotKey))
                    {
                        List<IGraphicObject> alIObjects = new List<IGraphicObject>();
                        alIObjects.Add(this);
                        registeredHotKeys.Add(tabItem.HotKey, alIObjects);

                        RegisterHotKeyIndexes(tabItem);
                    }
                    else
                    {
                        //Verify if the object with the same hotkey was added
                        if (!registeredHotKeys[tabItem.HotKey].Exists(gObj => gObj == this))
                            registeredHotKeys[tabItem.HotKey].Add(this);

                        if (hotKeyBindings.ContainsKey(tabItem.HotKey))
                            hotKeyBindings[tabItem.HotKey].Add(TabConfig.ColumnsFields.IndexOf(tabItem));
                        else
                            RegisterHotKeyIndexes(tabItem);
                    }
                }
                catch (System.ArgumentException exception)
                {
                    //Se tenté d'utiliser deux hotkey identique
                }
            }
        }

        /// <summary>
        /// Starts a one-element index list for a key not yet in hotKeyBindings. IndexOf gives the
        /// first position of the item in ColumnsFields.
        /// </summary>
        private void RegisterHotKeyIndexes(GTabItem gTabItem)
        {
            List<int> tabItems = new List<int>();
            tabItems.Add(TabConfig.ColumnsFields.IndexOf(gTabItem));
            hotKeyBindings.Add(gTabItem.HotKey, tabItems);
        }

        public override void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            // With no tab configuration there is nothing to unregister.
            if (TabConfig != null && TabConfig.ColumnsFields != null)
                foreach (var tabItem in TabConfig.ColumnsFields)
                {
                    try
                    {
                        if (tabItem.HotKey == null || string.IsNullOrEmpty(tabItem.HotKey.HKKey))
                            continue;

                        // When this object is the single owner the whole entry is dropped; with
                        // several owners only this object is removed, so the other objects keep
                        // their binding.
                        if (registeredHotKeys.ContainsKey(tabItem.HotKey))
                            if (registeredHotKeys[tabItem.HotKey].Count == 1 && registeredHotKeys[tabItem.HotKey].Exists(IsSelf))
                            {
                                registeredHotKeys.Remove(tabItem.HotKey);
                            }
                            else if (registeredHotKeys[tabItem.HotKey].Count > 1)
                                registeredHotKeys[tabItem.HotKey].Remove(this);
                    }
                    catch (System.ArgumentException exception)
                    {
                        //Se tenté d'utiliser deux hotkey identique
                    }
                }
        }

        /// <summary>
        /// Does nothing after disposal, or when the user lacks edit permission or the control is
        /// disabled. Only KeyDown changes the selection.
        /// </summary>
        public override void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action)
        {
            if (disposed)
                return;

            try
            {
                if (PermissionHandler.CanEditDoAction(this) && IsEnabled.ExpressionBool)
                {
                    if (action == HotKeyExecuteAction.KeyDown)
                    {
                        // When several tabs share a key, the index added last wins. Indexes 1 and
                        // 3 bound to the same key select tab 3. A key missing from hotKeyBindings
                        // throws, and the empty catch below absorbs it.
                        m_oTab.SelectedIndex = hotKeyBindings[hotKey].Last();
                    }
                }
            }
            catch (Exception)
            { }
        }
        #endregion
    }
}
