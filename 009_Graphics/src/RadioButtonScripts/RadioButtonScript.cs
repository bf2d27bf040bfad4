/*
 * Exposes a radio button graphic to scripts, letting them read and write its checked state,
 * caption text and foreground colour. Every accessor runs on the UI dispatcher of the object's WPF
 * component and catches exceptions, so scripts get defaults such as false or an empty string
 * instead of errors. Writes depend on subscription state. A subscribed object updates its live
 * control or text expression. An unsubscribed one stores the value in an OnOpenValue instead.
 * Writes to the checked state first pass an e-signature prompt when auditing is enabled and the
 * button has an e-sign.
 */
using ConfigSuite.Security;
using Graphics;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ScriptRuntime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ConfigSuite.ProjectSettings;

namespace RadioButtonScripts
{
    /// <summary>
    /// Script wrapper around a single GRadioButton, which is passed to both the base class and the
    /// field below.
    /// </summary>
    class RadioButtonScript : RotatableScriptObject, IRadioButton
    {
        /// <summary>
        /// Held as object and cast at each use to AbstractGObject, GRadioButton,
        /// AbstractPropertyContainer or IObjectSecurity.
        /// </summary>
        object _radioButton;
        public RadioButtonScript(GRadioButton radioButton) : base(radioButton) { _radioButton = radioButton; }


        public bool IsChecked
        {
            get
            {
                // Captured by the dispatcher lambda. It stays false when the component is not a
                // Grid, has no children, or its first child is not a RadioButton; in the last case
                // the cast throws and the exception is swallowed.
                bool b = false;
                ((AbstractGObject)_radioButton).Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (((((AbstractGObject)_radioButton).Component is Grid)))
                            if (((Panel)((AbstractGObject)_radioButton).Component).Children.Count > 0)
                                b = ((RadioButton)((Grid)((AbstractGObject)_radioButton).Component).Children[0]).IsChecked.GetValueOrDefault();
                    }
                    catch (Exception)
                    {

                    }
                });

                return b;
            }
            set
            {

                try
                {
                    ((AbstractGObject)_radioButton).Component.Dispatcher.Invoke(() =>
                    {

                        if (((((AbstractGObject)_radioButton).Component is Grid)))
                        {
                            if (((Panel)((AbstractGObject)_radioButton).Component).Children.Count > 0)
                            {
                                // Because of short-circuiting, the signature window opens only
                                // when auditing is on and the button has an e-sign. If the window
                                // returns false, the write is silently dropped.
                                if (!ProjectSettingsHandler.AuditEnabled || !((GRadioButton)_radioButton).HasEsign() || EsignHelper.ShowEsignWindow((IObjectSecurity)_radioButton, ""))
                                {
                                    if (((Editors.AbstractPropertyContainer)_radioButton).IsSubscribed)
                                        ((RadioButton)((Grid)((AbstractGObject)_radioButton).Component).Children[0]).IsChecked = value;
                                    else
                                        ((GRadioButton)_radioButton).Tag.OnOpenValue = value.ToString();
                                }
                            }
                        }

                    });
                }
                catch (Exception)
                {

                }

            }
        }

        public string Text
        {
            get
            {
                string s = "";


                ((AbstractGObject)_radioButton).Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Can return null when Text is null, even though s starts as an empty
                        // string.
                        s = ((GRadioButton)_radioButton).Text?.Expression;
                    }
                    catch (Exception)
                    {

                    }


                });


                return s;
            }

            set
            {
                ((AbstractGObject)_radioButton).Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Non-language text is written through the Text property. Language text,
                        // or a null Text, falls through to editing the displayed control directly.
                        if (((GRadioButton)_radioButton).Text != null && !((GRadioButton)_radioButton).Text.IsLanguage)
                        {
                            if (!((Editors.AbstractPropertyContainer)_radioButton).IsSubscribed)
                                ((GRadioButton)_radioButton).Text.OnOpenValue = value;
                            else
                                ((GRadioButton)_radioButton).Text.Expression = value;
                        }
                        else if (((AbstractGObject)_radioButton).Component is Grid && ((Panel)((AbstractGObject)_radioButton).Component).Children.Count > 0)
                        {
                            // Searches the visual tree for the RadioButton instead of taking
                            // Children[0] as IsChecked does.
                            var element = WPFHelpers.WPFHelper.FindVisualChild<RadioButton>(((AbstractGObject)_radioButton).Component);

                            if (element != null)
                            {
                                // Only TextBlock or string content is replaced. Any other content
                                // type leaves the caption unchanged.
                                if (element.Content is System.Windows.Controls.TextBlock)
                                {
                                    ((TextBlock)element.Content).Text = value;
                                }
                                else if (element.Content is string)
                                {
                                    element.Content = value;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }

                });

            }
        }

        public string FontColor
        {
            get
            {
                return ((AbstractGObject)_radioButton).Component.Dispatcher.Invoke(() =>
                {
                string s = "";
                try
                {
                    // The converter gives an ARGB string. For example, "#FF112233" becomes
                    // "112233" after Substring(3) removes the "#" and the alpha digits, and the
                    // "#" is then added back to give "#112233".
                    s = new System.Windows.Media.BrushConverter().ConvertToString(((Control)((GRadioButton)_radioButton).Format.Control).Foreground);
                    if (s.Length > 3)
                        s = "#" + s.Substring(3);
                    return s;
                }
                catch (Exception)
                {

                }
                // Reached only when reading or converting the foreground throws.
                return "";
                });
            }
            set
            {
                ((AbstractGObject)_radioButton).Component.Dispatcher.Invoke(() =>
                {
                    // Invalid colour strings throw and are swallowed, so the brush stays
                    // unchanged. If the converted brush is not a SolidColorBrush, the as-cast
                    // assigns null.
                    try
                    {
                       ((GRadioButton)_radioButton).Foreground.SelectedBrush = new System.Windows.Media.BrushConverter().ConvertFromString(value) as SolidColorBrush;
                    }
                    catch (Exception)
                    {

                    }

                });
            }
        }
    }
}
