using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using ScriptWrappers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        private Style BuildMenuItemStyle()
        {
            // Orientation index 0 selects the horizontal base style, any other index the vertical
            // one; a new derived Style is built on every call.
            string sStyle = "SmartViewMenuItemVertical";
            if (Orientation.SelectedIndex == 0)
                sStyle = "SmartViewMenuItemHorizontal";

            Style baseStyle = GetObjectStyle(sStyle);
            return new Style(typeof(MenuItem), baseStyle);
        }


        #region GBaseClass: ILogic Methods

#if false // repeat of GMenu.6.cs
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
        }

        /// <summary>
        /// Maniplates object 
        /// </summary>
        private void OnMenuItemClicked(object data, RoutedEventArgs e)
        {
            MenuItem item = data as MenuItem;


            // Clicks do nothing unless the menu itself is subscribed; the Tag of the item must be
            // a GTreeItem, and items without a logical unit are ignored.
            if (IsSubscribed)
            {
                if (((GTreeItem)(item.Tag)).Logic.LogicalUnit != null)
                {
                    // if its not subscribed 
                    if (!((GTreeItem)(item.Tag)).Logic.LogicalUnit.IsSubscribed)
                        ((GTreeItem)(item.Tag)).Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(((GTreeItem)(item.Tag)).Logic.LogicalUnit), true);

                    // then execute 
                    ((GTreeItem)(item.Tag)).Logic.LogicalUnit.Execute(((GTreeItem)(item.Tag)).Logic.LogicalUnit);
                }

                return;
            }
        }

        public override Size getDefaultSize()
        {
            // Default size is 120 by 20 units.
            return new Size(120, 20);
        }

        /// <summary>
        /// Return Script Type
        /// </summary>
        public override Type getScriptWrapper()
        {
            return typeof(IMenu);
        }

        /// <summary>
        /// return scripting wrapper object
        /// </summary>
        public override IAbstractGObject getScriptWrapperObject()
        {
            // return new script wrapper
            return new MenuScript(this);
        }
#endif
        #endregion

        #region ICloneable Member
#if false // repeat of GMenu.6.cs
        public override object Clone()
        {
            // Each property object is cloned separately so the copy does not share mutable
            // brushes, font or configuration with the original.
            GMenu obj = (GMenu)base.Clone();
            obj.MenuConfig = this.MenuConfig.Clone() as GMenuConfig;
            obj.Format = this.Format.Clone() as GFont;
            obj.Background = this.Background.Clone() as GPropBrush;
            obj.Foreground = this.Foreground.Clone() as GPropBrush;
            obj.PressedBrush = this.PressedBrush.Clone() as GPropBrush;
            obj.Orientation = this.Orientation.Clone() as GPropCombo;

            return obj;
        }
#endif
        #endregion

        #region Paint/Draw Handlers
#if false // repeat of GMenu.6.cs
        public void PaintHeader()
        {
            MenuConfig.FontColor = Foreground.SelectedBrush;

            // the first level menu items always have to be same as the top level container!

            // header menu
            var menu_header = Component is ContentControl
                ? ((ContentControl)Component).Content as Menu
                : Component as Menu;

            // Styling is skipped when the menu holds only the sample item whose header equals the
            // localized placeholder title, so an unconfigured menu keeps its default look; any
            // real item, or more than one item, triggers styling.
            if (menu_header.Items.Count > 1
                || (menu_header.Items.Count == 1
                    && ((MenuItem)menu_header.Items[0]).Header.ToString() != StringTable.GMenu_SampleMenuItemTile))
            {
                // for each item in the items - we also have to set the colors etc.
                foreach (MenuItem item in menu_header.Items)
                {
                    // In the designer the top-level items are disabled so clicks do not open
                    // submenus or run logic while editing.
                    if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                        item.IsEnabled = false;

                    // set the foreground/font color to be the font color
                    item.Foreground = IsSubscribed && Foreground.IsDynamic ? Foreground.ConvertToBrush(true) : Foreground.SelectedBrush;

                    // set the background to transparent
                    item.Background = Brushes.Transparent;

                    if (item.Items.Count > 0)
                        ApplyBrushesToItems(item);

                    item.Style = BuildMenuItemStyle();

                    MenuItemSV menuItemEx = item as MenuItemSV;
                    if (menuItemEx != null)
                    {
                        menuItemEx.SelectedColor = m_oPressedBrush.SelectedBrush;
                    }
                }
            }
        }
#endif
        
        private void ApplyBrushesToItems(MenuItem menuItem)
        {
            // if the background is an image brush, white is used instead
            var selected_isbgimage_again = Background.SelectedBrush is ImageBrush;
            var backstar_isbgimage_again = Background.ConvertToBrush(true) is ImageBrush; 

            foreach (MenuItem mchild in menuItem.Items)
            {
                // set the foreground/font color to be the font color
                mchild.Foreground = IsSubscribed && Foreground.IsDynamic ? Foreground.ConvertToBrush(true) : Foreground.SelectedBrush;

                // set the background
                if (IsSubscribed && Background.IsDynamic)
                    mchild.Background = backstar_isbgimage_again ? Brushes.White : Background.ConvertToBrush(true);
                else
                    mchild.Background = selected_isbgimage_again ? Brushes.White : Background.SelectedBrush;

                // first check if we have to go deeper level
                if (mchild.Items.Count > 0)
                    ApplyBrushesToItems(mchild);

                // set the style
                mchild.Style = BuildMenuItemStyle(); 

                MenuItemSV menuItemEx = mchild as MenuItemSV;
                if (menuItemEx != null)
                {
                    menuItemEx.SelectedColor = m_oPressedBrush.SelectedBrush;
                }
            }
        }
        #endregion
        
        #region DispatcherObject Methods
#if false // repeat of GMenu.6.cs
        protected override void ProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e)
        {
            #region set the property of the Dispatcher Object
            // The sender, event args and this instance are captured in one anonymous object so the
            // queued lambda uses the values from the moment of the change.
            var args = new
            {
                xBrush = obj,
                xDefinition = e,
                xObject = this
            };

            // At runtime the change is queued on the dispatcher rather than applied inline, and
            // nothing happens if no dispatcher is set; outside runtime the change is applied at
            // once on the calling thread.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                var dispatcher = DispatcherObject;
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        args.xObject.OnSourcePropertyChanged(args.xBrush, args.xDefinition);
                    }));
                }
                return;
            }

            OnSourcePropertyChanged(args.xBrush, args.xDefinition);
            #endregion
        }
#endif
        #endregion
    }
}
