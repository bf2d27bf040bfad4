/*
 * Releases everything a GButton holds when it is disposed, as one part of the partial GButton
 * class. On an explicit dispose it walks each property object in turn. For each one it detaches
 * the button's ProcessPropertyChanged and ProcessPropertyChanging handlers, from the object and
 * from any nested Expression, then disposes it and sets the field to null. The toggle and
 * momentary button settings also have the GetScreenTags callback unregistered from their tags, and
 * the WPF layout grid and button element lose their event subscriptions. The disposed flag stops
 * the whole body from running twice, and base cleanup runs only after the button's own fields are
 * released.
 */
using Graphics.Objects.Properties;
using Graphics.Objects.Properties.GPropEditTag;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Graphics.Objects {

    /// <summary>
    /// Object that represents a button in a <see cref="GScreen"/>.
    /// </summary>
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText {

        /// <summary>
        /// The body runs only while disposed is false. When disposing is false, every field block
        /// is skipped and only base.Dispose runs, so none of the property objects are touched. When
        /// it is true, each non-null field is released in the order below. A repeat call finds
        /// disposed already true and does nothing, not even calling the base.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    // The foreground's handlers are detached first, so it stops calling
                    // ProcessPropertyChanged or ProcessPropertyChanging before teardown starts.
                    // Its nested Expression is then unhooked, disposed and set to null on its
                    // owner. This happens before the foreground itself is disposed, so the owner
                    // no longer refers to a disposed expression at that point.
                    if (foreground != null) {
                        foreground.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        foreground.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        if (foreground.Expression != null) {
                            foreground.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                            foreground.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                            foreground.Expression.Dispose();
                            foreground.Expression = null;
                        }
                        foreground.Dispose();
                        foreground = null;
                    }

                    // The background brush goes through the same steps as the foreground: its own
                    // handlers off, then its Expression's handlers off, then that Expression
                    // disposed and cleared, and finally the brush disposed and nulled.
                    if (backgroundBrush != null) {
                        backgroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        backgroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        if (backgroundBrush.Expression != null) {
                            backgroundBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                            backgroundBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                            backgroundBrush.Expression.Dispose();
                            backgroundBrush.Expression = null;
                        }
                        backgroundBrush.Dispose();
                        backgroundBrush = null;
                    }

                    // The border brush follows the brush sequence. A null Expression is skipped,
                    // so a brush without one only loses its own handlers before Dispose.
                    if (borderBrush != null) {
                        borderBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        borderBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                        if(borderBrush.Expression != null) {
                            borderBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                            borderBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                            borderBrush.Expression.Dispose();
                            borderBrush.Expression = null;
                        }

                        borderBrush.Dispose();
                        borderBrush = null;
                    }

                    // The mouse-over brush is released with the same brush sequence, its nested
                    // Expression included.
                    if (mouseOverBrush != null) {
                        mouseOverBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        mouseOverBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        if (mouseOverBrush.Expression != null) {
                            mouseOverBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                            mouseOverBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                            mouseOverBrush.Expression.Dispose();
                            mouseOverBrush.Expression = null;
                        }
                        mouseOverBrush.Dispose();
                        mouseOverBrush = null;
                    }

                    // The pressed brush is the last of the brushes with a nested Expression. Every
                    // brush block ends with the field set to null, so a later pass of this method
                    // would skip it.
                    if (pressedBrush != null) {
                        pressedBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        pressedBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                        if (pressedBrush.Expression != null) {
                            pressedBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                            pressedBrush.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                            pressedBrush.Expression.Dispose();
                            pressedBrush.Expression = null;
                        }

                        pressedBrush.Dispose();
                        pressedBrush = null;
                    }

                    // The button's own expression has no nested Expression handled here. It only
                    // loses its two handlers before being disposed and cleared.
                    if (expression != null) {
                        expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        expression.Dispose();
                        expression = null;
                    }

                    // From here on, no nested Expression is touched. Each property object is
                    // unhooked from both handlers, disposed and set to null, and a field that is
                    // already null is skipped.
                    if (fontFormat != null) {
                        fontFormat.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        fontFormat.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        fontFormat.Dispose();
                        fontFormat = null;
                    }

                    // The corner radius and the two border thickness settings below are released
                    // one by one, in the same three steps.
                    if (cornerRadius != null) {
                        cornerRadius.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        cornerRadius.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        cornerRadius.Dispose();
                        cornerRadius = null;
                    }

                    // The normal border thickness and the pressed one are separate fields, so each
                    // is released on its own.
                    if (borderThickness != null) {
                        borderThickness.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        borderThickness.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        borderThickness.Dispose();
                        borderThickness = null;
                    }

                    if (pressedBorderThickness != null) {
                        pressedBorderThickness.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        pressedBorderThickness.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        pressedBorderThickness.Dispose();
                        pressedBorderThickness = null;
                    }

                    // The source browser property is released like the others, with both handlers
                    // detached before Dispose.
                    if (sourceBrowser != null) {
                        sourceBrowser.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        sourceBrowser.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        sourceBrowser.Dispose();
                        sourceBrowser = null;
                    }

                    // The content style and the button content style are two distinct fields, and
                    // each gets its own release block.
                    if (contentStyle != null) {
                        contentStyle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        contentStyle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        contentStyle.Dispose();
                        contentStyle = null;
                    }

                    if (buttonContentStyle != null) {
                        buttonContentStyle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        buttonContentStyle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        buttonContentStyle.Dispose();
                        buttonContentStyle = null;
                    }

                    // The toggle button setting and the tag editor are plain property objects
                    // here, released with the usual three steps.
                    if (toggleButtonSetting != null) {
                        toggleButtonSetting.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        toggleButtonSetting.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        toggleButtonSetting.Dispose();
                        toggleButtonSetting = null;
                    }

                    if (tagEditor != null) {
                        tagEditor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        tagEditor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        tagEditor.Dispose();
                        tagEditor = null;
                    }

                    // Before the toggle setting is disposed, its Tag, when one is set, is asked to
                    // unregister the GetScreenTags callback. A new ScreenTags delegate over the
                    // same method is passed for this. Only after that are the setting's property
                    // handlers removed and the setting disposed.
                    if (toggleButton != null) {
                        if (toggleButton.Tag != null) {
                            toggleButton.Tag.UnregisterScreenTag(new ScreenTags(GetScreenTags));
                        }

                        toggleButton.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        toggleButton.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        toggleButton.Dispose();
                        toggleButton = null;
                    }

                    // The momentary button setting is treated the same way as the toggle setting:
                    // tag callback first, then property handlers, then Dispose and null.
                    if (momentaryButton != null) {
                        if (momentaryButton.Tag != null) {
                            momentaryButton.Tag.UnregisterScreenTag(new ScreenTags(GetScreenTags));
                        }

                        momentaryButton.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        momentaryButton.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        momentaryButton.Dispose();
                        momentaryButton = null;
                    }

                    // The hold timer is only disposed and cleared. This method detaches no
                    // property handlers from it.
                    if (holdTimer != null) {
                        holdTimer.Dispose();
                        holdTimer = null;
                    }

                    // Text wrapping, the esign configuration, the tag-setting list, the button
                    // action and the decimals setting below are each released in turn with the
                    // same unhook, dispose and null steps.
                    if (textWrapping != null) {
                        textWrapping.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        textWrapping.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        textWrapping.Dispose();
                        textWrapping = null;
                    }

                    if (esignConfig != null) {
                        esignConfig.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        esignConfig.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        esignConfig.Dispose();
                        esignConfig = null;
                    }

                    if (setTags != null) {
                        setTags.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        setTags.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        setTags.Dispose();
                        setTags = null;
                    }

                    if(buttonAction != null) {
                        buttonAction.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        buttonAction.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        buttonAction.Dispose();
                        buttonAction = null;
                    }

                    // The number of decimals setting is the last property object released before
                    // the WPF elements are detached.
                    if (numberOfDecimals != null) {
                        numberOfDecimals.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        numberOfDecimals.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        numberOfDecimals.Dispose();
                        numberOfDecimals = null;
                    }

                    // The layout grid's SizeChanged and LayoutUpdated handlers are removed using
                    // new delegate instances. Removal still works because .NET delegates compare
                    // equal when their target and method match. Clearing Children removes the
                    // child elements from this grid before the reference is dropped.
                    if (layoutGrid != null) {
                        layoutGrid.SizeChanged -= new SizeChangedEventHandler(OnElementSizeChanged);
                        layoutGrid.LayoutUpdated -= new EventHandler(HandleWrapUpdate);
                        layoutGrid.Children.Clear();
                        layoutGrid = null;
                    }

                    // The input handlers are removed from the button element in pairs: mouse enter
                    // and leave, preview mouse down and up, touch up and lost touch capture, lost
                    // mouse capture, and preview key down and up.
                    if (buttonElement != null) {
                        buttonElement.MouseEnter -= new MouseEventHandler(OnMouseEnter);
                        buttonElement.MouseLeave -= new MouseEventHandler(OnMouseMove);
                        buttonElement.PreviewMouseDown -= new MouseButtonEventHandler(OnMouseLeftButtonDown);
                        buttonElement.PreviewMouseUp -= new MouseButtonEventHandler(OnMouseButtonUp);
                        buttonElement.PreviewTouchUp -= new EventHandler<TouchEventArgs>(OnTouchUp);
                        buttonElement.LostTouchCapture -= new EventHandler<TouchEventArgs>(OnTouchLeave);
                        buttonElement.LostMouseCapture -= new MouseEventHandler(OnMouseLeave);
                        buttonElement.PreviewKeyDown -= new KeyEventHandler(HandleKeyDown);
                        buttonElement.PreviewKeyUp -= new KeyEventHandler(HandleKeyUp);
                        // The element's runtime type is tested for ToggleButton. Only when the
                        // test succeeds are Checked and Unchecked detached, and both of them point
                        // at OnToggleChanged.
                        if ((object)buttonElement is ToggleButton toggle) {
                            toggle.Checked -= new RoutedEventHandler(OnToggleChanged);
                            toggle.Unchecked -= new RoutedEventHandler(OnToggleChanged);
                        }
                        // UpdateButtonContent goes through Dispatcher.Invoke, which blocks until
                        // the element's owning thread has run it. The call is made only when that
                        // thread is alive and its ThreadState is exactly Running; in any other
                        // state it is skipped and the element reference is simply dropped.
                        if (buttonElement.Dispatcher.Thread.IsAlive && buttonElement.Dispatcher.Thread.ThreadState == ThreadState.Running) {
                            buttonElement.Dispatcher.Invoke(new Action(UpdateButtonContent));
                        }
                        buttonElement = null;
                    }

                    if (setTags != null) {
                        foreach (TagToSet item in setTags.TagsAndValues) {
                            if (item.Logic != null) {
                                item.Logic.Dispose();
                                item.Logic = null;
                            }
                        }
                    }

                    // The label setting and the horizontal text alignment are released last among
                    // the property objects, with the same three steps.
                    if (labelSetting != null) {
                        labelSetting.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        labelSetting.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        labelSetting.Dispose();
                        labelSetting = null;
                    }

                    if (textHorizontalAlign != null) {
                        textHorizontalAlign.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        textHorizontalAlign.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        textHorizontalAlign.Dispose();
                        textHorizontalAlign = null;
                    }
                }
                // Base cleanup runs after all of the button's own fields, and disposed is set only
                // once it returns. If base.Dispose throws, the flag stays false.
                base.Dispose(disposing);
                disposed = true;
            }
        }
    }
}
