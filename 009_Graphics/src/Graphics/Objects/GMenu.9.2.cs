#region using

using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Helpers;
using Graphics.Menu;
using Graphics.Objects.Commands;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using WPFHelpers.Compilers;

#endregion using

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        #region PublicMethod

        /// <summary>
        /// Codice html che attiva gli hotkey
        ///
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                string ss = "";
                string onkeydown = "";
                string prefix = "\t\t\t";
                string mod1 = "";
                string mod2 = "";
                string mod3 = "";
                string code = "";
                bool hasHotKey = false;
                // Walks every menu entry and emits, for each leaf that has logic (its own or its
                // parent's), a jQuery click handler bound to the element id "_" plus the item's
                // hash code; HTMLLanguageCode uses the same hash code, so both must stay in step.
                foreach (GTreeItem item in menuConfig.AllGTreeItems)
                {
                    // Only leaves (no child items) get handlers; a leaf qualifies through its
                    // parent's code too, so a plain entry under a scripted submenu still runs the
                    // parent's logic.
                    if ((!string.IsNullOrEmpty(item.Logic.Code) && item.Items.Count == 0) || (!string.IsNullOrEmpty(item.Parent.Logic.Code) && item.Items.Count == 0))
                    {
                        ss = ss + "\n" + prefix + "$('#_" + item.GetHashCode() + "').click(function(e)\n" + prefix + "{\n";
                        onkeydown = "";
                        // A hotkey is added only when HKKey is non-empty; modifiers alone produce
                        // nothing.
                        hasHotKey = !string.IsNullOrEmpty(item.HotKey.HKKey);
                        if (hasHotKey)
                        {
                            onkeydown = onkeydown + "\n" + prefix + "$(document).ready(function()\n";
                            onkeydown = onkeydown + prefix + "{\n";
                            onkeydown = onkeydown + prefix + "\t$(document).keydown(function(e)\n";
                            onkeydown = onkeydown + prefix + "\t{\n";
                            // keyCode is turned into a character and compared with the upper-cased
                            // key, so the emitted test matches upper-case letters only; the key is
                            // upper-cased here to agree with that.
                            onkeydown = onkeydown + prefix + "\t\tvar k = String.fromCharCode(e.keyCode);\n";
                            mod1 = item.HotKey.HasCtrlMod ? "e.ctrlKey == true && " : "";
                            mod2 = item.HotKey.HasShiftMod ? "e.shiftKey == true && " : "";
                            mod3 = item.HotKey.HasAltMod ? "e.altKey == true && " : "";
                            // Modifier tests are joined with "&&" and each ends in "&& ", so with
                            // Ctrl and Shift set the condition reads "e.ctrlKey == true &&
                            // e.shiftKey == true && k == \"S\"".
                            onkeydown = onkeydown + prefix + "\t\tif (" + mod1 + mod2 + mod3 + "k == \"" + item.HotKey.HKKey.ToUpper() + "\")\n";
                            onkeydown = onkeydown + prefix + "\t\t{\n";
                        }

                        GTreeItem localItem = item;
                        // Climbs from the leaf to the root, appending each ancestor's function
                        // body after the leaf's own, so the leaf's code runs first and the
                        // outermost ancestor's last.
                        while (localItem != null)
                        {
                            code = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(localItem.Logic.FunctionName), false, null);
                            code = base.RemovePHIFunctionPolymorphism(code);
                            code = base.FixObjectCalls(code, ParentDocument.RegexObjects);
                            // Ancestors with no generated function give an empty string and add
                            // nothing.
                            if (code != string.Empty)
                            {
                                // The same code goes into the click handler and, indented two
                                // levels deeper, into the keydown handler, so both paths run
                                // identical logic.
                                ss += ParentDocument.MakeLeftIdentation(code.TrimStart(), prefix + "\t");
                                if (hasHotKey)
                                    onkeydown += ParentDocument.MakeLeftIdentation(code.TrimStart(), prefix + "\t\t\t");
                            }
                            localItem = localItem.Parent;
                        }

                        ss += prefix + "})\n";
                        if (hasHotKey)
                        {
                            onkeydown = onkeydown + prefix + "\t\t}\n";
                            onkeydown = onkeydown + prefix + "\t})\n";
                            onkeydown = onkeydown + prefix + "})\n";
                            ss += onkeydown;
                        }
                    }
                }
                return ss;
            }
        }

        /// <summary>
        /// Codice html che attiva le espressioni
        ///
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // Base expressions are appended last, after the menu's own colour and language
                // setup.
                string baseExpressions = base.HTMLExpressions;
                string ss = "";
                if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                {
                    ss += HTMLToolTipCode;
                }
                List<string> lplus = new List<string>();
                // Background also covers the ".sub-menu" selector so submenus follow the same
                // dynamic colour.
                ss += Background.GetHTMLDynamicExpressions(ParentDocument, this.Name.Text, "background", ref lplus, new List<string>
                {
                    this.Name.Text + ".sub-menu"
                });
                ss += Foreground.GetHTMLDynamicExpressions(ParentDocument, this.Name.Text + ".menu a", "color", ref lplus);
                // PressedBrush is applied to both top-level and submenu hover rules.
                ss += PressedBrush.GetHTMLDynamicExpressions(ParentDocument, this.Name.Text + ".menu > li:hover", "background", ref lplus);
                ss += PressedBrush.GetHTMLDynamicExpressions(ParentDocument, this.Name.Text + ".sub-menu li:hover", "background", ref lplus);
                string str = HTMLLanguageCode;
                // The ready block is emitted only if some expression registered an update function
                // or translated text exists; each name collected in lplus is called once on load.
                if (lplus.Count > 0 || !string.IsNullOrEmpty(str))
                {
                    ss += "\n\t\t\t$(document).ready(function() {\n";
                    if (!string.IsNullOrEmpty(str))
                    {
                        ss += str;
                    }
                    foreach (string expression in lplus)
                    {
                        ss += "\t\t\t" + expression + "();\n";
                    }
                    ss += "\t\t\t});\n";
                }

                return ss + baseExpressions;
            }
        }

        /// <summary>
        /// Codice html che imposta la lingua corrente
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string ss = "";
                // With languages disabled nothing is emitted, and HTMLExpressions then skips the
                // ready block unless there are dynamic colours.
                if (LanguageHelper.IsLanguageEnabled)
                {
                    string name = Name.Text;

                    //caption
                    foreach (GTreeItem item in menuConfig.AllGTreeItems)
                    {
                        if (item.Value != null)
                        {
                            if (!string.IsNullOrEmpty(item.Value.ToString()))
                            {
                                // Only the first element with the matching name gets its caption;
                                // entries with a null or empty Value keep their static text.
                                ss = ss + "\t\t\t\tdocument.getElementsByName('_" + item.GetHashCode() + "')[0].textContent = " + LanguageHelper.GetHtmlLanguegeValue(item.Value.ToString()) + "";
                            }
                        }
                    }

                    //tooltip
                    if (Tooltip.LogicalExpr != null && !Tooltip.LogicalExpr.HasTagExpression)
                    {
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                        if (!string.IsNullOrEmpty(Tooltip.Expression))
                        {
                            ss = ss + "\t\t\t\tdocument.getElementById('" + name + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression) + "";
                        }
                    }
                }
                return ss;
            }
        }

        #endregion PublicMethod

        #region override

        public override bool HasError
        {
            get { return base.HasError || menuConfig.HasError || Background.HasError || Foreground.HasError || PressedBrush.HasError; }
        }

        public override bool Validate(ref List<MessageData> errors,
            string fileName = "", string filePath = "")
        {
            // Non-short-circuit "&" makes every part validate and add its messages to errors even
            // after an earlier one fails.
            return
                base.Validate(ref errors, fileName, "") &
                menuConfig.Validate("", ref errors, "Menu Config", Name.Text, fileName, "") &
                backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName, "") &
                foregroundBrush.Validate("", ref errors, "Foreground", Name.Text, fileName, "") &
                 pressedBrush.Validate("", ref errors, "PressedBrush", Name.Text, fileName, "");
        }

#if false // repeat of GMenu.11.cs
        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> lco = base.CsToJsObjectsList;
                foreach (GTreeItem item in menuConfig.AllGTreeItems)
                {
                    // Same leaf filter and upward walk as HTMLLogics, so every function name that
                    // HTMLLogics looks up is registered here.
                    if ((!string.IsNullOrEmpty(item.Logic.Code) && item.Items.Count == 0) || (!string.IsNullOrEmpty(item.Parent.Logic.Code) && item.Items.Count == 0))
                    {
                        GTreeItem localItem = item;
                        while (localItem != null)
                        {
                            if (!string.IsNullOrEmpty(localItem.Logic.Code))
                            {
                                // A syntax error is logged and flags the whole document, but the
                                // entry is still parsed and added.
                                if (localItem.Logic.HasError)
                                {
                                    AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name.Text, localItem.Logic.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                                    ParentDocument.HasError = true;
                                }

                                string min;
                                string s = localItem.Logic.Code;
                                // Trailing newlines are trimmed from the parsed script before it
                                // is registered under the generated function name.
                                s = ParentDocument.Parse(s, out min).TrimEnd(new char[] { '\n' });
                                lco.Add(new CsToJsObject(GenerateCsToJsFunctionName(localItem.Logic.FunctionName), s));
                            }
                            localItem = localItem.Parent;
                        }
                    }
                }
                return lco;
            }
        }
#endif

        #endregion override
    }
}
