/*
 * Exposes a GLabel's text and font colour as plain string properties. Every read and write runs on
 * the label component's Dispatcher through a blocking Invoke, and exceptions inside those calls
 * are swallowed. Text is routed either to the label's expression or to a TextBox hosted in a Grid.
 * Colours are exchanged as strings through WPF's BrushConverter.
 */
using Editors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableObjects;

namespace LabelScripts
{
    class ELabel : RotatableScriptObject, ILabel
    {
        public ELabel(GLabel a) : base(a)
        {
            label = a;
        }

        public string Text
        {
            get
            {
                // Stays "" if the dispatched call throws, but becomes null when Expression is
                // null.
                string text = "";

                ((GLabel)label).Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        text = ((GLabel)label).Expression?.Expression;
                    }
                    catch (Exception x) { }
                });

                return text;
            }
            set
            {
                string text = value;
                ((GLabel)label).Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Language expressions are skipped. A subscribed container takes the new
                        // Expression, while an unsubscribed one only stores the value as
                        // OnOpenValue.
                        if (((GLabel)label).Expression != null && !((GLabel)label).Expression.IsLanguage)
                        {
                            if (((AbstractPropertyContainer)label).IsSubscribed)
                            {
                                ((GLabel)label).Expression.Expression = text;
                            }
                            else
                            {
                                ((GLabel)label).Expression.OnOpenValue = text;
                            }
                        }
                        else if (((GLabel)label).Component is System.Windows.Controls.Grid && ((Panel)(Grid)((GLabel)label).Component).Children.Count > 0 && ((Panel)(Grid)((GLabel)label).Component).Children[0] is System.Windows.Controls.TextBox)
                        {
                            ((System.Windows.Controls.TextBox)((Panel)(Grid)((GLabel)label).Component).Children[0]).Text = text;
                        }
                    }
                    catch (Exception x) { }
                });
            }
        }

        public string FontColor {
            get => ((GLabel)label).Component.Dispatcher.Invoke(() => GetFontColor());
            set => SetFontColor(value);
        }

        /// <summary>
        /// Assumes the caller is already on the Dispatcher thread, as the FontColor getter
        /// arranges.
        /// </summary>
        private string GetFontColor()
        {
            try
            {
                if (((GLabel)label).Format.Control is System.Windows.Controls.Control)
                {
                    string color = new BrushConverter().ConvertToString(((System.Windows.Controls.Control)((GLabel)label).Format.Control).Foreground);
                    {
                        // The converter yields "#AARRGGBB". Dropping the first three characters
                        // removes the alpha, so "#FF102030" becomes "#102030".
                        if (color.Length > 3)
                        {
                            color = "#" + color.Substring(3);
                        }
                        return color;
                    }
                }
            }
            catch (Exception x)
            {
            }
            return "";
        }

        private void SetFontColor(string value)
        {
            ((GLabel)label).Component.Dispatcher.Invoke(() =>
            {
                try
                {
                    BrushConverter converter = new BrushConverter();
                    ((GLabel)label).Foreground.SelectedBrush = converter.ConvertFromString(value) as System.Windows.Media.SolidColorBrush;
                }
                catch (Exception x) { }
            });
        }

        /// <summary>
        /// Stored as object and cast back to GLabel on every use.
        /// </summary>
        object        label;
    }
}
