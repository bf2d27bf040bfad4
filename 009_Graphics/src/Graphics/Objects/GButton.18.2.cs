/*
 * Produces the HTML markup that stands for this button when it is exported to a web page. The
 * getter first works out the image URL, whether the button is disabled, and the pixel height of
 * the font. The content style index then picks the inner layout: text only, image only, or one of
 * four text-and-image arrangements sized from the button's own width and height. That inner markup
 * is finally wrapped in either a checkbox with a label or a plain button element, along with the
 * action class, tooltip, style and vertical alignment.
 */
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Text;
using WPFHelpers;

namespace Graphics.Objects
{
    /// <summary>
    /// Button value.
    /// </summary>
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Get Value
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                // The content-style settings supply both the picture file and the chosen layout
                // index; every later branch reads these two values.
                var filePath = buttonContentStyle.SrcFile;
                var contentStyle = buttonContentStyle.ContentStyle.SelectedIndex;
                // With no parent document the image URL gets no prefix and is left relative to the
                // page.
                var webRelativePath = ParentDocument != null ? ParentDocument.WebRelativePath : "";
                var imgSrc = string.Empty;
                // An empty string means enabled; the two lines below test for that empty value to
                // decide whether to add the no-text-selection CSS.
                var disabled = IsEnabled.ExpressionBool ? "" : "disabled";
                var cssStyle = disabled == "" ? "" : "-moz-user-select: none; -webkit-user-select: none; -ms-user-select:none; user-select:none;-o-user-select:none";
                // The drag attribute is empty when the button is enabled, and it is only placed on
                // the tables built in layouts 4 and 5.
                var drag = disabled == "" ? "" : " style=\"" + cssStyle + "\"";
                // An empty raw path makes the later Paths.Exists check fail, which sends a missing
                // picture down the text-only branch.
                var imgFilePathRaw = filePath == null ? string.Empty : filePath.Path;

                // An image URL is only built when the layout index is not zero, because style 0
                // shows text alone.
                if (contentStyle != 0)
                {
                    if (filePath != null && !string.IsNullOrEmpty(filePath.SourceFile))
                    {
                        // Removes the project folder prefix and turns backslashes into forward
                        // slashes, leaving the path below the project as a web-style relative
                        // path.
                        var imgRelativePath = imgFilePathRaw.Replace(Paths.ProjectPath, "").Replace('\\', '/');
                        var fileName = System.IO.Path.GetFileName(imgRelativePath);
                        var validFileName = WPFHelper.RemoveInvalidCharacters(fileName, true);
                        // Puts the name returned by RemoveInvalidCharacters back into the path, so
                        // the URL uses that cleaned name.
                        imgRelativePath = imgRelativePath.Replace(fileName, validFileName);
                        imgSrc = webRelativePath + imgRelativePath;
                    }
                    else
                    {
                        // When no source file is set, a transparent placeholder image under the
                        // htmlImages folder is used.
                        imgSrc = webRelativePath + "htmlImages\\TransparentImage.png";
                    }
                }

                var h = "";

                // fontHeight starts as the nominal size. For a positive size it becomes the
                // rendered line height of the family at that pixel size, which is usually a little
                // larger. For zero or negative sizes the size cut to a whole number is used.
                var fontSize = Format.Size;
                // Used below to leave room for one text line when the image is sized against the
                // button width.
                var fontHeight = (int)fontSize;
                if (fontSize > 0)
                {
                    // The font exists only to measure its height and is disposed straight after
                    // reading it.
                    var font = new System.Drawing.Font(Format.Family, float.Parse(fontSize.ToString()), System.Drawing.GraphicsUnit.Pixel);
                    fontHeight = font.Height;
                    font.Dispose();
                }

                var name = Name.Text;

                // Style 0, or a picture that is not on disk, falls back to text. In that case
                // image-only style 1 produces empty content, and any other style shows the
                // expression text.
                if (contentStyle == 0 || !Paths.Exists(imgFilePathRaw))
                {
                    h = contentStyle == 1 ? string.Empty : expression.Expression;
                }
                else
                {
                    // Index values outside 1 to 5 match no case, so the content stays empty.
                    switch (contentStyle)
                    {
                        case 1:
                            if (filePath != null)
                                h = "<img src='" + imgSrc + "' style=\"margin: auto; max-width: 100%; max-height: 100%; vertical-align: middle; object-fit: contain; display: block;\" decoding='async'/>";
                            break;

                        case 2:
                            // Layout 2 places a text row above an image row. The NoWrap choice
                            // becomes CSS nowrap, and every other wrapping value becomes normal.
                            h = "\n<center>\n\t<table>\n\t\t<tr>\n\t\t\t<td id=\"td" + name + "\" accessKey=\"innerChild\" style=\"overflow:hidden; text-overflow: ellipsis; text-align: center; white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>\n\t\t</tr>";

                            if (filePath != null)
                            {
                                // The file is opened only to read its pixel dimensions; the using
                                // block releases the file handle.
                                using (var img = System.Drawing.Image.FromFile(imgFilePathRaw))
                                {
                                    // For a wide button the image width is half the button height,
                                    // so a 200×80 button gives 40px. A portrait image also gets an
                                    // explicit height of Size._Height × width/height, so a 50×100
                                    // image gives 40px.
                                    if (Size._Width > Size._Height)
                                    {
                                        var imgWidth = Convert.ToInt32(Math.Round(Size._Height / 2d));
                                        if (img.Height <= img.Width)
                                        {
                                            h += "\n\t\t<tr style=\"text-align: center; vertical-align: middle;\">\n\t\t\t<td accessKey=\"innerChild\" style=\"display: inline-block;\"><img src='" + imgSrc + "' align='left' style=\" width:" + imgWidth + "px; height: auto; object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";
                                        }
                                        else
                                        {
                                            h += "\n\t\t<tr style=\"text-align: center; vertical-align: middle;\">\n\t\t\t<td accessKey=\"innerChild\" style=\"display: inline-block;\"><img src='" + imgSrc + "' align='left' style=\" width:" + imgWidth + "px; height:" + (int)(Size._Height * ((double)img.Width / (double)img.Height)) + "px;object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";
                                        }
                                    }
                                    else
                                    {
                                        // For a square or tall button the base height is the width
                                        // minus the font height, and fontFormat.Size is then
                                        // subtracted again. For example, width 100, fontHeight 19
                                        // and size 16 give 81, then 65px. A landscape image also
                                        // gets width Size._Width × height/width.
                                        var imgHeight = Convert.ToInt32(Math.Round(Size._Width - fontHeight));
                                        if (img.Width <= img.Height)
                                        {
                                            h += "\n\t\t<tr style=\"text-align: center; vertical-align: middle;\">\n\t\t\t<td accessKey=\"innerChild\" style=\"display: inline-block;\"><img src='" + imgSrc + "' align='left' style=\" width: auto; height:" + (imgHeight - (int)fontFormat.Size) + "px;object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";
                                        }
                                        else
                                        {
                                            h += "\n\t\t<tr style=\"text-align: center; vertical-align: middle;\">\n\t\t\t<td accessKey=\"innerChild\" style=\"display: inline-block;\"><img src='" + imgSrc + "' align='left' style=\" width:" + (int)(Size._Width * ((double)img.Height / (double)img.Width)) + "px; height:" + (imgHeight - (int)fontFormat.Size) + "px;object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";
                                        }
                                    }
                                }
                            }
                            // Closes the table and center block that were opened at the start of
                            // layout 2.
                            h += "\n\t</table>\n</center>\n";
                            break;

                        case 3:
                            {
                                // Layout 3 puts the text and the image side by side in one row,
                                // text first, and each cell is capped at half the button width, so
                                // 200 gives 100px.
                                var maxWidth = "max-width: " + Convert.ToInt32(Math.Round(Size._Width / 2d)) + "px; ";
                                h = "\n<center>\n\t<table>\n\t\t<tr>\n\t\t\t<td id=\"td" + name + "\" accessKey=\"innerChild\" style=\"overflow:hidden; vertical-align:central; text-overflow: ellipsis; " + maxWidth + "white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>";

                                if (filePath != null)
                                {
                                    // The image is capped at (width − fontHeight − 5)/2 wide and
                                    // at 10px under the button height. For example, (200 − 19 −
                                    // 5)/2 gives 88px.
                                    var imgMaxWidth = Convert.ToInt32(Math.Round((Size._Width - fontHeight - 5d) / 2d));
                                    h += "\n\t\t\t<td accessKey=\"innerChild\" style=\"" + maxWidth + ";display: block;\"><img src='" + imgSrc + "' align='left' style=\"max-width:" + imgMaxWidth + "px; max-height:" + Convert.ToInt32(Size._Height - 10d) + "px;object-fit: contain;\" decoding='async'/></td>";
                                }
                                h += "\n\t\t</tr>\n\t</table>\n</center>\n";
                            }
                            break;

                        case 4:
                            // Layout 4 stacks an image row above the text row, and the table takes
                            // the no-select style when the button is disabled.
                            h = "\n\t<table" + drag + ">";
                            if (filePath != null)
                            {
                                if (Size._Width > Size._Height)
                                {
                                    var imgWidth = Convert.ToInt32(Math.Round(Size._Height / 2d));
                                    // The image height here is read from Size.Height rather than
                                    // Size._Height, which every other layout uses.
                                    h += "\n\t\t<tr style=\"text-align: center; vertical-align: middle;\">\n\t\t\t<td accessKey=\"innerChild\" style=\"display: inline-block;\"><img src='" + imgSrc + "' align='left' style=\" width:" + imgWidth + "px; height:" + Size.Height + "px;object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";
                                }
                                else
                                {
                                    var imgHeight = Convert.ToInt32(Math.Round(Size._Width - fontHeight));
                                    h += "\n\t\t<tr style=\"text-align: center; vertical-align: middle;\">\n\t\t\t<td accessKey=\"innerChild\" style=\"display: inline-block;\"><img src='" + imgSrc + "' align='left' style=\" width:" + Size._Width + "px; height:" + (imgHeight - (int)fontFormat.Size) + "px;object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";
                                }
                            }
                            // The text row comes after the optional image row and closes the table
                            // and center markup.
                            h += "\n\t\t<tr>\n\t\t\t<td id=\"td" + name + "\" accessKey=\"innerChild\" style=\"overflow:hidden; text-overflow: ellipsis; text-align: center; white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>\n\t\t</tr>\n\t</table>\n</center>\n";
                            break;

                        case 5:
                            {
                                var maxWidth = "max-width: " + Convert.ToInt32(Math.Round(Size._Width / 2d)) + "px; ";
                                // Layout 5 mirrors layout 3 but puts the image cell to the left of
                                // the text cell.
                                h = "\n<center>\n\t<table" + drag + ">\n\t\t<tr>";

                                if (filePath != null)
                                {
                                    var imgMaxWidth = Convert.ToInt32(Math.Round((Size._Width - fontHeight - 5d) / 2d));
                                    h += "\n\t\t\t<td accessKey=\"innerChild\" style=\"" + maxWidth + ";display: block;\"><img src='" + imgSrc + "' align='left' style=\"max-width:" + imgMaxWidth + "px; max-height:" + Convert.ToInt32(Size._Height - 10d) + "px;object-fit: contain;\" decoding='async'/></td>";
                                }
                                h += "\n\t\t\t<td id=\"td" + name + "\" accessKey=\"innerChild\" style=\"overflow:hidden; vertical-align:central; text-overflow: ellipsis; " + maxWidth + "white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>";
                                h += "\n\t\t</tr>\n\t</table>\n</center>\n";
                            }
                            break;
                    }
                }

                var r = new StringBuilder();
                var tooltipval = GetTooltipValue();
                // HTMLActionClass is called twice, and a class attribute is written only when it
                // returns a non-empty value.
                var td = string.IsNullOrEmpty(HTMLActionClass()) ? "" : " class=\"" + HTMLActionClass() + "\" ";

                // A toggle button becomes a checkbox whose label holds the style and the content.
                // The label's for attribute points at the input id, so clicking the content
                // switches the checkbox, and the label id is "lbl" plus the name.
                if (ButtonToggleButton.ToggleButton.Value)
                {
                    r.AppendLine(string.Format("\n\t<input{0} id=\"{1}\"  title='{5}' type=\"checkbox\" data-vertical-align=\"{4}\" /><label for=\"{1}\" id=\"lbl{1}\" {2}>{3}</label>", td, name, GetStyle, h, TextVerticalAlign.SelectedValue, tooltipval));
                }
                else
                {
                    // A non-toggle button uses type="button", so clicking it does not submit an
                    // enclosing form. The tooltip goes in a single-quoted title attribute.
                    r.AppendLine(string.Format("<button {0} id=\"{1}\"  title='{5}'  type=\"button\" {2} data-vertical-align=\"{4}\">{3}</button>", td, name, GetStyle, h, TextVerticalAlign.SelectedValue, tooltipval));
                }
                // The StringBuilder holds one line, and AppendLine gives it a trailing line break.
                return r.ToString();
            }
        }
    }
}
