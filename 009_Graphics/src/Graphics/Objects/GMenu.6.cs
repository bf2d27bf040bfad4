/*
 * Styles and paints the menu's WPF items, runs a menu item's logical unit when it is clicked, and
 * copies the menu with its own property objects. PaintHeader colors the top-level items and passes
 * each item that has a submenu to ApplyBackgroundToMenuItems, which recurses through the nested
 * levels. Both use GetMenuItemStyle and the pressed brush. At runtime, property changes are queued
 * on the dispatcher; at design time they are handled at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using MenuScripts;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        private Style GetMenuItemStyle()
        {
            // Orientation index 0 selects the horizontal style key; any other index selects the
            // vertical one.
            string styleKey = Orientation.SelectedIndex == 0 ? "SmartViewMenuItemHorizontal" : "SmartViewMenuItemVertical";
            // Each call builds a new Style for MenuItem, based on the object style found under
            // that key.
            return new Style(typeof(MenuItem), GetObjectStyle(styleKey));
        }

        #region Kernel Access
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);

        }

        private void OnMenuItemClicked(object sender, RoutedEventArgs args)
        {
            // Clicks are ignored while this menu is not subscribed.
            if (!IsSubscribed)
            {
                return;
            }
            MenuItem menuItem = sender as MenuItem;
            // The item's Tag must hold a GTreeItem, or the cast throws.
            var logicalUnit = ((GTreeItem)menuItem.Tag).Logic.LogicalUnit;
            if (logicalUnit == null)
            {
                return;
            }
            if (!logicalUnit.IsSubscribed)
            {
                // The unit is subscribed on its first click, with this menu's engine and logic ID,
                // so that it can execute.
                logicalUnit.Subscribe(_engine, this, GetLogicID(logicalUnit), true);
            }
            // The unit is passed as the single argument to its own execution.
            logicalUnit.Execute(new object[] { logicalUnit });
        }


        #endregion
        public override Size getDefaultSize()
        {
            return new Size(120, 20);
        }

        public override Type getScriptWrapper()
        {
            return typeof(IMenu);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new MenuScript(this);
        }



        public override object Clone()
        {
            // After the base clone, each property object is replaced with its own Clone, so the
            // copy does not share them with the original.
            GMenu clone = (GMenu)base.Clone();
            clone.MenuConfig = this.MenuConfig.Clone() as GMenuConfig;
            clone.Format = this.Format.Clone() as GFont;
            clone.Background = this.Background.Clone() as GPropBrush;
            clone.Foreground = this.Foreground.Clone() as GPropBrush;
            clone.PressedBrush = this.PressedBrush.Clone() as GPropBrush;
            clone.Orientation = this.Orientation.Clone() as GPropCombo;
            return clone;
        }

        #region Display

        public void PaintHeader()
        {
            // The foreground color is written to MenuConfig before the items are painted.
            MenuConfig.FontColor = Foreground.SelectedBrush;

            Menu menu;
            // Component is either the Menu itself or a ContentControl that wraps it.
            if (Component is ContentControl)
            {
                menu = ((ContentControl)Component).Content as Menu;
            }
            else
            {
                menu = Component as Menu;
            }

            // An empty menu, or a menu whose only item has the sample title, is not painted. Two
            // items, or one item with another title, are painted.
            if (menu.Items.Count <= 1)
            {
                if (menu.Items.Count != 1)
                {
                    return;
                }
                if (((MenuItem)menu.Items[0]).Header.ToString() == StringTable.GMenu_SampleMenuItemTile)
                {
                    return;
                }
            }

            foreach (MenuItem menuItem in menu.Items)
            {
                // At design time, items are disabled.
                if (!Program.IsRuntime)
                {
                    menuItem.IsEnabled = false;
                }
                // The dynamic foreground is used only while subscribed; otherwise the selected
                // brush is used.
                menuItem.Foreground = IsSubscribed && Foreground.IsDynamic ? Foreground.ConvertToBrush(true) : Foreground.SelectedBrush;
                // Top-level items are transparent; only submenu items receive the Background
                // brush.
                menuItem.Background = Brushes.Transparent;
                if (menuItem.Items.Count > 0)
                {
                    ApplyBackgroundToMenuItems(menuItem);
                }
                menuItem.Style = GetMenuItemStyle();
                MenuItemSV selectableItem = menuItem as MenuItemSV;
                if (selectableItem != null)
                {
                    selectableItem.SelectedColor = pressedBrush.SelectedBrush;
                }
            }
        }

        private void ApplyBackgroundToMenuItems(MenuItem parentItem)
        {
            // Both brush kinds are checked once for each level, not once for each item.
            bool isImageBrush = Background.SelectedBrush is ImageBrush;
            bool isDynamicImageBrush = Background.ConvertToBrush(true) is ImageBrush;

            foreach (MenuItem menuItem in parentItem.Items)
            {
                menuItem.Foreground = IsSubscribed && Foreground.IsDynamic ? Foreground.ConvertToBrush(true) : Foreground.SelectedBrush;
                if (IsSubscribed && Background.IsDynamic)
                {
                    // When the background would be an image brush, submenu items get plain white
                    // instead.
                    menuItem.Background = isDynamicImageBrush ? Brushes.White : Background.ConvertToBrush(true);
                }
                else
                {
                    menuItem.Background = isImageBrush ? Brushes.White : Background.SelectedBrush;
                }
                if (menuItem.Items.Count > 0)
                {
                    // Nested submenus are painted by recursing one level deeper.
                    ApplyBackgroundToMenuItems(menuItem);
                }
                menuItem.Style = GetMenuItemStyle();
                MenuItemSV selectableItem = menuItem as MenuItemSV;
                if (selectableItem != null)
                {
                    selectableItem.SelectedColor = pressedBrush.SelectedBrush;
                }
            }
        }

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (Program.IsRuntime)
            {
                // At runtime, the change is queued on the dispatcher's thread; if there is no
                // dispatcher, it is not handled.
                Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(() => HandleSourcePropertyChanged(obj, e)));
                }
                return;
            }
            HandleSourcePropertyChanged(obj, e);
        }

        #endregion
    }
}
