/*
 * Resets a button's visual content and its animated GIF backgrounds. ClearGifImage closes and
 * disposes the stream behind an image and detaches it from the GIF animator, and
 * UpdateButtonContent calls it on each image it finds in the button content, whose text it also
 * clears, before dropping the style. The small Apply, Refresh and Reapply helpers each redraw one
 * brush property as a GIF background on buttonElement. SyncMouseWhileSubscription subscribes the
 * MouseWhile logic unit to the engine once, then runs it on every call.
 */
#region - Using -

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using XamlAnimatedGif;

#endregion

namespace Graphics.Objects {
  public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText {

    public enum ButtonTextHorinzontalAlignment {
      Left,
      Center,
      Right,
    }

    public enum ButtonTextVerticalAlignment {
      Top,
      Center,
      Bottom,
    }


    // --- Delete GIF ---

    private void ClearGifImage(Image image) {
      // Only a BitmapImage source has its stream released; any other source type is just detached
      // below.
      var gifImage = image.Source as BitmapImage;

      // The stream is closed before the source is cleared and disposed afterwards, so the image no
      // longer holds an open stream once it is released.
      if (gifImage != null && gifImage.StreamSource != null)
        gifImage.StreamSource.Close();

      image.Source = null;

      if (gifImage != null && gifImage.StreamSource != null)
        gifImage.StreamSource.Dispose();

      // Clearing both the URI and the stream attached values makes XamlAnimatedGif stop animating;
      // Stream.Null is passed as an empty stream rather than null.
      AnimationBehavior.SetSourceUri(image, null);
      AnimationBehavior.SetSourceStream(image, Stream.Null);
    }


    /// <summary>
    /// Each of these helpers casts buttonElement to ButtonBase, so it throws InvalidCastException
    /// if the element is any other control type.
    /// </summary>
    private void ApplyPressedGif() {
      PressedBrush.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void ApplyBackgroundGif() {
      Background.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void ApplyPressedGifLoop() {
      PressedBrush.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void ApplyMouseOverGif() {
      MouseOverBrush.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void ApplyBackgroundGifLoop() {
      Background.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void ApplyBackgroundBrushGif() {
      backgroundBrush.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void ApplyMouseOverGifLoop() {
      MouseOverBrush.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void RefreshPressedGif() {
      PressedBrush.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void RefreshBackgroundGif() {
      Background.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void RefreshBackgroundBrushGif() {
      backgroundBrush.CreateGifBackground((ButtonBase) buttonElement);
    }

    private void ReapplyBackgroundBrushGif() {
      backgroundBrush.CreateGifBackground((ButtonBase) buttonElement);
    }


    /// <summary>
    /// The IsSubscribed check keeps repeated calls from subscribing the same unit twice, while
    /// Execute still runs each time; nothing happens when MouseWhile or its LogicalUnit is null.
    /// </summary>
    private void SyncMouseWhileSubscription() {
      if (MouseWhile != null && MouseWhile.LogicalUnit != null) {
        if (!MouseWhile.LogicalUnit.IsSubscribed) {
          MouseWhile.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseWhile.LogicalUnit), true);
        }

        MouseWhile.LogicalUnit.Execute(MouseWhile.LogicalUnit);
      }
      
    }

    /// <summary>
    /// Holds a property change so that it can be forwarded to HandleSourcePropertyChanged later;
    /// Owner must be set before RaisePropertyChanged is called.
    /// </summary>
    private sealed class PropertyChangeContext
    {
        public GButton Owner;
        public object Sender;
        public System.ComponentModel.PropertyChangedEventArgs ChangedArgs;

        internal void RaisePropertyChanged()
        {
            Owner.HandleSourcePropertyChanged(Sender, ChangedArgs);
        }
    }

    private void UpdateButtonContent() {
      Grid grid;
      StackPanel stackPanel;
      Image right, left;

      var button = buttonElement as ButtonBase;

      // Content is handled as one of four kinds: a single Image, a plain string, a Grid or a
      // StackPanel; anything else is left as it is.
      if (button != null && button.Content != null) {
        var image = button.Content as Image;

        if (image != null) {
          ClearGifImage(image);
        }
        else if (button.Content is string) {
          button.Content = null;
        }
        else {
          grid = button.Content as Grid;

          if (grid != null) {
            // When text comes first the optional second child is the image; otherwise the image is
            // first and the optional second child is the text.
            if (grid.Children[0] is TextBlock) {
              ((TextBlock) grid.Children[0]).Text = null;

              if (grid.Children.Count > 1) {
                right = grid.Children[1] as Image;

                if (right != null) {
                  ClearGifImage(right);
                }
              }
            }
            else {
              left = grid.Children[0] as Image;

              if (left != null) {
                ClearGifImage(left);
              }

              if (grid.Children.Count > 1) {
                ((TextBlock) grid.Children[1]).Text = null;
              }
            }
          }
          else {
            stackPanel = button.Content as StackPanel;

            if (stackPanel != null) {
              if (stackPanel.Children[0] is TextBlock) {
                ((TextBlock) stackPanel.Children[0]).Text = null;

                if (stackPanel.Children.Count > 1) {
                  right = stackPanel.Children[1] as Image;

                  if (right != null) {
                    ClearGifImage(right);
                  }
                }
              }
              else {
                left = stackPanel.Children[0] as Image;

                if (left != null) {
                  ClearGifImage(left);
                }

                if (stackPanel.Children.Count > 1) {
                  ((TextBlock) stackPanel.Children[1]).Text = null;
                }
              }
            }
          }
        }
      }

      // The style is cleared whatever kind of content was found, including when the button has no
      // content.
      buttonElement.Style = null;
    }
  }
}
