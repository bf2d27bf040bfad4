using System;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, Properties.INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, Properties.IScriptSetText
    {
#if false // repeat of GButton.9.cs
        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            // Only script-variable expressions that concatenate text ("+") with a screen variable
            // ("#") depend on screen variables; everything else keeps its text.
            if (!(expression.ExpressionGeneric is Kernel.Tag.ScriptVar))
                return;

            if (!expression.Expr.Contains("+") || !expression.Expr.Contains("#"))
                return;

            UpdateText();
        }
#endif

        private System.Windows.Controls.StackPanel CreateContentPanel(System.Windows.Controls.Orientation orientation, bool TextLeft)
        {
            System.Windows.Controls.StackPanel img_txt = new System.Windows.Controls.StackPanel();

            img_txt.Orientation = orientation;

            System.Windows.Controls.Image img = null;

            // The built-in transparent icon counts as a usable picture even though it is not a
            // file on disk, so the panel can still get an image slot.
            string src1 = WPFHelpers.Res.GetBmpPackedImageUri("/Icons/TransparentImage.png", "Graphics").LocalPath;

            if (Kernel.Helpers.Paths.Exists(buttonContentStyle.SrcFile.Path) || src1 == buttonContentStyle.SrcFile.Path)
            {
                if (ButtonContentStyle.ContentStyle.SelectedValue != ConfigSuite.Internationalization.StringTable.ContentStyleOnlyText)
                {
                    img = getImage(true);
                }
                else
                {
                    img = getImage(false);
                }
            }

            System.Windows.Controls.TextBlock txt = new System.Windows.Controls.TextBlock();
            // A TextBlock does not treat "_" as an access-key marker, so the text is shown
            // literally as it is.
            txt.Text = this.GetExpressionText();

            if (img == null)
            {
                img_txt.Children.Add(txt);
                return img_txt;
            }

            if (TextLeft)
            {
                img_txt.Children.Add(img);
                img_txt.Children.Add(txt);
            }
            else
            {
                img_txt.Children.Add(txt);
                img_txt.Children.Add(img);
            }

            return img_txt;
        }

        private System.Windows.Controls.Grid CreateContentGrid(System.Windows.Controls.Orientation orientation, bool TextLeft)
        {
            System.Windows.Controls.Image img = null;

            // Unlike CreateContentPanel, only a picture path that exists gives the grid an image;
            // the built-in transparent icon does not count here.
            if (Kernel.Helpers.Paths.Exists(buttonContentStyle.SrcFile.Path))
            {
                if (ButtonContentStyle.ContentStyle.SelectedValue != ConfigSuite.Internationalization.StringTable.ContentStyleOnlyText)
                {
                    img = getImage(true);
                }
                else
                {
                    img = getImage(false);
                }
            }

            System.Windows.Controls.TextBlock txt = new System.Windows.Controls.TextBlock();
            // Underscores are kept as they are here for the same reason as in CreateContentPanel,
            // so the text shows them literally.
            txt.Text = this.GetExpressionText();

            System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();

            if (img == null)
            {
                grid.Children.Add(txt);
                return grid;
            }

            if (TextLeft)
            {
                grid.Children.Add(img);
                grid.Children.Add(txt);
            }
            else
            {
                grid.Children.Add(txt);
                grid.Children.Add(img);
            }

            if (orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
                grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
                if (TextLeft)
                {
                    txt.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    img.Margin = new System.Windows.Thickness(2, 0, 0, 0);
                    System.Windows.Controls.Grid.SetColumn(img, 0);
                    // This sets column 2 while only two columns (0 and 1) are defined, so the Grid
                    // clamps the text into the last column.
                    System.Windows.Controls.Grid.SetColumn(txt, 2);
                }
                else
                {
                    // The text keeps the default column 0, and column 2 is clamped to column 1 as
                    // above.
                    System.Windows.Controls.Grid.SetColumn(img, 2);
                }
            }
            else
            {
                grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
                grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
                txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                // In the stacked layout, a margin on the right of the image adds no space between
                // the rows.
                img.Margin = new System.Windows.Thickness(0, 0, 2, 0);
                if (TextLeft)
                {
                    System.Windows.Controls.Grid.SetRow(img, 0);
                    System.Windows.Controls.Grid.SetRow(txt, 1);
                }
                else
                {
                    System.Windows.Controls.Grid.SetRow(txt, 0);
                    System.Windows.Controls.Grid.SetRow(img, 1);
                }
            }

            return grid;
        }

        private System.Windows.Controls.Image getImage(bool isEditor = false)
        {
            System.Windows.Controls.Image newImg = null;

            try
            {
                System.Windows.Media.Imaging.BitmapImage wb = new System.Windows.Media.Imaging.BitmapImage();
                wb.BeginInit();

                System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();

                Uri src1 = WPFHelpers.Res.GetBmpPackedImageUri("/Icons/TransparentImage.png", "Graphics");
                if (!buttonContentStyle.SrcFile.Path.Contains(src1.LocalPath)
                    && Kernel.Helpers.Paths.Exists(buttonContentStyle.SrcFile.Path))
                {
                    // The stream is opened before the GIF check because the animated path takes
                    // the stream rather than a BitmapImage.
                    System.IO.Stream stream = Kernel.Helpers.Paths.GetStream(buttonContentStyle.SrcFile.Path, System.IO.FileMode.Open, System.IO.FileAccess.Read, true, true);

                    if (buttonContentStyle.SrcFile.Path.ToLower().EndsWith(".gif"))
                    {
                        // GIFs skip the BitmapImage entirely, so the stream stays open for the
                        // animation to read frames, and the bitmap begun above is never finished.
                        XamlAnimatedGif.AnimationBehavior.SetSourceStream(img1, stream);
                        XamlAnimatedGif.AnimationBehavior.SetAutoStart(img1, true);
                        XamlAnimatedGif.AnimationBehavior.SetRepeatBehavior(img1, System.Windows.Media.Animation.RepeatBehavior.Forever);
                        newImg = img1;
                        return newImg;
                    }

                    if (!ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer)
                    {
                        // OnLoad decodes the whole image during EndInit, which is what allows the
                        // stream to be disposed right after it below.
                        wb.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        wb.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                        wb.UriSource = new Uri(buttonContentStyle.SrcFile.Path);
                    }

                    // When both UriSource and StreamSource are set, the stream is the source WPF
                    // decodes.
                    wb.StreamSource = stream;
                    wb.EndInit();

                    // On remote builds the stream is left open, so it is not released here.
                    if (!ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                        wb.StreamSource.Dispose();

                    // Freezing makes the bitmap read-only and usable across threads.
                    wb.Freeze();
                    img1.Source = wb;
                }
                else if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
                {
                    // On remote builds, a missing or transparent source shows the transparent
                    // icon; elsewhere it shows the blank-picture placeholder.
                    wb.UriSource = src1;
                    wb.EndInit();
                    img1.Source = wb;
                }
                else
                {
                    wb.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    wb.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                    wb.UriSource = WPFHelpers.Res.GetBmpPackedImageUri("/Icons/blankPicture.png", "Graphics");
                    wb.EndInit();
                    img1.Source = wb;
                }

                newImg = img1;
            }
            catch (Exception)
            {
                newImg = null;
            }

            return newImg;
        }

        public override void UpdateLanguageExpression()
        {
            if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                // With languages off, a language expression is dropped only for plain text;
                // expressions using "@" or "#" keep theirs.
                if (expression.LogicalExpr != null
                    && !expression.Expr.Contains('@'.ToString())
                    && !expression.Expr.Contains('#'.ToString()))
                {
                    base.RemoveExpr(expression.LogicalExpr);
                    expression.UpdateLanguageExpression(null);
                }

                base.UpdateLanguageExpression();
                return;
            }

            // This builds a language expression once from the raw text when none exists yet, and
            // the dictionary is then refreshed on every call.
            if (expression.LogicalExpr == null && !string.IsNullOrEmpty(expression.Expression))
            {
                expression.UpdateLanguageExpression(expression.Expression);
            }

            expression.UpdateLanguageDictionary();
            base.UpdateLanguageExpression();
        }
    }
}
