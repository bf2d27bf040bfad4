/*
 * Handles clicks and other events from controls inside the property grid's templates. Each handler
 * gets its target from the sender's Tag or DataContext, usually a PropertyItem whose Value is a
 * GBrowser, PropEditBrowser or GSymbolConfig. The handlers open image sources, choose or clear a
 * library symbol, render a symbol image into the images folder, check a row height, resize group
 * box content and open a matching document. Symbol edits are placed between BeginCompoundDo and
 * EndCompoundDo on the enclosing GView when one is found.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.PropertyObjects;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using ImageViewing;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Shapes;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Controls.Symbol_Library;
using WPFHelpers.Controls.Symbol_Library.Internal;
using WPFHelpers.Dialogs;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// Interaction logic for PropertyGrid.xaml
    /// </summary>
    public partial class PropertyGrid : UserControl
    {
        /// <summary>
        /// The PropertyItem comes from the sender's Tag. A GBrowser value is tried before a
        /// PropEditBrowser, and the first match has its SourceFile opened. Any other sender or
        /// value does nothing.
        /// </summary>
        private void OnOpenSourceClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;

            if (element == null)
            {
                return;
            }

            PropertyItem item = element.Tag as PropertyItem;

            if (item == null)
            {
                return;
            }

            GBrowser browser = item.Value as GBrowser;

            if (browser != null)
            {
                ImageEditorLauncher.OpenImage(browser.SourceFile);
                return;
            }

            PropEditBrowser property = item.Value as PropEditBrowser;

            if (property != null)
            {
                ImageEditorLauncher.OpenImage(property.SourceFile);
            }
        }

        private void OnSymbolBrowseClick(object sender, RoutedEventArgs e)
        {
            // The DataContext is cast straight to PropertyItem; only a null or non-GSymbolConfig
            // Value leads to the early return.
            GSymbolConfig data = (((PropertyItem)(sender as FrameworkElement).DataContext).Value) as GSymbolConfig;

            if (data == null)
            {
                return;
            }

            SymbolLibraryBrowser browser = new SymbolLibraryBrowser(data.SelectedSymbolPath, data.SelectedSymbolCategory);

            bool? result = browser.ShowDialog();
            // The three selection fields are written only when the dialog returns true.
            if (!result.Value)
            {
                return;
            }

            // The view is found by walking up the visual parents of the owning component. With no
            // Parent or no GView above it, the fields are still set, just without the compound
            // bracket.
            GView view = null;

            if (data.Parent != null)
            {
                view = WPFHelper.GetVisualParent<GView>(data.Parent.Component);
            }

            if (view != null)
            {
                view.BeginCompoundDo();
            }

            data.SelectedSymbolCategory = browser.SelectedSymbol.Category;
            data.SelectedSymbolTitle = browser.SelectedSymbol.Title;
            data.SelectedSymbolPath = browser.SelectedSymbol.Path;                  
            data.UpdateInvalidCharacterName();

            if (view != null)
            {
                view.EndCompoundDo();
            }
        }

        private void OnClearSymbolClick(object sender, RoutedEventArgs e)
        {
            GSymbolConfig data = (((PropertyItem)(sender as FrameworkElement).DataContext).Value) as GSymbolConfig;

            if (data == null)
            {
                return;
            }

            GView view = null;

            if (data.Parent != null)
            {
                view = WPFHelper.GetVisualParent<GView>(data.Parent.Component);
            }

            if (view != null)
            {
                view.BeginCompoundDo();
            }

            // Clearing sets all three fields to empty strings, not null, inside the same bracket
            // that browsing uses.
            data.SelectedSymbolPath = "";          
            data.SelectedSymbolTitle = "";        
            data.SelectedSymbolCategory = "";   

            if (view != null)
            {
                view.EndCompoundDo();
            }
        }

        private void OnDownloadImageClick(object sender, RoutedEventArgs e)
        {
            // The config's Parent must be a GSymbol. Its fill and background brushes are captured
            // as strings, and its color mode, flip and stretch as selected indexes, then all are
            // passed to GSymbol.generateFile.
            GSymbolConfig data = (((PropertyItem)(sender as FrameworkElement).DataContext).Value) as GSymbolConfig;
            int stretch, colorMode, flip;
            string colorFill, background;

            if (data == null)
            {
                return;
            }

            GSymbol symbol = data.Parent as GSymbol;

            if (symbol == null)
            {
                return;
            }

            colorFill = symbol.FillColor.SelectedBrush.ToString();
            background = symbol.BackgroundColor.SelectedBrush.ToString();
            colorMode = symbol.ColorMode.SelectedIndex;
            flip = symbol.Flip.SelectedIndex;
            stretch = symbol.Stretch.SelectedIndex;

            // The target is the symbol title plus ".png" under Paths.ImagesPath; for example, the
            // title "Pump" gives ImagesPath\Pump.png. An existing file is overwritten only after
            // the user answers OK to the warning.
            string path = Paths.ImagesPath + "\\" + data.SelectedSymbolTitle + ".png";

            if (File.Exists(path))
            {
                if( CustomMessageBox.Show(StringTable.GSymbol_OverrideImage, StringTable.GSymbol_OverrideImage_Title, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            GSymbol.generateFile(path, data.SelectedSymbolXamlName, colorMode, colorFill, background, flip, stretch);

            string text = string.Format(StringTable.GSymbol_Download_Log, symbol.Name.Text);

            // The second value is the owning document's name, or an empty string when
            // ParentSecurity is null.
            MessageData message = new MessageData(
                            text,
                            symbol.ParentSecurity == null ? "" : ((GDocument)symbol.ParentSecurity).Name);

            Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION, message);

            // After the file is written, the Main container of the owning editor refreshes its
            // images. This is skipped when the document, editor or Main container is missing.
            if ((symbol.ParentDocument != null) && (symbol.ParentDocument.Editor != null))
            {
                Main conta = symbol.ParentDocument.Editor.Container as Main;

                if (conta != null)
                {
                    conta.RefreshImages();
                }
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is the only key that starts validation.
            if (e.Key == Key.Enter)
            {
                ValidateRowHeight(sender, e);
            }
        }     

        private void ValidateRowHeight(object sender, RoutedEventArgs e)
        {
            // Validation runs only while the grid shows a MultiTagViewer.
            if (!(this.Properties is MultiTagViewer))
            {
                return;
            }

            int number;
            string text;
            // The sender must be a TagAutoCompleteBox. Values from 1 to 1000 inclusive pass
            // silently. Text that is not a number, or a value such as 0 or 1001, logs a warning
            // that names the config file. The entered value itself is left unchanged.
            if (int.TryParse((sender as TagAutoCompleteBox).TextBox.Text, out number))
            {               
                if ((number >= 1) && (number <= 1000))
                {
                    return;
                }
            }

            text = string.Format(StringTable.ValidationRules_ValidInterval, "Row Height", "1", "1000");
            string config = ((MultiTagViewer)(this.Properties)).Config.FileName;
            MessageData message = new MessageData(
                               text,
                               config);

            Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, message);
        }

        public void UpdateTooltipButton()
        {
            // The setting is copied at the time of the call, so later changes take effect only on
            // the next call.
            ToolkitGrid.ShowTooltip = ProjectSettingsHandler.ShowTooltip;
        }

        private void OnGroupBoxSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the group box's first visual child is examined, and it must be a Grid. The
            // first UserControl hosted by a ContentPresenter is set to the box's width minus 20;
            // for example, a width of 300 gives 280. Any later controls are not resized.
            GroupBox g = sender as GroupBox;
            Grid grid = null;

            if ((g != null) && (VisualTreeHelper.GetChildrenCount(g) > 0))
            {
                grid = VisualTreeHelper.GetChild(g, 0) as Grid;
            }

            if (grid == null)
            {
                return;
            }

            foreach (UIElement item in grid.Children)
            {
                if (item is ContentPresenter)
                {
                    UserControl c = (item as ContentPresenter).Content as UserControl;

                    if (c != null)
                    {
                        c.Width = g.ActualWidth - 20;
                        break;
                    }
                }
            }
        }

        private void OnOpenDocumentClick(object sender, RoutedEventArgs e)
        {
            // The sender must be a Button whose parent Grid has a non-null Tag holding a document
            // path.
            if (!(sender is Button)) 
            {
                return;
            }

            if (!(((Button)sender).Parent is Grid))
            {
                return;
            }
            
            if ((((Button)sender).Parent as Grid).Tag != null)
            {
                string path = (((Button)sender).Parent as Grid).Tag.ToString();

                // Forward slashes become backslashes on both sides of the comparison, so "a/b"
                // matches "a\b". The comparison uses string Equals, which is case-sensitive.
                path = path.Replace("/", "\\");

                GEditor editor = new GEditor(true);

                // Each click creates a new GEditor and loads all documents. The first document
                // whose full name matches is opened, and the search stops.
                IEnumerable<IDocument> documents = editor.LoadAllDocuments();

                foreach (GDocument document in documents)
                {
                    if (document.FullNameDocument.Replace("/", "\\").Equals(path))
                    {
                        WPFHelper.OpenView(document.Path);
                        break;
                    }
                }
            }
        }
    }
}
