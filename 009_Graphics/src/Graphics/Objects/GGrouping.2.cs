using Graphics.Objects.Properties;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Graphics.Objects
{
    /// <summary>
    /// Represents a grouping of graphic objects that share a common background.
    /// </summary>
    public partial class GGrouping : AbstractGObjectWithActionRotatable
    {
#if false // repeat of GGrouping.4.cs
        [Browsable(false)]
        public override string HTMLBodyCode
        {
            get
            {
                String tooltip = GetTooltipValue();

                String svgEnable;

                if (!String.IsNullOrEmpty(HTMLActionClass()))
                    svgEnable = " class=\"" + HTMLActionClass() + "\" ";
                else
                    svgEnable = "";

                String strEnable = svgEnable + "id=\"" + this.Name.Text + "\" style=\"" + GetStyle + "\" title =\"" + tooltip + "\"" + ">\n";

                String htmlString =
                                    "\n" +
                                    "\t\t<div " + strEnable;

                foreach (IGraphicObject child in Children)
                {
                    // When the group is disabled, each child with an action gets a constant false
                    // enable value in place of its own while its markup is written, and the old
                    // value is put back afterwards.
                    AbstractGObjectWithAction disabledChild = null;
                    GBool savedEnable = default(GBool);
                    if (!IsEnabled.ExpressionBool && child is AbstractGObjectWithAction)
                    {
                        disabledChild = child as AbstractGObjectWithAction;
                        savedEnable = disabledChild.IsEnabled;
                        (child as AbstractGObjectWithAction).IsEnabled = new GBool()
                        {
                            Text = "FALSE",
                            Expression = "false"
                        };
                    }

                    if (child is GUserObject)
                    {
                        // A user object without a component writes no markup at all.
                        if ((child as GUserObject).Component == null)
                        {
                            if (disabledChild != null)
                                disabledChild.IsEnabled = savedEnable;
                            continue;
                        }
                    }

                    // Strips empty title attributes and empty title elements from each child's
                    // markup, so an empty child title does not hide the group's tooltip; for
                    // example, <div title="" > becomes <div>.
                    htmlString += "\t\t\t" + System.Text.RegularExpressions.Regex.Replace(child.HTMLBodyCode, @"\s*title\s*=\s*(['""])\1\s*(?=\s|/|>)|<title>\s*</title>", "", RegexOptions.IgnoreCase);

                    if (disabledChild != null)
                        disabledChild.IsEnabled = savedEnable;
                }

                htmlString += "\t\t</div>\n";

                return htmlString;
            }
        }

        [Browsable(false)]
        public override string HTMLLogics
        {
            get
            {
                string rVal = base.HTMLLogics;

                foreach (IGraphicObject child in Children)
                    rVal += child.HTMLLogics;

                return rVal;
            }
        }

        [Browsable(false)]
        public override string HTMLExpressions
        {
            get
            {
                string rVal = base.HTMLExpressions;

                foreach (IGraphicObject child in Children)
                    rVal += child.HTMLExpressions;

                string languageCode = this.HTMLLanguageCode;

                // With no language code, no document-ready wrapper is written.
                if (string.IsNullOrEmpty(languageCode))
                    return rVal;

                rVal += "\n" +
                        "\t\t\t$(document).ready(function() {\n";

                rVal += languageCode;

                rVal += "\t\t\t});\n";

                return rVal;
            }
        }

        public override string HTMLLanguageCode
        {
            get
            {
                string htmlString = "";

                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    string htmlString2 = Name.Text;

                    if (!string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        // The logical expression is built on first use, before the tag check.
                        // Tooltips that contain a tag expression get no language code here.
                        if (Tooltip.LogicalExpr == null)
                            Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                        if (!((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                            htmlString += "\t\t\t\tdocument.getElementById('" + htmlString2 + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    }

                    // Children's language code is added even when the group itself has no tooltip.
                    foreach (IGraphicObject child in childObjects)
                        htmlString += child.HTMLLanguageCode;
                }

                return htmlString;
            }
        }
#endif

        public override bool HasError
        {
            get
            {
                if (base.HasError || backgroundBrush.HasError)
                    return true;

                foreach (IGraphicObject child in childObjects)
                {
                    if (child.HasError)
                        return true;
                }

                return false;
            }
        }

        public override bool Validate(ref List<Kernel.Messages.MessageData> errors, string fileName = "", string filePath = "")
        {
            bool rVal = base.Validate(ref errors, fileName, filePath);

            // &= keeps false after any failed check, but every check still runs, so the error list
            // gathers all errors.
            rVal &= backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName, "");

            try
            {
                LoadGroupChildren();
            }
            catch (InvalidOperationException)
            {
                // When loading the children fails, the failure is handed to the dispatcher.
                // Validation then goes on with whatever children are already loaded.
                DispatcherObject.Invoke(new Action(OnLoadGroupChildrenFailed));
            }

            foreach (IGraphicObject child in childObjects)
                rVal &= child.Validate(ref errors, fileName, "");

            return rVal;
        }
    }
}
