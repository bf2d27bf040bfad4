/*
 * Builds the HTML fragments a grouping contributes to a generated web page: head scripts, an
 * inline CSS style, a body div wrapping its children's markup, JavaScript logic, property
 * expressions and language code. Each of these starts from the grouping's own or base output and
 * appends every child's output in collection order, so nested groupings recurse through the whole
 * tree. Body generation temporarily overrides each action child's IsEnabled when the grouping
 * itself is disabled and puts the child's own setting back afterwards. Language code is emitted
 * inside a document-ready handler added to the expressions.
 */
using ConfigSuite;
using Editors;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Security;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.ComponentModel;
using System.Security;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using WPFHelpers.Collections;
using TagsGroupEditor;
using Kernel.Logic;
using Memento;
using System.Xml.Serialization;
using Application = System.Windows.Application;

namespace Graphics.Objects
{
    public partial class GGrouping : AbstractGObjectWithActionRotatable

    {
        #region Properties

        #region HTML Code

        /// <summary>
        /// Base head scripts come first, then each child's in Children order; the strings are
        /// simply concatenated, so identical scripts from several children appear once per child.
        /// </summary>
        [Browsable(false)]
        public override string HTMLHeadScript
        {
            get
            {
                string htmlHeadScript = base.HTMLHeadScript;

                foreach (IGraphicObject child in Children)
                    htmlHeadScript += child.HTMLHeadScript;

                return htmlHeadScript;
            }
        }

        /// <summary>
        /// Returns the Style. 
        /// This method is used to return the Style (HTML Code.) of any Object during the parsing to generate an HTML file for the web server.
        /// </summary>
        /// <returns>The Style CSS Class used for the object.</returns>
        [Browsable(false)]
        public override string GetStyle
        {
            get
            {
                string style = "";

                // Width and height are rounded to whole pixels with Math.Round's default
                // midpoint-to-even rule, e.g. a width of 120.6 and a height of 40.4 give "width:
                // 121px; height: 40px; ".
                style += "width: " + String.Format("{0:0}", Math.Round((decimal)Size._Width, 0)) + "px; ";
                style += "height: " + String.Format("{0:0}", Math.Round((decimal)Size._Height, 0)) + "px; ";
                style += "left: " + String.Format("{0:0}", Location._Left) + "px; ";
                style += "top: " + String.Format("{0:0}", Location._Top) + "px; ";
                // A transparent brush writes no background declaration at all, so the div shows
                // whatever lies behind it.
                if(!backgroundBrush.IsTransparentBrush)
                style += "background: " + backgroundBrush.GetSelectedColorHexaWithOpacity() + "; ";
                style += "position: absolute; ";
                style += "z-index: " + ZIndex + ";"; 


                return style;
            }
        }

        /// <summary>
        /// Returns the HTML Body code of the grouping.
        /// </summary>
        [Browsable(false)]
        public override string HTMLBodyCode
        {
            get
            {
                string htmlBodyCode;

                // The class attribute is written only when HTMLActionClass returns a non-empty
                // value; the id is the grouping's name, which the language script later looks up
                // with getElementById.
                htmlBodyCode = "\n\t\t<div " + (string.IsNullOrEmpty(HTMLActionClass()) ? "" :  " class=\"" + HTMLActionClass() + "\" ") + "id=\"" + Name.Text + "\" style=\"" + GetStyle + "\" title =\"" + GetTooltipValue() + "\">\n";

                foreach (IGraphicObject child in Children)
                {
                    #region Enabled Elements
                    // Disabling is written into each child's own IsEnabled while its HTML is
                    // generated, and the child's own setting is put back afterwards.
                    GBool savedEnabled = null;
                    bool restoreEnabled = false;
                    // The override applies only when the grouping's enabled expression is false
                    // and only to children deriving from AbstractGObjectWithAction; other children
                    // keep their own state.
                    if (!IsEnabled.ExpressionBool && child is AbstractGObjectWithAction)
                    {
                        GBool disable = new GBool();
                        savedEnabled = ((AbstractGObjectWithAction)child).IsEnabled;
                        restoreEnabled = true;

                        disable.Text = "FALSE";
                        disable.Expression = "false";

                        ((AbstractGObjectWithAction)child).IsEnabled = disable;
                    }
                    #endregion

                    // A user object without a component produces no markup, but its IsEnabled is
                    // restored before skipping so the override never leaks out of this loop.
                    if (child is GUserObject && child.Component is null)
                    {
                        if (restoreEnabled)
                            ((AbstractGObjectWithAction)child).IsEnabled = savedEnabled;
                        continue;
                    }

                    // Empty title attributes (title="" or title='', followed by whitespace, a
                    // slash or >) and empty <title></title> elements are stripped,
                    // case-insensitively, so children without tooltips do not show a blank one;
                    // e.g. <span title="" > becomes <span >.
                    htmlBodyCode += "\t\t\t" + Regex.Replace(child.HTMLBodyCode, @"\s*title\s*=\s*([''""])\1\s*(?=\s|/|>)|<title>\s*</title>", "", RegexOptions.IgnoreCase);

                    // Restoring here, after the child's HTML was read, keeps generation from
                    // changing the child's configured state.
                    if (restoreEnabled)
                        ((AbstractGObjectWithAction)child).IsEnabled = savedEnabled;
                }

                htmlBodyCode += "\t\t</div>\n";

                return htmlBodyCode;
            }
        }

        /// <summary>
        /// Returns the HTML Java Script code of the grouping.
        /// </summary>
        [Browsable(false)]
        public override string HTMLLogics
        {
            get
            {
                string htmlLogics = base.HTMLLogics;

                foreach (IGraphicObject child in Children)
                    htmlLogics += child.HTMLLogics;

                return htmlLogics;
            }
        }

        /// <summary>
        /// Returns the HTML Java Script code of the Class Default Expression of Properties.
        /// </summary>
        [Browsable(false)]
        public override string HTMLExpressions
        {
            get
            {
                string expressions = base.HTMLExpressions;

                foreach (IGraphicObject child in Children)
                    expressions += child.HTMLExpressions;

                string languegeValue = HTMLLanguageCode;


                // Language code is wrapped in a jQuery ready handler so the getElementById calls
                // run only once the page elements exist; nothing is added when the code is empty.
                if (!string.IsNullOrEmpty(languegeValue))
                {

                    expressions += "\n\t\t\t$(document).ready(function() {\n";
                    expressions += languegeValue;
                    expressions += "\t\t\t});\n";

                }

                return expressions;
            }
        }
        #endregion

        #region Language
        /// <summary>
        /// Return the Language code for the element if needed.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {

                string languageValue = "";

                // With language support off, the grouping and its children contribute nothing.
                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    string elementId = Name.Text;

                    if (!string.IsNullOrEmpty(Tooltip.Expression))
                    {

                        // The tooltip's logical expression is built on first use so that
                        // HasTagExpression can be checked below.
                        if (Tooltip.LogicalExpr == null)
                            Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                        // Only tooltips without tag references get a translated title assignment
                        // here.
                        if (!Tooltip.LogicalExpr.HasTagExpression)
                            languageValue += "\t\t\t\tdocument.getElementById('" + elementId + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    }

                    // Children's language code is appended to the grouping's own.
                    foreach (IGraphicObject child in childObjects)
                        languageValue += child.HTMLLanguageCode;

                    return languageValue;
                }

                return languageValue;
            }
        }
        #endregion

        #endregion
    }

    }
