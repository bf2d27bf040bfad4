/*
 * Builds the visible content of a button: a caption resolved from its expression, optionally
 * paired with an image from the content style's source file, arranged in either a StackPanel or a
 * two-cell Grid. GetDisplayText chooses between a language lookup and a direct expression
 * conversion, and both layout builders call it together with CreateImage. CreateImage substitutes
 * packaged placeholder icons when the source is missing or transparent, plays GIF files through
 * XamlAnimatedGif, and returns null on any exception. The layout builders treat a null image as
 * text only. A screen tag change refreshes the caption only for certain script-variable
 * expressions.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.Imaging;
using Win32 = Microsoft.Win32;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable,
        Properties.INumberOfDecimals,
        IEventHandler,
        IExpandProperty,
        IScriptSetText
    {
        #region Simbolo

        /// <summary>
        /// Returns the caption text. When languages are disabled, the expression is converted
        /// directly. When the button is not subscribed, the raw expression string is used as a
        /// language key. When it is subscribed, the language lookup is used only if the expression
        /// is flagged as a language entry.
        /// </summary>
        private string GetDisplayText()
        {
            if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                return ConvertGExprToText(expression);

            if (!IsSubscribed)
                return Kernel.Helpers.LanguageHelper.GetLanguageValue(expression.Expr);

            if (expression.IsLanguage)
            {
                return Kernel.Helpers.LanguageHelper.GetLanguageValue(expression.Expr);
            }
            else
                return ConvertGExprToText(expression);
        }

        /// <summary>
        /// Only script-variable expressions whose text contains both "+" and "#" cause UpdateText
        /// to run. Any other tag change is ignored.
        /// </summary>
        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            if (!(expression.ExpressionGeneric is ScriptVar))
                return;
            if (!expression.Expr.Contains("+"))
                return;
            if (expression.Expr.Contains("#"))
            {
                UpdateText();
                return;
            }
        }

        #endregion

        #region FindControl

        /// <summary>
        /// Stacks the text and image in the given orientation. When inverted is true the image
        /// comes first, otherwise the text comes first.
        /// </summary>
        private StackPanel BuildContentPanel(Orientation orientation, bool inverted)
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = orientation;

            // Image
            Image image = null;

            string path = WPFHelpers.Res.GetBmpPackedImageUri(
                "/Icons/TransparentImage.png", "Graphics").LocalPath;
            // An image is attempted when the source file exists or when its path equals the
            // packaged transparent icon's local path. In every other case the image stays null and
            // the panel holds only the text.
            if (Kernel.Helpers.Paths.Exists(buttonContentStyle.SrcFile.Path) || path == buttonContentStyle.SrcFile.Path)
            {
                if (ButtonContentStyle.ContentStyle.SelectedValue == StringTable.ContentStyleOnlyText)
                    image = CreateImage(false);
                else
                    image = CreateImage(true);
            }

            // TextBox
            TextBlock textBox = new TextBlock();
            textBox.Text = GetDisplayText();

            // A null image means either no image was attempted or CreateImage failed, so only the
            // caption is shown.
            if (image == null)
            {
                panel.Children.Add(textBox);
                return panel;
            }

            if (inverted)
            {
                panel.Children.Add(image);
                panel.Children.Add(textBox);
            }
            else
            {
                panel.Children.Add(textBox);
                panel.Children.Add(image);
            }

            return panel;
        }

        /// <summary>
        /// Grid counterpart of BuildContentPanel. Here only an existing source file enables an
        /// image, so the transparent-icon path alone does not.
        /// </summary>
        private Grid BuildGridLayout(Orientation orientation, bool inverted)
        {
            Image image = null;

            if (Kernel.Helpers.Paths.Exists(buttonContentStyle.SrcFile.Path))
            {
                if (ButtonContentStyle.ContentStyle.SelectedValue == StringTable.ContentStyleOnlyText)
                    image = CreateImage(false);
                else
                    image = CreateImage(true);
            }

            TextBlock textBox = new TextBlock();
            textBox.Text = GetDisplayText();

            Grid grid = new Grid();

            if (image == null)
            {
                grid.Children.Add(textBox);
                return grid;
            }

            if (!inverted)
            {
                grid.Children.Add(textBox);
                grid.Children.Add(image);
            }
            else
            {
                grid.Children.Add(image);
                grid.Children.Add(textBox);
            }

            // Horizontal layout uses two columns with the text vertically centred and a 2-unit
            // left margin on the image. Vertical layout uses two rows with the text horizontally
            // centred.
            if (orientation == Orientation.Horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                textBox.VerticalAlignment = VerticalAlignment.Center;
                image.Margin = new Thickness(2, 0, 0, 0);

                if (inverted)
                {
                    Grid.SetColumn(image, 0);
                    Grid.SetColumn(textBox, 2);
                }
                else
                {
                    Grid.SetColumn(textBox, 0);
                    Grid.SetColumn(image, 2);
                }
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());

                textBox.HorizontalAlignment = HorizontalAlignment.Center;
                image.Margin = new Thickness(0, 0, 2, 0);

                // Example: with inverted false the text goes in row 0 and the image in row 1. With
                // inverted true the image goes in row 0 and the text in row 1.
                if (!inverted)
                    Grid.SetRow(textBox, 0);
                else
                    Grid.SetRow(image, 0);

                if (!inverted)
                    Grid.SetRow(image, 1);
                else
                    Grid.SetRow(textBox, 1);
            }

            return grid;
        }

        /// <summary>
        /// Loads the style's source image into a new Image control. The emptyImage argument is not
        /// read in the shown body.
        /// </summary>
        private Image CreateImage(bool emptyImage)
        {
            Image image = new Image();

            try
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();

                Uri transparentUri = WPFHelpers.Res.GetBmpPackedImageUri(
                    "/Icons/TransparentImage.png", "Graphics");

                // Placeholder branch, taken when the path contains the transparent icon's path or
                // the file does not exist. In remote mode the transparent icon is used. Locally
                // the blank picture is loaded with OnLoad and IgnoreImageCache, so it is decoded
                // fresh instead of being served from the cache.
                if (buttonContentStyle.SrcFile.Path.Contains(transparentUri.LocalPath) ||
                    !Kernel.Helpers.Paths.Exists(buttonContentStyle.SrcFile.Path)
                    )
                {
                    if (Program.IsRemote)
                    {
                        bi.UriSource = transparentUri;
                    }
                    else
                    {
                        bi.CacheOption = BitmapCacheOption.OnLoad;
                        bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                        bi.UriSource = WPFHelpers.Res.GetBmpPackedImageUri(
                            "/Icons/blankPicture.png", "Graphics");
                    }

                    bi.EndInit();
                    image.Source = bi;
                    return image;
                }

                // Opens the source file for reading, passing the helper's two flags as they stand.
                Stream imageStreamSource = Kernel.Helpers.Paths.GetStream(
                    buttonContentStyle.SrcFile.Path,
                    FileMode.Open,
                    System.IO.FileAccess.Read,
                    true,
                    true);

                // The extension test lowercases the path first, so ".GIF" also matches. Animated
                // images are handed to XamlAnimatedGif as a stream that loops forever, and the
                // method returns before the BitmapImage is used.
                if (buttonContentStyle.SrcFile.Path.ToLower().EndsWith(".gif"))
                {
                    XamlAnimatedGif.AnimationBehavior.SetSourceStream(image, imageStreamSource);
                    XamlAnimatedGif.AnimationBehavior.SetAutoStart(image, true);
                    XamlAnimatedGif.AnimationBehavior.SetRepeatBehavior(image, System.Windows.Media.Animation.RepeatBehavior.Forever);
                    return image;
                }

                // Outside the remote viewer, the file URI is also set alongside the stream, with
                // on-load caching and the image cache ignored.
                if (!Program.IsRemoteViewer)
                {
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bi.UriSource = new Uri(buttonContentStyle.SrcFile.Path);
                }

                bi.StreamSource = imageStreamSource;
                bi.EndInit();

                // The stream is disposed here only when the program is not remote. In remote mode
                // it stays open.
                if (!Program.IsRemote)
                    bi.StreamSource.Dispose();

                // Freezing makes the bitmap read-only so it can be shared across threads.
                bi.Freeze();
                image.Source = bi;
            }
            catch (Exception)
            {
                // Any failure, such as an unreadable file or a decode error, yields null, which
                // both layout builders turn into a text-only layout.
                image = null;
            }

            return image;
        }
        #endregion
    }
}
