/*
 * Runs the menu items bound to a hot key and renders the menu as an HTML style block plus body
 * markup. ExecuteHotKey fires leaf items mapped to the key, executing each ancestor's logical
 * unit, nearest first, before the item's own. HTMLHeadCode builds CSS classes named after the
 * menu, with layout chosen by orientation. HTMLBodyCode wraps the list markup from
 * MenuConfig.GetHTMLMenuCode in a positioned div. The field layoutPass is shared: while it is
 * zero, HTMLHeadCode calls FromGTree on the tree items, then caps layoutPass at the control width
 * and uses it as item and submenu width.
 */
using System;
using System.Linq;

using ConfigSuite.Internationalization;

using Graphics.Objects.Properties;


namespace Graphics.Objects
{
	public partial class GMenu : AbstractObjectWithItems,
						 System.ICloneable
	{
        public override void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action)
        {
            try
            {
                // Returns without doing anything if the edit permission check fails, the menu is
                // disabled, or the action is anything other than a key press.
                if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                    return;

                if (!IsEnabled.ExpressionBool)
                    return;

                if (action != HotKeyExecuteAction.KeyPressed)
                    return;

                foreach (var item in hotKeyItems[hotKey])
                {
                    // Items with children are skipped, so only leaf items fire.
                    if (item.Items.Count > 0)
                        continue;

                    GTreeItem child = item;
                    // Climbs toward the root, executing every ancestor whose Parent.Value is
                    // non-null before the leaf itself.
                    while (child.Parent.Value != null)
                    {
                        GTreeItem parent = child.Parent;

                        if (parent.Logic.LogicalUnit != null)
                        {
                            if (!parent.Logic.LogicalUnit.IsSubscribed)
                                parent.Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(parent.Logic.LogicalUnit), true);

                            parent.Logic.LogicalUnit.Execute(parent.Logic.LogicalUnit);
                        }

                        child = parent;
                    }

                    if (!item.Logic.LogicalUnit.IsSubscribed)
                        item.Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(item.Logic.LogicalUnit), true);

                    item.Logic.LogicalUnit.Execute(item.Logic.LogicalUnit);
                }
            }
            catch (Exception) { }
        }

        #region HTML

        public override string HTMLHeadCode
		{
			get
			{
				string h = "";

                // Orientation is detected by comparing the selected value with the localized
                // string-table entry.
                bool isHorizontal = Orientation.SelectedValue == StringTable.GMenuOrientation_Horizontal;

                string back = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath);
				string foreground = foregroundBrush.GetSelectedColorHexaWithOpacity();
				string txt = font.CSSFontCode;

				h = "\t\t<style>\n";
				h += $"\t\t\t.{Name.Text} {{ padding:0; margin:0; list-style:none; position:relative; z-index:500; {back}; }}\n";
				h += $"\t\t\t.{Name.Text}.clearfix:after {{ content:'.'; display:block; clear:both; height:0; line-height:0; font-size:0; visibility:hidden; overflow:hidden; }}\n";
				h += $"\t\t\t.{Name.Text}.menu a {{ text-decoration:none; display:block; padding:6px; color: {foreground}; {txt} }}\n";
                if (isHorizontal)
                {
                    h += "\t\t\t#" + Name.Text + " { white-space: nowrap; }\n";
                    h += $"\t\t\t#{Name.Text}.menu > li {{ display: inline-block; }}\n";
				}
                else
                {
                    if (layoutPass == 0)
                        FromGTree(menuConfig.TreeViewItems);

                    // Caps the width at the control width, e.g. layoutPass 180 with a width of 150
                    // gives "width:150px".
                    layoutPass = Math.Min(layoutPass, (int)Size.Width.Value.Value);
                    h += $"\t\t\t#{Name.Text}.menu li {{ position:relative; width:{layoutPass}px; }}\n";
                }

				// Replacing "background-color" with "background" turns the pressed brush's CSS
				// into the shorthand property.
				h += "\t\t\t#" + Name.Text + ".menu > li:hover { " + PressedBrush.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath).Replace("background-color", "background") + "; }\n";

				h += "\t\t\t#" + Name.Text + ".menu li:hover > .sub-menu { display:block; }\n";

				// For an image brush, submenus get a plain white background; any other brush is
				// re-rendered at layoutPass by maxItemHeight.
				string subBack = Background.SelectedBrush is System.Windows.Media.ImageBrush
					? "background: white"
					: Background.GetHTML("background", layoutPass, maxItemHeight, ParentDocument?.WebRelativePath);

                if (isHorizontal)
				{
                    if (layoutPass == 0)
                        FromGTree(menuConfig.TreeViewItems);

                    layoutPass = Math.Min(layoutPass, (int)Size.Width.Value.Value);

					h += "\t\t\t#" + Name.Text + ".sub-menu { display: none; position: absolute; width: " + layoutPass + "px; " + subBack + "; }\n";
				}
				else
				{
					// Vertical submenus open beside their parent item at left:99%, overlapping it
					// by one percent.
					h += "\t\t\t#" + Name.Text + ".sub-menu { display: none; position: absolute; top:0; left:99%; " + subBack + "; }\n";
				}
				h += "\t\t\t#" + Name.Text + ".sub-menu li:hover { " + PressedBrush.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath).Replace("background-color", "background") + "; }\n";
				h += "\t\t\t#" + Name.Text + ".sub-menu .sub-menu { top:0; left:99%; }\n";
				
                h += "\t\t</style>\n\n";

				return h;
			}
		}


		public override string HTMLBodyCode
		{
			get
			{
				string t="", l="", h="", f="";

				double d;
				System.Drawing.Font font;

				d = Location._Left;
				// "F0" rounds to whole pixels, so a left of 12.6 becomes "13".
				l = d.ToString("F0");
				d = Location._Top;
				t = d.ToString("F0");
				d = Size._Width;
				f = d.ToString("F0");
				d = Size._Height;
				h = d.ToString("F0");
				
				string r = $"\t\t\t\t<div id=\"div{Name.Text}\" style=\"position: absolute; left: {l}px; top: {t}px;\">" +
                           $"<ul class=\"{Name.Text} menu clearfix\" id=\"{Name.Text}\" name=\"{Name.Text}\" title=\"{GetTooltipValue()}\"  style=\"position: unset; height: {h}px; width: {f}px; overflow: auto; z-index: {ZIndex}\">\n";

				// A GDI font built from the format's family and point size is passed to
				// GetHTMLMenuCode, and it is disposed right after that call.
				font = new System.Drawing.Font(this.Format.Family, float.Parse(this.Format.Size.ToString()), System.Drawing.GraphicsUnit.Point);
				
				r += MenuConfig.GetHTMLMenuCode("\t\t\t\t", Name.Text, ParentDocument.WebRelativePath, font, Orientation.SelectedValue == StringTable.GMenuOrientation_Horizontal);

				font.Dispose();
				font = null;
				
                r += "\t\t\t\t</ul></div>\n\n";
                return r;
			}
		}

		#endregion
	}
}
