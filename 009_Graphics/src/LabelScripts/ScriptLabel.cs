/*
 * Exposes a graphics label's text and font color to scripts, built on the GLabel that is also
 * handed to the rotatable base. Each getter and setter runs its work synchronously on the
 * dispatcher thread of the label's component and discards any exception, so a failed read yields
 * an empty or null string and a failed write changes nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ScriptRuntime;


namespace LabelScripts
{
    internal class ScriptLabel : RotatableScriptObject, ILabel, IAbstractGObjectRotatable, IAbstractGObject
    {
        /// <summary>
        /// Kept as GLabel to reach label-only members such as Expression, Format and Foreground.
        /// </summary>
        private GLabel graphicsLabelObject;
        public ScriptLabel(GLabel callerObject) : base(callerObject)
        {
            graphicsLabelObject = callerObject;
        }


        public string Text
        {
            get
            {
                // Stays "" only if the lambda throws; a null Expression makes the getter return
                // null.
                string text = "";
                graphicsLabelObject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        text = graphicsLabelObject.Expression?.Expression;
                    }
                    catch (Exception)
                    {
                    }
                });
                return text;
            }

            set
            {
                graphicsLabelObject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Non-language expressions are written through the expression; otherwise a
                        // TextBox that is the first child of a Grid component is used; with
                        // neither, the value is dropped.
                        if (graphicsLabelObject.Expression != null && !graphicsLabelObject.Expression.IsLanguage)
                        {
                            // Subscribed labels take the new text directly; unsubscribed ones
                            // store it as OnOpenValue.
                            if (graphicsLabelObject.IsSubscribed)
                            {
                                graphicsLabelObject.Expression.Expression = value;
                            }
                            else
                            {
                                graphicsLabelObject.Expression.OnOpenValue = value;
                            }
                        }
                        else if (graphicsLabelObject.Component is Grid && (graphicsLabelObject.Component as Grid).Children.Count > 0 &&
                            (graphicsLabelObject.Component as Grid).Children[0] is TextBox)
                        {
                            ((TextBox)(graphicsLabelObject.Component as Grid).Children[0]).Text = value;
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
                return graphicsLabelObject.Component.Dispatcher.Invoke(() =>
                {
                try
                {
                    if (graphicsLabelObject.Format.Control is Control)
                    {
                        string c = (new BrushConverter()).ConvertToString(((Control)graphicsLabelObject.Format.Control).Foreground);
                        // BrushConverter writes a solid brush as #AARRGGBB; dropping three
                        // characters and re-adding "#" removes the alpha pair, e.g. "#FFFF0000"
                        // becomes "#FF0000".
                        if (c.Length > 3)
                        {
                            c = "#" + c.Substring(3);
                        }
                        return c;
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
                });
            }

            set
            {
                graphicsLabelObject.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // An unparsable string throws and is ignored; a parsed brush that is not a
                        // SolidColorBrush is stored as null.
                        graphicsLabelObject.Foreground.SelectedBrush = (new BrushConverter()).ConvertFromString(value) as SolidColorBrush;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
    }
}
