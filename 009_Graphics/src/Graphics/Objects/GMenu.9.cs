/*
 * Runs menu logic for hot keys and renders the menu as HTML: a style block and a positioned list.
 * ExecuteHotKey finds the tree items bound to a key and executes each leaf's logical unit after
 * the units of its ancestors. HTMLHeadCode writes CSS whose class and id selectors are the menu
 * name, so they match the markup HTMLBodyCode emits. In both orientations it relies on
 * cachedWidth, which it fills through FromGTree when still zero and then clamps to the control
 * width.
 */
using ConfigSuite.AttributeHelper;
using System;
using Kernel.Security;
using ConfigSuite.Internationalization;
using System.Web;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        /// <summary>
        /// Acts only when the user may act on this object, the enabled expression is true and the
        /// key went down. Any exception is caught and discarded, so items after the one that threw
        /// are not run.
        /// </summary>
        public override void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action)
        {
            try
            {
                if (PermissionHandler.CanEditDoAction(this) && IsEnabled.ExpressionBool)
                {
                    if (action == HotKeyExecuteAction.KeyDown)
                    {
                        // Only leaves fire: an item registered for this key that has children is
                        // skipped.
                        foreach (GTreeItem hotKeyItem in hotKeyItems[hotKey])
                        {
                            // Seuls les éléments sans enfants sont exécutés
                            if (hotKeyItem.Items.Count > 0)
                                continue;

                            // The walk starts at the nearest parent and climbs to the root, so
                            // ancestors run innermost first and the leaf runs last. For example,
                            // Root > File > Save runs File, then Root, then Save.
                            GTreeItem currentObject = hotKeyItem;

                            // Exécution des parents
                            while (currentObject.Parent.Value != null)
                            {
                                GTreeItem parentObject = currentObject.Parent;

                                // A parent without a logical unit is passed over. Before Execute,
                                // an unsubscribed unit is subscribed to the engine under the id
                                // from GetLogicID, and each unit receives itself as the single
                                // argument.
                                if (parentObject.Logic.LogicalUnit != null)
                                {
                                    // Souscription à la variable du parent si nécessaire
                                    if (!parentObject.Logic.LogicalUnit.IsSubscribed)
                                        parentObject.Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(parentObject.Logic.LogicalUnit), true);

                                    parentObject.Logic.LogicalUnit.Execute(new object[] { parentObject.Logic.LogicalUnit });
                                }

                                currentObject = parentObject;
                            }

                            // Souscription à la variable si nécessaire
                            if (!hotKeyItem.Logic.LogicalUnit.IsSubscribed)
                                hotKeyItem.Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(hotKeyItem.Logic.LogicalUnit), true);

                            // Exécution de l'élément courant
                            hotKeyItem.Logic.LogicalUnit.Execute(new object[] { hotKeyItem.Logic.LogicalUnit });
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        public override string HTMLHeadCode
        {
            get
            {
                string Code = "";

                // Orientation is compared against the localized label for horizontal, so any other
                // value takes the vertical layout.
                bool IsHorizontal = (Orientation.SelectedValue == StringTable.GMenuOrientation_Horizontal);

                // Background CSS for the menu itself, sized to the control.
                string CodeSize = Background.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath);

                string CodeForegroundColor = foregroundBrush.GetSelectedColorHexaWithOpacity(null, null);

                Code = "\t\t<style>\n";
                Code += $"\t\t\t.{Name.Text} {{ padding:0; margin:0; list-style:none; position:relative; z-index:500; {CodeSize}; }}\n";
                Code += $"\t\t\t.{Name.Text}.clearfix:after {{ content:'.'; display:block; clear:both; height:0; line-height:0; font-size:0; visibility:hidden; overflow:hidden; }}\n";
                Code += $"\t\t\t.{Name.Text}.menu a {{ text-decoration:none; display:block; padding:6px; color: {CodeForegroundColor}; {font.CSSFontCode} }}\n";

                if (IsHorizontal)
                {
                    Code += $"\t\t\t#{Name.Text} {{ white-space: nowrap; }}\n";
                    Code += $"\t\t\t#{Name.Text}.menu > li {{ display: inline-block; }}\n";
                }
                else
                {
                    // Parcours de l'arbre
                    if (cachedWidth == 0)
                        FromGTree(menuConfig.TreeViewItems);

                    // The clamp is stored back into cachedWidth. With a tree width of 250 and a
                    // control width of 200, items get 200px, and later calls skip FromGTree
                    // because the value is no longer zero.
                    cachedWidth = Math.Min(cachedWidth, (int)Size.Width.Value.Value);

                    Code += $"\t\t\t#{Name.Text}.menu li {{ position:relative; width:{cachedWidth}px; }}\n";
                }

                // The pressed brush supplies the hover background, with background-color rewritten
                // to the background shorthand.
                Code += $"\t\t\t#{Name.Text}.menu > li:hover {{ {PressedBrush.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath).Replace("background-color", "background")}; }}\n";
                Code += $"\t\t\t#{Name.Text}.menu li:hover > .sub-menu {{ display:block; }}\n";

                string CodeSubMenuSize;
                // Sub-menus use plain white under an image background. Otherwise they use the
                // background brush rendered at cachedWidth by cachedHeight.
                if (Background.SelectedBrush is System.Windows.Media.ImageBrush)
                    CodeSubMenuSize = "background: white";
                else
                    CodeSubMenuSize = Background.GetHTML("background", cachedWidth, cachedHeight, ParentDocument?.WebRelativePath);

                if (IsHorizontal)
                {
                    // Parcours de l'arbre
                    if (cachedWidth == 0)
                        FromGTree(menuConfig.TreeViewItems);

                    cachedWidth = Math.Min(cachedWidth, (int)Size.Width.Value.Value);

                    // Horizontal sub-menus drop below their item, hidden until hover, at the
                    // clamped cached width.
                    Code += $"\t\t\t#{Name.Text}.sub-menu {{ display: none; position: absolute; width: {cachedWidth}px; {CodeSubMenuSize}; }}\n";
                }
                else
                {
                    // Vertical sub-menus open beside their item at left 99%, overlapping it by one
                    // percent.
                    Code += $"\t\t\t#{Name.Text}.sub-menu {{ display: none; position: absolute; top:0; left:99%; {CodeSubMenuSize}; }}\n";
                }

                // Submenu css
                Code += $"\t\t\t#{Name.Text}.sub-menu li:hover {{ {PressedBrush.GetHTML("background", Size._Width, Size._Height, ParentDocument?.WebRelativePath).Replace("background-color", "background")}; }}\n";
                // Deeper sub-menus open to the side in both orientations.
                Code += $"\t\t\t#{Name.Text}.sub-menu .sub-menu {{ top:0; left:99%; }}\n";

                Code += "\t\t</style>\n\n";

                return (Code);
            }
        }

        public override string HTMLBodyCode
        {
            get
            {
                string Code = "";
                // Corps de la page
                Code += $"\t\t\t\t<div id=\"div{Name.Text}\" style=\"position: absolute; left: {Location._Left.ToString("F0")}px; top: {Location._Top.ToString("F0")}px;\">";
                // The class list and id match the selectors written by HTMLHeadCode. Position and
                // size are formatted with F0, so they have no decimals.
                Code += $"<ul class=\"{Name.Text} menu clearfix\" id=\"{Name.Text}\" name=\"{Name.Text}\" title=\"{GetTooltipValue()}\"  style=\"position: unset; height: {Size._Height.ToString("F0")}px; width: {Size._Width.ToString("F0")}px; overflow: auto; z-index: {ZIndex}\">\n";

                // A drawing font is built from the format family and size and handed to the item
                // markup generator. It is disposed right after that call.
                System.Drawing.Font font = new System.Drawing.Font(Format.Family, float.Parse(Format.Size.ToString()));
                Code += MenuConfig.GetHTMLMenuCode("\t\t\t\t",Name.Text, ParentDocument.WebRelativePath, font, Orientation.SelectedValue == StringTable.GMenuOrientation_Horizontal);
                
                font.Dispose();
                font = null;


                Code += "\t\t\t\t</ul></div>\n\n";

                return (Code);
            }
        }
    }
}
