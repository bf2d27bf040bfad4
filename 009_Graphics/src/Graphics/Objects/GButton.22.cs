namespace Graphics.Objects
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Imaging;
    using Graphics.Objects.Properties;
    using Kernel.Helpers;
    using Kernel.Tag;
    using XamlAnimatedGif;

    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        #region Methods

#if false // repeat of GButton.20.cs
        void ClearGifImage(Image image)
        {
            // A BitmapImage built from a stream keeps that stream open; closing it releases the
            // underlying file or memory.
            if (image.Source is BitmapImage bi)
            {
                if (bi.StreamSource != null)
                {
                    bi.StreamSource.Close();
                    bi.StreamSource.Dispose();
                }
            }
            else
            {
                // Other sources come from XamlAnimatedGif, so both its stream and URI attached
                // properties are reset to stop the animation and drop its source.
                AnimationBehavior.SetSourceStream(image, Stream.Null);
                AnimationBehavior.SetSourceUri(image, null);
            }

            // Cleared last so the image shows nothing even when neither branch found a source to
            // release.
            image.Source = null;
        }
#endif

        void ApplyPressedGifBackground()
        {
            // Every Apply method below draws its brush's GIF onto the same button element, which
            // must be a ButtonBase for the cast to succeed.
            PressedBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        void ApplyBackgroundGifOnce()
        {
            this.Background.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        void ApplyPressedGifOnce()
        {
            PressedBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        void ApplyMouseOverGifOnce()
        {
            MouseOverBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }

#if false // repeat of GButton.20.cs
        void ApplyBackgroundGifLoop()
        {
            this.Background.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        private void ApplyBackgroundBrushGif()
        {
            this.backgroundBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        void ApplyMouseOverGifLoop()
        {
            MouseOverBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        private void ApplyPressedGifLoop()
        {
            this.PressedBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }
#endif

        void ApplyBackgroundGifRepeat()
        {
            this.Background.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        void ApplyBackgroundBrushGifOnce()
        {
            this.backgroundBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        void ApplyBackgroundBrushGifLoop()
        {
            this.backgroundBrush.CreateGifBackground((ButtonBase)this.buttonElement);
        }

        void RefreshButtonContent()
        {
            // Content may be a plain string, a Grid or StackPanel holding a TextBlock and an Image
            // in either order, or a lone Image; any other content is left as is.
            if (this.buttonElement is ButtonBase button && button.Content != null)
            {
                if (button.Content is string)
                {
                    button.Content = null;
                }
                else if (button.Content is Grid g)
                {
                    // The layout is decided by the first child alone, so Children[0] must exist;
                    // an empty Grid or StackPanel throws here.
                    if (g.Children[0] is TextBlock)
                    {
                        (g.Children[0] as TextBlock).Text = null;

                        if (g.Children.Count > 1 && g.Children[1] is Image second)
                        {
                            this.ClearGifImage(second);
                        }
                    }
                    else
                    {
                        if (g.Children[0] is Image first)
                        {
                            this.ClearGifImage(first);
                        }

                        // Once the first child is not a TextBlock, a second child is cast to
                        // TextBlock directly, so any other type there throws.
                        if (g.Children.Count > 1)
                        {
                            ((TextBlock)g.Children[1]).Text = null;
                        }
                    }
                }
                else if (button.Content is StackPanel sp)
                {
                    if (sp.Children[0] is TextBlock)
                    {
                        (sp.Children[0] as TextBlock).Text = null;

                        if (sp.Children.Count > 1 && sp.Children[1] is Image second)
                        {
                            this.ClearGifImage(second);
                        }
                    }
                    else
                    {
                        if (sp.Children[0] is Image first)
                        {
                            this.ClearGifImage(first);
                        }

                        if (sp.Children.Count > 1)
                        {
                            ((TextBlock)sp.Children[1]).Text = null;
                        }
                    }
                }
                else if (button.Content is Image imgContent)
                {
                    this.ClearGifImage(imgContent);
                }
            }

            // Runs even when the content was null or of an unhandled type, so the style is always
            // reset on refresh.
            this.buttonElement.Style = null;
        }

        void UpdateMouseWhileSubscription()
        {
            // Nothing happens unless MouseWhile and its LogicalUnit are both set.
            if (MouseWhile is { LogicalUnit: { } })
            {
                // Subscribing only when not yet subscribed avoids registering the same unit twice
                // on repeated calls while the mouse is held.
                if (!MouseWhile.LogicalUnit.IsSubscribed)
                {
                    MouseWhile.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseWhile.LogicalUnit), true);
                }

                // The unit receives itself as its single argument.
                this.MouseWhile.LogicalUnit.Execute(new object[] { this.MouseWhile.LogicalUnit });
            }
        }

        #endregion Methods
        #region Nested Types

#if false // repeat of GButton.20.cs
        public enum ButtonTextHorinzontalAlignment
        {
            Left,
            Center,
            Right
        }

        public enum ButtonTextVerticalAlignment
        {
            Top,
            Center,
            Bottom
        }
#endif

        #endregion Nested Types
    }
}
