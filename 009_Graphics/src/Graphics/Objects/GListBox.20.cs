/*
 * Renders a list box two ways: it highlights one item in the WPF designer list, and it writes HTML
 * as a stylesheet rule for the checked option plus a select element holding one option per item.
 * GetLegendStyle is the shared source of the color and font CSS. GetStyle and GetHtmlInputEnabled
 * take its text between the quotes and merge it with their own alignment, background, border and
 * size declarations, while HTMLBodyCode reuses it for each option. Alignment comes from the
 * vertical and horizontal indices of ItemsList, where 0, 1 and 2 map to fixed CSS keywords.
 */
using Graphics.Objects.Properties;
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Controls;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Every item is cast to Control, so the list may only hold Control items. All backgrounds
        /// are reset first and the selection is cleared, which leaves lbi as the only item with the
        /// highlight brush.
        /// </summary>
        public void UpdateGListBoxHighlightColor(ListBoxItem lbi)
        {
            if (m_oListBox != null)
            {
                for (int i = 0;
                    i < m_oListBox.Items.Count;
                    i++)
                {
                    ((Control)m_oListBox.Items[i]).Background = _background.SelectedBrush;
                }
                m_oListBox.SelectedItem = null;
                lbi.Background = _highlightItem.SelectedBrush;
            }
        }

        public override string GetStyle
        {
            get
            {
                string sbs = "";
                // An index other than 0, 1 or 2 leaves the keyword empty, so the declaration is
                // written with no value.
                if (ItemsList.SelectedIndexVertical == 0) { sbs = "Start"; }
                else { if (ItemsList.SelectedIndexVertical == 1) { sbs = "Center"; } else { if (ItemsList.SelectedIndexVertical == 2) { sbs = "Flex-end"; } } }

                string tls = "";
                if (ItemsList.SelectedIndexHorizontal == 0) { tls = "Left"; }
                else { if (ItemsList.SelectedIndexHorizontal == 1) { tls = "Center"; } else { if (ItemsList.SelectedIndexHorizontal == 2) { tls = "Right"; } } }



                string toReturn = "align-items:" + sbs + "; Text-align-last:" + tls + ";";
                // This length removes the closing quote from what follows the first quote. For
                // style="x;" (length 10, first quote at 6) it gives 2, and the Substring below
                // returns x;.
                int iIndex = GetLegendStyle.Length - GetLegendStyle.IndexOf("\"") - 2;
                toReturn = base.GetStyle + Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath) + @";" +  "border-radius:" + (CornerRadius?.CornerRadius ?? 0).ToString() + "px; border-color: #ABADB3; color:" + Foreground.GetSelectedColorHexaWithOpacity() + @"; outline:none; overflow:auto;" + toReturn + GetLegendStyle.Substring(GetLegendStyle.IndexOf("\"") + 1, iIndex);

                return toReturn;
            }
        }

        [Browsable(false)]
        public string GetLegendStyle
        {
            get
            {
                // The result opens a style attribute and ends with its closing quote. Callers
                // slice it on that assumption.
                string style = "style=\"color: " + Foreground.GetSelectedColorHexaWithOpacity();

                bool? boldTest = ItemsList.Font.Bold ;
                bool? italicTest = ItemsList.Font.Italic ;
                // A null Bold or Italic adds nothing, the same as false.
                if ( boldTest.HasValue )
                {
                    if (boldTest.Value)
                        style = style + "; font-weight: bold ";
                } 

                if (italicTest.HasValue)
                {
                    if (italicTest.Value)
                        style = style + "; font-style: italic ";
                }

                // Family
                 style += "; font-family: " + ItemsList.Font.Family  + ", sans";
                
                // Size
                 style += "; font-size: " + ItemsList.Font.Size + "px;\"";

                return style;
            }
        }

        public override string HTMLHeadCode
        {
            get
            {
                // Uses the highlight color without opacity, so the checked option gets a solid
                // background.
                return base.HTMLHeadCode +
                        "\t\t<style type='text/css'>\n" +
                        "\t\t\tselect option:checked {\n" +
                        "\t\t\t\tbackground-color:" + HighlightItem.GetSelectedColorHexaWithoutOpacity() + ";\n" +
                        "\t\t\t}\n" +
                        "\t\t</style>\n";
            }
        }

        public override string HTMLBodyCode
        {
            get
            {
                string
                    sEnable = (IsEnabled.ExpressionBool == false ? "disabled " : ""),
                    sClass = (string.IsNullOrEmpty(HTMLActionClass()) ? "" : " class=\"" + HTMLActionClass() + "\" "),
                    sName = Name.Text,
                    sTooltip = GetTooltipValue(),
                    sIdName = "name =\"" + sName + "\" ",
                    sValey = "id =\"" + sName + "\" title =\"" + sTooltip + "\"",
                    sDirection = "";


                //############################################################
                // Code Html
                //############################################################

                string html = "";
                html = html + "\n" + "\t\t\t<select size='2'";
            
                // sValey gives the element the same id and name, so Name.Text has to be unique
                // within the page.
                html = html + sIdName + sClass + sValey;

                html = html + sEnable + " " + GetStyle + "\"> \n";

                // A horizontal index of 2 (Right) also makes each option's text right-to-left.
                if (ItemsList.SelectedIndexHorizontal == 2)
                {
                    sDirection = "direction: rtl;";
                }

                //--------------------------------------------------------
                // Items
                //--------------------------------------------------------
                string valueItems = "";
                int j = 0;
                // An empty hidden option goes before the real items.
                html += "\t\t\t\t<option style=\"display:none\"></option>\n";
                // j counts the options written so far. It goes by ref into GetHtmlItemsTags, so
                // ids like opt0, opt1 stay in one sequence across both kinds of item.
                foreach (GText item in LBItems)
                {
                    string
                        stringToSearch = item.Text.Expression.Trim('"'),
                        sTxtHtml = WebUtility.HtmlEncode(stringToSearch);

                    // The "@" test trims only whitespace, while the text that gets shown has its
                    // surrounding double quotes removed and is HTML-encoded.
                    if (item.Text.Expression.Trim().StartsWith("@"))
                    {
                        html = html + GetHtmlItemsTags(item.Text.Expression.Trim(), sName, ref j);
                    }
                    else
                    {
                        // Removes the legend style's closing quote, adds the direction
                        // declaration, then closes the attribute again.
                        valueItems = GetLegendStyle.Substring(0, GetLegendStyle.Length - 1) + sDirection + "\"";
                        html = html + $"\t\t\t\t<option id=\"opt{j}{sName}\" {valueItems} value='{sTxtHtml}'>{sTxtHtml}</option>";
                        j++;
                    }
                }

                html = html + "\t\t\t</select>\n";
                return html;
            }
        }

        //############################################################
        // Html Properties
        //############################################################
        private string GetHtmlInputEnabled()
        {

            string
                 align_items = "",
                 Num_ = "",
                 Form_ = "",
                  strStyle = "";

            if (ItemsList.SelectedIndexVertical == 0) { align_items = "Start"; }
            else { if (ItemsList.SelectedIndexVertical == 1) { align_items = "Center"; } else { if (ItemsList.SelectedIndexVertical == 2) { align_items = "Flex-end"; } } }

            if (ItemsList.SelectedIndexHorizontal == 0) { Num_ = "Left"; }
            else { if (ItemsList.SelectedIndexHorizontal == 1) { Num_ = "Center"; } else { if (ItemsList.SelectedIndexHorizontal == 2) { Num_ = "Right"; } } }

            Form_ = "align-items:" + align_items + "; Text-align-last:" + Num_ + ";";
            int iIndex = GetLegendStyle.Length - GetLegendStyle.IndexOf("\"") - 2;

            // The box sits 1px inside the control's location and is 21px narrower and 2px shorter.
            // The background is sized to the same reduced area. For a 120x30 control this gives
            // width 99px and height 28px.
            strStyle = "position:absolute; top:" + ((int)Location.Top.Value + 1) + "px; left:" + ((int)Location.Left.Value + 1) + "px; width:" + (Math.Round((decimal)Size._Width, 0) - 21) + "px; height:" + (Math.Round((decimal)Size._Height, 0) - 2) + "px; z-index: " + ZIndex + ";" + Background.GetHTML("background", Size._Width - 21, Size._Height - 2, ParentDocument?.WebRelativePath) + ";" +  "border-radius:" + (CornerRadius?.CornerRadius ?? 0).ToString() + "px; border-color:black; color:" + Foreground.GetSelectedColorHexaWithOpacity() + "; outline:none;"  + Form_ + GetLegendStyle.Substring(GetLegendStyle.IndexOf("\"") + 1, iIndex);
            // The returned attribute has no closing quote, so the caller has to add one.
            return " style=" + "\"" + strStyle;
        }
    }
}
