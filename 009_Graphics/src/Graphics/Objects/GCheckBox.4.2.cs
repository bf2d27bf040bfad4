/*
 * Builds the web export of a checkbox object: a head script that sets its rotation angle, the body
 * markup, and the inline CSS strings that the markup embeds. HTMLBodyCode wraps everything in a
 * div named Grp plus the object name. That div is styled by GetGroupStyle with the absolute page
 * position and size. Inside it, the label takes GetStyleText and the input takes GetStyle, both
 * placed at 0,0 relative to that div. HTMLHeadScript addresses the same names, calling set_Angle
 * on the object and set_CenterMarker on its Grp div, so both outputs rely on Name.Text.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.BusinessObject;
using ConfigSuite.TagGroup;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Connection;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Text;
using System.Windows;
using static Graphics.Objects.GText;

namespace Graphics.Objects
{
     /// <summary>
     /// Classe definit un objet de type checkbox
     /// </summary>
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        #region Propertie(s)

        /// <summary>
        /// Retourne le script javascript pour le header HTML
        /// </summary>
        public override string HTMLHeadScript
        {
            get
            {
                string retval = "";

                //Rotation par défaut
                string strToRotateOnCenterMarker = "0 + 0";

                // When the angle is driven by a logical expression, the JavaScript of its
                // generated function is fetched from the parent document; otherwise the angle tag
                // or value is parsed.
                if (GAngle.Angle.LogicalExpr != null)
                {
                    strToRotateOnCenterMarker = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName((GAngle.Angle.LogicalExpr as Kernel.Logic.ILogicalUnit).FunctionName), false);
                }
                else
                {
                    string strDynamicAngle = ParentDocument.ParseExpression(GAngle.Angle.Tag); //tag or value
                    // An empty parse result leaves the dynamic part at 0, so only the static angle
                    // applies.
                    strToRotateOnCenterMarker = "0";
                    if (strDynamicAngle != "")
                    {
                        // Keeps only the right-hand side of an assignment: "x = Tag1 * 2;" gives
                        // "Tag1 * 2". With no '=', IndexOf returns -1, so the whole trimmed string
                        // is kept.
                        strToRotateOnCenterMarker = strDynamicAngle.Substring(strDynamicAngle.IndexOf('=') + 1).Trim().TrimEnd(';');
                    }
                }

                if (CenterMarker.PositionCenter)
                {
                    // The static angle uses the invariant culture so the script always gets a
                    // decimal point: dynamic part "t" and 12.5 give set_Angle(t + 12.5).
                    retval += "\n\t\t\t\t" + this.Name.Text + ".set_Angle(" + strToRotateOnCenterMarker + " + " + Convert.ToString(GAngle.DoubleAngle, System.Globalization.CultureInfo.InvariantCulture) + ");";
                    // The center marker is sent only when PositionCenter is set, as integer
                    // coordinates on the Grp div.
                    retval += "\n\t\t\tGrp" + this.Name.Text + ".set_CenterMarker(" + Convert.ToInt32(CenterMarker.Left.Value) + "," + Convert.ToInt32(CenterMarker.Top.Value) + ");";
                }
                else
                {
                    retval += "\n\t\t\t\t" + this.Name.Text + ".set_Angle(" + strToRotateOnCenterMarker + " + " + Convert.ToString(GAngle.DoubleAngle, System.Globalization.CultureInfo.InvariantCulture) + ");";
                }

                return retval;
            }
        }
        /// <summary>
        /// Retourne le code html du corp de la page.
        /// </summary>
        [Browsable(false)]
        public override string HTMLBodyCode
        {
            get
            {
                string htmlClassEvent;
                StringBuilder code;
                bool? boldValue;
                string text;

                // An empty action class yields no class attribute; the same string is then reused
                // on both the label and the input.
                if (string.IsNullOrEmpty(this.HTMLActionClass()))
                {                   
                    htmlClassEvent = "";
                }
                else
                {
                    htmlClassEvent = " class=\"" + this.HTMLActionClass() + "\" ";
                }

                code = new StringBuilder();

                //--------------------------------------------
                //Creation de la réprésentation HTML

                code.AppendFormat("\n\t\t\t<div id='Grp{0}' {1}\">", this.Name.Text, this.GetGroupStyle);
                text = this.Expression.Expression;

                // Bold and italic are nullable, and an unset value adds no tag. Bold is applied
                // first, so both together give <i><b>text</b></i>.
                boldValue = Format.Bold;
                if (boldValue.HasValue)
                {
                    if (this.Format.Bold.Value)
                    {
                        text = "<b>" + text + "</b>";
                    }
                }

                boldValue = Format.Italic;
                if (boldValue.HasValue)
                {
                    if (this.Format.Italic.Value)
                    {
                        text = "<i>" + text + "</i>";
                    }
                }

                code.AppendFormat("\n\t\t\t\t<label class=\"{0} {0}-checkbox\" {1}id='lbl{0}' for='{0}' {2} title='{3}'>{4}\n",
                    Name.Text, // Defining the class of the "material"
                    htmlClassEvent, // If there is a bound action
                    GetStyleText,
                    GetTooltipValue(),
                    text);

                // The input is 3 pixels smaller than the object in each direction: a 100.6 by 30
                // object gives 98 by 27. The style attribute opened by GetStyle is closed here,
                // after width and height.
                code.AppendFormat("\n\t\t\t\t<input {0}type='checkbox' onchange='{1}_Checked()' {2} width:{3}px; height:{4}px; \" ",
                    htmlClassEvent,
                    Name.Text,
                    GetStyle,
                    Convert.ToInt32(Math.Round((decimal)this.Size._Width, 0))-3,
                    Convert.ToInt32(Math.Round((decimal)this.Size._Height, 0))-3);

                code.AppendFormat(" name='{0}' id ='{0}'>\n", Name.Text);

                // Both indicator divs get classes built from the object name, one for the
                // indicator and one for the indeterminate state.
                code.Append("\t\t\t\t<div class=\"" + Name.Text + "_indicator\" ></div>\n");

                code.Append( "\t\t\t\t<div class=" + Name.Text + "indicatorIndeterminate ></div>"); 
                code.Append("\t\t\t\t</label>\n");
                code.Append("\t\t\t</div>\n");

                return code.ToString();
            }
        }

        /// <summary>
        /// Retourne les infos CSS avec le positionnement dans la page.
        /// </summary>
        public override string GetStyle
        {
            get
            {
                
                // Only the z-index placeholder is used, so the input sits at 0,0 inside its group
                // div, one layer above ZIndex. The style attribute is left open for HTMLBodyCode
                // to finish.
                return string.Format(" style=\"position:absolute; top: 0px; left: 0px; z-index: {2};", 
                    ((int)this.Location.Top.Value.Value).ToString(), //x
                    ((int)this.Location.Left.Value.Value).ToString(), //y
                    "" + (ZIndex + 1)); //index
            }
        }


        /// <summary>
        /// Retourne les informations CSS pour le div avec le positionnement dans la page =>possibliblité de mettre l’élément en rotation
        /// </summary>
        [Browsable(false)]
        public string GetGroupStyle
        {
            get
            {
                // Gives the absolute page position and the rounded size of the whole object; for
                // example, a width of 120.4 becomes 120px.
                return string.Format(" style=\"position:absolute; top: {0}px; left: {1}px; width: {2}px; height: {3}px;z-index: {4};",
                   
                    ((int)this.Location.Top.Value.Value).ToString(), //x
                   ((int)this.Location.Left.Value.Value).ToString(), //y
                   ((int)Math.Round((decimal)this.Size.Width.Value.Value, 0)).ToString(),  //w
                   ((int)Math.Round((decimal)this.Size.Height.Value.Value, 0)).ToString(), //h
                    "" + (ZIndex + 1)); //index
            }
        }

        /// <summary>
        /// Retourne une chaine de caractère prête à l'emploi pour une description CSS
        /// </summary>
        [Browsable(false)]
        public string GetStyleText 
        {
            get
            {
                string is_italic;
                is_italic = "";
                // The label is narrowed by this width and padded left by the same amount, so its
                // text starts after the box: a width of 150 gives a 130px label with 20px padding.
                int checkbox_width = 20;

                // A transparent background adds nothing; otherwise the background CSS, sized to
                // the object, is stored in is_italic.
                if(!Background.IsTransparentBrush)
                {
                    is_italic = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath) + ";";
                }
 
                // Placeholders 0 and 1 are unused, so the label sits at 0,0 of the group. Its
                // z-index is ZIndex, one below the input's. TemplateHTMLModifier is appended
                // before the closing quote.
                return
                    string.Format(
                    " style=\"position:absolute; top: 0px; left: 0px; width: {2}px; height: {3}px; z-index: {4}; padding-left: {5}px; color: {6}; {7} {8} text-align: left;" + TemplateHTMLModifier + "\"", 
                    ((int)this.Location.Top.Value.Value).ToString().Replace(',', '.'), //0
                    ((int)this.Location.Left.Value.Value).ToString().Replace(',', '.'), //1
                    ((int)Math.Round((decimal)this.Size.Width.Value.Value, 0) - checkbox_width).ToString().Replace(',', '.'), //2
                    ((int)Math.Round((decimal)this.Size.Height.Value.Value, 0)).ToString().Replace(',', '.'), //3
                    "" + ZIndex, //4
                    "" + checkbox_width, //5
                    Foreground?.GetSelectedColorHexaWithOpacity(),
                    is_italic,
                    Format.CSSFontCode); //8
            }
        }
        #endregion
    }
}
