/*
 * Builds the HTML markup that renders a button from its content style, text expression, optional
 * image file and size. The content style index chooses the layout: 0 text only, 1 image only, 2
 * text above image, 3 text beside image, 4 image above text, 5 image beside text. The image path
 * is turned into a web-relative one, and the font's measured pixel height is used to size the
 * image cells. The finished content is wrapped in a checkbox input plus label when toggle mode is
 * on, or in a button element otherwise, with class, style, tooltip and vertical-align attributes.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using WPFHelpers;
using Window = System.Windows.Window;

namespace Graphics.Objects
{
	public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
	{
		/// <summary>
		/// Stringa html utilizzata come body.
		/// </summary>
		public override string HTMLBodyCode
		{
			get
			{
				GBrowser gBackground = buttonContentStyle.SrcFile;
				int vContentStyle = buttonContentStyle.ContentStyle.SelectedIndex;
				string webRelativePath = ParentDocument != null ? ParentDocument.WebRelativePath : "";
				string pictureFileRelative = string.Empty;
				// An empty string means enabled. Only a disabled button gets the CSS that blocks
				// text selection.
				string sDisabled = IsEnabled.ExpressionBool ? "" : "disabled";
				string IsEnabledDisable = sDisabled == "" ? "" : "-moz-user-select: none; -webkit-user-select: none; -ms-user-select:none; user-select:none;-o-user-select:none";

				// This style attribute is added to the tables of styles 4 and 5, and only when the
				// button is disabled.
				string MiddleImage = sDisabled == "" ? "" : " style=\"" + IsEnabledDisable + "\"";
				string FullPictureFile = gBackground != null ? gBackground.Path : string.Empty;

				// A path is computed only for styles that show an image. With no source file, a
				// transparent placeholder under htmlImages is used.
				if (vContentStyle != 0)
				{
					if ((gBackground == null) || string.IsNullOrEmpty(gBackground.SourceFile))
					{
						pictureFileRelative = webRelativePath + "htmlImages\\TransparentImage.png";
					}
					else
					{
						// Removes the project path prefix and switches to forward slashes. The
						// file name part is then swapped for a copy without invalid characters.
						string VVal = FullPictureFile.Replace(Paths.ProjectPath, "").Replace('\\', '/');
						string RealName = Path.GetFileName(VVal);
						string VDest = RealName.Replace(RealName, WPFHelper.RemoveInvalidCharacters(RealName, true));
						VVal = VVal.Replace(RealName, VDest);
						pictureFileRelative = webRelativePath + VVal;
					};
				};

				string Message = "";
				double ImageTotaSize = Format.Size;
				// Starts as the truncated font size. When the size is positive it is replaced by
				// the measured line height of that family at that pixel size.
				int multibyteSize = (int)ImageTotaSize;
				if (ImageTotaSize > 0)
				{
					System.Drawing.Font measureFont = new System.Drawing.Font(Format.Family, float.Parse(ImageTotaSize + ""), GraphicsUnit.Pixel);
					multibyteSize = measureFont.Height;
					measureFont.Dispose();
				};
				string elementName = Name.Text;

				string vStyle = "";
				// Side-by-side styles cap each cell at half the button width, e.g. width 150 gives
				// "max-width: 75px; ".
				if ((vContentStyle == 3) || (vContentStyle == 5))//Text and image side by side
				{
					vStyle = "max-width: " + int.Parse(Math.Round(Size._Width / 2d) + "") + "px; ";
				};

				if (vContentStyle == 0) //Text only
				{
					Message = expression.Expression;
				}
				else if (!Paths.Exists(FullPictureFile))
				{
					Message = vContentStyle == 1 ? string.Empty : expression.Expression;
				}
				else
				{
					// The opening fragment ends inside the img style attribute and the closing
					// fragment begins with "px;", so each caller appends a number between them.
					string imageRowStart = "\n\t\t<tr style=\"text-align: center; vertical-align: middle;\">\n\t\t\t<td accessKey=\"innerChild\" style=\"display: inline-block;\"><img src='" + pictureFileRelative + "' align='left' style=\"";
					string imageRowEnd = "px;object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";

					switch (vContentStyle)
					{
						case 1: //Image only
							if (gBackground != null)
							{
								Message = "<img src='" + pictureFileRelative + "' style=\"margin: auto; max-width: 100%; max-height: 100%; vertical-align: middle; object-fit: contain; display: block;\" decoding='async'/>";
							};
							break;

						case 2: //Text above image
							Message = "\n<center>\n\t<table>\n\t\t<tr>\n\t\t\t<td id=\"td" + elementName + "\" accessKey=\"innerChild\" style=\"overflow:hidden; text-overflow: ellipsis; text-align: center; white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>\n\t\t</tr>";
							if (gBackground != null)
							{
								// The image is loaded from disk only to compare its width and
								// height. The using block disposes it.
								using (System.Drawing.Image image = System.Drawing.Image.FromFile(FullPictureFile))
								{
									// For a wide button the image width is half the button height,
									// e.g. 200x100 gives 50px. A taller-than-wide image also gets
									// a height of button height times its width/height ratio.
									if (Size._Width > Size._Height)
									{
										int imageWidth = int.Parse(Math.Round(Size._Height / 2d) + "");
										if (image.Height <= image.Width)
										{
											Message += imageRowStart + " width:" + imageWidth + "px; height: auto; object-fit: contain;\" decoding='async'/></td>\n\t\t</tr>";
										}
										else
										{
											Message += imageRowStart + " width:" + imageWidth + "px; height:" + (int)(Size._Height * (image.Width / (double)image.Height)) + imageRowEnd;
										};
									}
									else
									{
										// For a tall or square button the image height is the
										// rounded width minus the measured font height, minus
										// fontFormat.Size. For example, width 100, measured 15 and
										// size 12 give 73.
										int imageHeight = int.Parse(Math.Round(Size._Width - multibyteSize) + "") - (int)Convert.ToDouble(fontFormat.Size);
										if (image.Width <= image.Height)
										{
											Message += imageRowStart + " width: auto; height:" + imageHeight + imageRowEnd;
										}
										else
										{
											Message += imageRowStart + " width:" + (int)(Size._Width * (image.Height / (double)image.Width)) + "px; height:" + imageHeight + imageRowEnd;
										};
									};
								};
							};
							Message += "\n\t</table>\n</center>\n";
							break;

						case 3: //Text and image side by side
							Message = "\n<center>\n\t<table>\n\t\t<tr>\n\t\t\t<td id=\"td" + elementName + "\" accessKey=\"innerChild\" style=\"overflow:hidden; vertical-align:central; text-overflow: ellipsis; " + vStyle + "white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>";
							if (gBackground != null)
							{
								// The image cell gets max-width round((width - font height - 5) /
								// 2) and max-height height - 10. For example, 200x60 with font
								// height 15 gives 90px and 50px.
								Message += "\n\t\t\t<td accessKey=\"innerChild\" style=\"" + vStyle + ";display: block;\"><img src='" + pictureFileRelative + "' align='left' style=\"max-width:" + int.Parse(Math.Round((Size._Width - multibyteSize - 5d) / 2d) + "") + "px; max-height:" + Convert.ToInt32(Size._Height - 10d) + "px;object-fit: contain;\" decoding='async'/></td>";
							};
							Message += "\n\t\t</tr>\n\t</table>\n</center>\n";
							break;

						case 4: //Image above text
							// The image row is emitted before the text row. The text row is
							// appended after the image block even when no image object exists.
							Message = "\n\t<table" + MiddleImage + ">";
							if (gBackground != null)
							{
								if (Size._Width > Size._Height)
								{
									// A wide button uses half its height as the image width, with
									// Size.Height as the height.
									Message += imageRowStart + " width:" + int.Parse(Math.Round(Size._Height / 2d) + "") + "px; height:" + Size.Height + imageRowEnd;
								}
								else
								{
									Message += imageRowStart + " width:" + Size._Width + "px; height:" + (int.Parse(Math.Round(Size._Width - multibyteSize) + "") - (int)Convert.ToDouble(fontFormat.Size)) + imageRowEnd;
								};
							};
							Message += "\n\t\t<tr>\n\t\t\t<td id=\"td" + elementName + "\" accessKey=\"innerChild\" style=\"overflow:hidden; text-overflow: ellipsis; text-align: center; white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>\n\t\t</tr>\n\t</table>\n</center>\n";
							break;

						case 5: //Image and text side by side
							// Same cells as style 3, but the image cell is appended before the
							// text cell.
							Message = "\n<center>\n\t<table" + MiddleImage + ">\n\t\t<tr>";
							if (gBackground != null)
							{
								Message += "\n\t\t\t<td accessKey=\"innerChild\" style=\"" + vStyle + ";display: block;\"><img src='" + pictureFileRelative + "' align='left' style=\"max-width:" + int.Parse(Math.Round((Size._Width - multibyteSize - 5d) / 2d) + "") + "px; max-height:" + Convert.ToInt32(Size._Height - 10d) + "px;object-fit: contain;\" decoding='async'/></td>";
							};
							Message += "\n\t\t\t<td id=\"td" + elementName + "\" accessKey=\"innerChild\" style=\"overflow:hidden; vertical-align:central; text-overflow: ellipsis; " + vStyle + "white-space: " + (textWrapping.SelectedValue == StringTable.TextWrappingNoWrap ? "nowrap" : "normal") + ";word-break: break-word;\">" + expression.Expression + "</td>";
							Message += "\n\t\t</tr>\n\t</table>\n</center>\n";
							break;

						default:
							break;
					};
				};

				StringBuilder result = new StringBuilder();
				string vTooltipValue = GetTooltipValue();

				string vClass;
				// The class attribute is emitted only when HTMLActionClass returns a non-empty
				// value, padded with spaces for the format strings below.
				if (String.IsNullOrEmpty(HTMLActionClass()))
				{
					vClass = "";
				}
				else
				{
					vClass = " class=\"" + HTMLActionClass() + "\" ";
				}

				// Toggle mode renders a checkbox whose label carries the style and the content,
				// tied to it through the id. Otherwise a plain button element is used. In both
				// templates, {0} is the class, {1} the name, {2} the style, {3} the content, {4}
				// the vertical alignment and {5} the tooltip, which sits inside single quotes.
				if (ButtonToggleButton.ToggleButton.Value)
				{
					result.AppendLine(string.Format("\n\t<input{0} id=\"{1}\"  title='{5}' type=\"checkbox\" data-vertical-align=\"{4}\" /><label for=\"{1}\" id=\"lbl{1}\" {2}>{3}</label>", vClass, elementName, GetStyle, Message, TextVerticalAlign.SelectedValue, vTooltipValue));
				}
				else
				{
					result.AppendLine(string.Format("<button {0} id=\"{1}\"  title='{5}'  type=\"button\" {2} data-vertical-align=\"{4}\">{3}</button>", vClass, elementName, GetStyle, Message, TextVerticalAlign.SelectedValue, vTooltipValue));
				}
				return result.ToString();
			}
		}
	}
}
