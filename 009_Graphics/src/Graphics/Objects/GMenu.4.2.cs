/*
 * Turns a tree of TreeViewItem nodes into a matching hierarchy of MenuItemSV entries, starting
 * either on the m_oMenu root or under a given parent item, and recursing depth-first so each
 * parent is attached before its children. For every node it applies the selection brush and style,
 * measures the header with a System.Drawing font, and builds a header panel of plain text or icon
 * plus text. While it works it raises the shared layoutPass and maxItemHeight fields to the
 * largest measured width and height and widens sibling items toward one another. Whether a level
 * shows icons is decided once per parent, from its children, before recursing.
 */
#nullable enable
using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        /// <summary>
        /// Import menu Tree
        /// </summary>
        private void BuildMenuTree(MenuItem parentItem, TreeViewItem treeItem, bool hasIcons = false)
        {
            MenuItemSV menuItem = new MenuItemSV();
            System.Drawing.Font? font = null;
            double width = 0d;
            double height = 0d;
            int margin;

            // A dynamic selection colour is converted to a brush, with gray used if conversion
            // yields null; otherwise the stored brush is used as is.
            if (selectionColor.IsDynamic)
            {
                menuItem.SelectedColor = selectionColor.ConvertToBrush(true) ?? Brushes.Gray;
            }
            else
            {
                menuItem.SelectedColor = selectionColor.SelectedBrush;
            }

            // A solid brush whose alpha is 0 is swapped for Brushes.Transparent, so a fully
            // transparent colour of any RGB is treated the same way.
            SolidColorBrush? selectedBrush = menuItem.SelectedColor as SolidColorBrush;
            if (selectedBrush != null)
            {
                System.Windows.Media.Color selected = selectedBrush.Color;
                if (selected.A == 0)
                {
                    menuItem.SelectedColor = Brushes.Transparent;
                }
            }

            menuItem.Style = BuildMenuItemStyle();
            menuItem.HorizontalAlignment = HorizontalAlignment.Left;
            menuItem.Header = treeItem.Header;

            // Measurement only happens with a positive font size; with size 0 the font stays null,
            // width and height stay 0, and later steps fall back to a nominal 24-unit font height.
            if (Format.Size > 0d)
            {
                font = new System.Drawing.Font(Format.Family, float.Parse(Format.Size.ToString()), System.Drawing.GraphicsUnit.Point);
                // Adds 4 units of padding to the font's line height, e.g. a 16-high font gives an
                // item height of 20.
                menuItem.Height = font.Height + 4;

                System.Drawing.Graphics measure = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
                System.Drawing.SizeF size;
                size = measure.MeasureString(menuItem.Header.ToString(), font);
                width = size.Width;
                size = measure.MeasureString(menuItem.Header.ToString(), font);
                height = size.Height;
                // Root items get an explicit Width equal to the text width, while child items keep
                // Width as NaN and only the local width value feeds layoutPass; the icon and
                // sibling steps below branch on this difference.
                if (parentItem == null)
                {
                    menuItem.Width = width;
                    if (menuItem.Width > layoutPass)
                    {
                        layoutPass = System.Convert.ToInt32(menuItem.Width);
                    }
                    if (menuItem.Height > maxItemHeight)
                    {
                        maxItemHeight = System.Convert.ToInt32(menuItem.Height);
                    }
                }
                else
                {
                    if (width > layoutPass)
                    {
                        layoutPass = System.Convert.ToInt32(width);
                    }
                    if (height > maxItemHeight)
                    {
                        maxItemHeight = System.Convert.ToInt32(height);
                    }
                }
                measure.Dispose();
            }

            // Integer division: a font height of 20 gives a margin of 2, and no font gives 24 / 8
            // = 3.
            margin = (font != null ? font.Height : 24) / 8;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(0d, 2d, 0d, 2d);
            panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            panel.VerticalAlignment = VerticalAlignment.Center;

            // hasIcons is decided by the caller for the whole sibling group, so an entry without
            // its own icon still gets an empty icon slot and lines up with siblings that have one.
            if (treeItem.Tag is GTreeItem && hasIcons)
            {
                GTreeItem? treeData = treeItem.Tag as GTreeItem;

                // Icon
                System.Windows.Controls.Image icon = new System.Windows.Controls.Image();
                if (treeData != null && !string.IsNullOrEmpty(treeData.SrcFile.SourceFile))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // A path that does not exist takes the placeholder branch below; an existing
                    // path is loaded either directly or through a stream, depending on whether the
                    // program runs remotely.
                    if (Kernel.Helpers.Paths.Exists(treeData.SrcFile.Path))
                    {
                        if (!ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                        {
                            // OnLoad reads the whole image at EndInit so the file is not held
                            // open, and IgnoreImageCache makes a changed file on disk show its new
                            // contents.
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                            bitmap.UriSource = new Uri(treeData.SrcFile.Path);
                        }
                        else
                        {
                            bitmap.StreamSource = Kernel.Helpers.Paths.GetStream(treeData.SrcFile.Path, FileMode.Open, FileAccess.Read, true, true);
                        }
                    }
                    else
                    {
                        // The packaged blank picture stands in for the missing file, and an error
                        // naming the path is logged; its source is "document name - object name",
                        // or just the object name when there is no parent document.
                        bitmap.UriSource = WPFHelpers.Res.GetBmpPackedImageUri("/Icons/blankPicture.png", "Graphics");

                        string message = string.Format(StringTable.MenuIcon_Error, treeData.SrcFile.Path);
                        string source;
                        if (ParentDocument != null)
                        {
                            source = string.Concat(ParentDocument.Name, " - ", Name.Text);
                        }
                        else
                        {
                            source = Name.Text;
                        }
                        MessageData messageData = new MessageData(message, source);
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, messageData);
                    }
                    bitmap.EndInit();
                    icon.Source = bitmap;
                }

                // Icon side length tracks the font: heights under 24 give 12, a 30-high font gives
                // 18, and no font gives 24.
                icon.Width = font != null ? (font.Height < 24 ? 12 : font.Height - 12) : 24;
                icon.Height = icon.Width;
                icon.Stretch = Stretch.Uniform;
                icon.Margin = new Thickness(margin, 0d, 0d, 0d);

                TextBlock iconText = new TextBlock();
                iconText.Text = menuItem.Header.ToString();
                iconText.Margin = new Thickness(margin, 0d, 0d, 0d);
                iconText.VerticalAlignment = VerticalAlignment.Center;

                panel.Children.Add(icon);
                panel.Children.Add(iconText);
                menuItem.Header = panel;

                // Room for the icon is font height plus 10, e.g. 20 + 10 = 30 for a 20-high font.
                // Child items add it only to the local width; root items, which already have a
                // Width, add it to Width as well.
                if (double.IsNaN(menuItem.Width))
                {
                    width += (font != null ? font.Height : 24) + 10;
                    if (width > layoutPass)
                    {
                        layoutPass = System.Convert.ToInt32(width);
                    }
                    if (height > maxItemHeight)
                    {
                        maxItemHeight = System.Convert.ToInt32(height);
                    }
                }
                else
                {
                    width += (font != null ? font.Height : 24) + 10;
                    menuItem.Width += (font != null ? font.Height : 24) + 10;
                    if (menuItem.Width > layoutPass)
                    {
                        layoutPass = System.Convert.ToInt32(menuItem.Width);
                    }
                    if (menuItem.Height > maxItemHeight)
                    {
                        maxItemHeight = System.Convert.ToInt32(menuItem.Height);
                    }
                }
            }
            else
            {
                TextBlock text = new TextBlock();
                text.Text = menuItem.Header.ToString();
                text.Margin = new Thickness(margin, 0d, 0d, 0d);
                text.VerticalAlignment = VerticalAlignment.Center;
                panel.Children.Add(text);
                menuItem.Header = panel;
            }

            menuItem.Tag = treeItem.Tag;
            menuItem.Foreground = MenuConfig.FontColor;
            menuItem.Click += new RoutedEventHandler(OnMenuItemClicked);

            if (parentItem == null)
            {
                m_oMenu.Items.Add(menuItem);
                // Each pass raises the new item to the larger of its width and the sibling's, at
                // least 30, then raises the sibling to match. With siblings 40 and 55 and a new
                // width of 50, the first ends at 50 and the new item at 55, because each sibling
                // only receives the running maximum reached at its position.
                for (int index = 0; index < m_oMenu.Items.Count; index++)
                {
                    MenuItem sibling = (MenuItem)m_oMenu.Items[index];
                    if (double.IsNaN(menuItem.Width))
                    {
                        menuItem.Width = width < sibling.Width ? sibling.Width : width;
                    }
                    else
                    {
                        menuItem.Width = menuItem.Width < sibling.Width ? sibling.Width : menuItem.Width;
                    }
                    menuItem.Width = menuItem.Width < 30d ? 30d : menuItem.Width;
                    sibling.Width = menuItem.Width > sibling.Width ? menuItem.Width : sibling.Width;
                }
            }
            else
            {
                parentItem.Items.Add(menuItem);
                for (int index = 0; index < parentItem.Items.Count; index++)
                {
                    MenuItem sibling = (MenuItem)parentItem.Items[index];
                    if (double.IsNaN(menuItem.Width))
                    {
                        menuItem.Width = width < sibling.Width ? sibling.Width : width;
                    }
                    else
                    {
                        menuItem.Width = menuItem.Width < sibling.Width ? sibling.Width : menuItem.Width;
                    }
                    menuItem.Width = menuItem.Width < 30d ? 30d : menuItem.Width;
                    sibling.Width = menuItem.Width > sibling.Width ? menuItem.Width : sibling.Width;
                }
            }

            // hasIcons is reused for the children's level: it turns true if any child has a
            // non-empty source file.
            hasIcons = false;
            foreach (TreeViewItem child in treeItem.Items)
            {
                if (child.Tag is GTreeItem childData && !string.IsNullOrEmpty(childData.SrcFile.SourceFile))
                {
                    hasIcons = true;
                }
            }

            //Import sub menus
            foreach (TreeViewItem child in treeItem.Items)
            {
                // The recursion uses this item as the parent, so each child is measured against,
                // and widened with, its own siblings.
                BuildMenuTree(menuItem, child, hasIcons);
            }

            // The font is disposed only after all descendants are built; each recursive call
            // creates and disposes its own font.
            if (font != null)
            {
                font.Dispose();
            }
        }
    }
}
