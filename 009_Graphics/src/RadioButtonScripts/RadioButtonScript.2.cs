/*
 * Exposes a GRadioButton to scripts through its checked state, caption text and font color. Every
 * setter and the IsChecked and Text getters run their work synchronously on the component's
 * Dispatcher through Invoke. These accessors expect the component to be a Grid whose first child
 * is the WPF RadioButton. Exceptions are caught and discarded, so a failed read returns a default
 * value. A failed write changes nothing. Writes check IsSubscribed: when it is true they change
 * the live control or expression, and otherwise they store the value as an OnOpenValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RadioButtonScripts
{
    class RadioButtonScript : RotatableScriptBase.RotatableScriptObject, Graphics.Objects.ScriptObjects.IRadioButton, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        /// <summary>
        /// Holds the wrapped radio button as an object, assigned only in the constructor. Each
        /// member casts it back to GRadioButton before use.
        /// </summary>
        private object gRadioButton;
        public RadioButtonScript(Graphics.Objects.GRadioButton radioButton)
            : base(radioButton)
        {
            {
                gRadioButton = radioButton;
            }
        }
        /// <summary>
        /// Returns false when the component is not a Grid, the Grid has no children, or an
        /// exception occurs. An indeterminate (null) IsChecked also maps to false through
        /// GetValueOrDefault.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // The delegate captures this local and assigns it inside Invoke. Because Invoke is
                // synchronous, the value is set before the return.
                var isChecked = false;
                ((Graphics.Objects.GRadioButton)gRadioButton).Component.Dispatcher.Invoke(delegate() { try { if( ((Graphics.Objects.GRadioButton)gRadioButton).Component is Grid ) { if (((Grid)((Graphics.Objects.GRadioButton)gRadioButton).Component).Children.Count > 0) { isChecked = ((RadioButton)((Grid)((Graphics.Objects.GRadioButton)gRadioButton).Component).Children[0]).IsChecked.GetValueOrDefault(); }} } catch (Exception ex) { } });
                return isChecked;
            }
            set
            {
                // An exception thrown inside the delegate propagates out of Invoke and is
                // swallowed here.
                try
                {
                    ((Graphics.Objects.GRadioButton)gRadioButton).Component.Dispatcher.Invoke(delegate()
                   {
                       if (((Graphics.Objects.GRadioButton)gRadioButton).Component is Grid)
                       {
                           if (((Grid)((Graphics.Objects.GRadioButton)gRadioButton).Component).Children.Count > 0)
                           {
                               // When auditing is enabled and the object has an e-signature, a
                               // declined or cancelled signature window returns early and leaves
                               // the state unchanged.
                               if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled)
                               {
                                   if (((Graphics.Objects.GRadioButton)gRadioButton).HasEsign())
                                       if (!Graphics.Helpers.EsignHelper.ShowEsignWindow(((Graphics.Objects.GRadioButton)gRadioButton), "")) return;
                               }
                               // When unsubscribed, the value is stored as the bool's string form,
                               // "True" or "False", in Tag.OnOpenValue.
                               if (((Graphics.Objects.GRadioButton)gRadioButton).IsSubscribed) ((RadioButton)((Grid)((Graphics.Objects.GRadioButton)gRadioButton).Component).Children[0]).IsChecked = value; else ((Graphics.Objects.GRadioButton)gRadioButton).Tag.OnOpenValue = value.ToString();
                           }
                       }
                   });
                }
                catch (Exception ex) { }
            }
        }
        public string Text
        {
            get
            {
                // The result starts as an empty string but becomes null when the object's Text is
                // null, because of the ?. operator.
                string text = "";
                ((Graphics.Objects.GRadioButton)gRadioButton).Component.Dispatcher.Invoke(delegate () { try { text = ((Graphics.Objects.GRadioButton)gRadioButton).Text?.Expression; } catch (Exception ex) { } });
                return text;
            }
            set
            {
                ((Graphics.Objects.GRadioButton)gRadioButton).Component.Dispatcher.Invoke(delegate ()
                {
                    try
                    {
                        // Non-language text is written to the expression model. Language text, or
                        // a missing Text, falls through to editing the visual content directly.
                        if (((Graphics.Objects.GRadioButton)gRadioButton).Text != null && !(((Graphics.Objects.GRadioButton)gRadioButton).Text.IsLanguage))
                        {
                            if (((Graphics.Objects.GRadioButton)gRadioButton).IsSubscribed) ((Graphics.Objects.GRadioButton)gRadioButton).Text.Expression = value; else ((Graphics.Objects.GRadioButton)gRadioButton).Text.OnOpenValue = value;
                        }
                        else if ((((Graphics.Objects.GRadioButton)gRadioButton).Component as Grid) != null)
                        {
                            if (((Grid)((Graphics.Objects.GRadioButton)gRadioButton).Component).Children.Count > 0)
                            {
                                // Searches the component's visual tree for a RadioButton and
                                // treats it as a ContentControl to reach its Content.
                                ContentControl radioControl = (ContentControl)WPFHelpers.WPFHelper.FindVisualChild<System.Windows.Controls.RadioButton>(((Graphics.Objects.GRadioButton)gRadioButton).Component);
                                if (radioControl != null)
                                {
                                    // Only TextBlock or string content is updated. Any other
                                    // content type is left unchanged.
                                    if (radioControl.Content is TextBlock)
                                    {
                                        ((TextBlock)radioControl.Content).Text = value;
                                    }
                                    else if (radioControl.Content is String)
                                    {
                                        radioControl.Content = value;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) { }
                });
            }
        }

        public string FontColor
        {
            get
            {
                try
                {
                    // Unlike the other accessors, this getter reads the brush on the calling
                    // thread. A solid color converts as "#AARRGGBB", so dropping the first three
                    // characters removes the alpha. For example, "#FF112233" becomes "#112233".
                    string color = new System.Windows.Media.BrushConverter().ConvertToString(((Graphics.Objects.GRadioButton)gRadioButton).Format.Control.Foreground);
                    if (color.Length > 3)
                        color = "#" + color.Substring(3);
                    return color;
                }
                catch (Exception ex)
                {
                }
                // Reached only when the conversion or property access throws.
                return "";
            }
            set
            {
                ((Graphics.Objects.GRadioButton)gRadioButton).Component.Dispatcher.Invoke(delegate ()
                {
                    try
                    {
                        // ConvertFromString accepts color names or hex strings. A result that is
                        // not a SolidColorBrush becomes null through "as", while unparseable text
                        // throws and is caught.
                        var converter = new System.Windows.Media.BrushConverter();
                        ((Graphics.Objects.GRadioButton)gRadioButton).Foreground.SelectedBrush = converter.ConvertFromString(value) as SolidColorBrush;
                    }
                    catch (Exception ex) { }
                });
            }
        }
    }
}
