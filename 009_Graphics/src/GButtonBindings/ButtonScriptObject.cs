/*
 * Exposes a GButton to scripts as a rotatable script object that reads and writes its text, font
 * colour, checked state and border thickness. Each property runs its work through the component's
 * Dispatcher.Invoke, so a script caller blocks until the UI thread has finished. The visible WPF
 * button is taken as the first child of the component when that component is a UniformGrid. When
 * that layout is absent, getters fall back to an empty string or false. Most lambdas swallow their
 * exceptions.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.ComponentModel;
using WPFHelpers;
using Graphics.Objects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GButtonBindings
{
    internal class ButtonScriptObject : ScriptRuntime.RotatableScriptObject, Graphics.Objects.ScriptObjects.IButton, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
    {
        /// <summary>
        /// Stored as AbstractGObject but cast back to GButton by every member, which holds because
        /// the only constructor takes a GButton.
        /// </summary>
        private AbstractGObject linkedObject;

        public ButtonScriptObject(Graphics.Objects.GButton p) : base(p)
        {
            this.linkedObject = p;
        }
        
        public string Text
        {
            get
            {
                // Starts empty so that a swallowed exception returns ""; a null Expression makes
                // the null-conditional yield null instead.
                string str = "";
                ((GButton)this.linkedObject).Component.Dispatcher.Invoke(() => {
                    try
                    {
                        str = ((GButton)this.linkedObject).Expression?.Expression;
                    }
                    catch (Exception) { }
                }); 
                return str;
            }
            set 
            {
                string v = value;
                // Under unit tests the text is applied on the calling thread, with no dispatcher
                // round trip.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest)
                {
                    ApplyText(v);
                    return;
                }
                ((GButton)this.linkedObject).Component.Dispatcher.Invoke(() => ApplyText(v));
            }
        }

        private void ApplyText(string v)
        {
            try
            {
                // A non-language expression takes the text: the live Expression when subscribed,
                // otherwise OnOpenValue, the value used on open. A language expression or no
                // expression at all sets the first child button's Content directly.
                if (((GButton)this.linkedObject).Expression != null && !((GButton)this.linkedObject).Expression.IsLanguage)
                {
                    if (((GButton)this.linkedObject).IsSubscribed)
                        ((GButton)this.linkedObject).Expression.Expression = v;                       
                    else
                        ((GButton)this.linkedObject).Expression.OnOpenValue = v;
                }
                else
                {
                    if (this.linkedObject.Component is UniformGrid && ((UniformGrid)this.linkedObject.Component).Children.Count > 0)
                        if (((UniformGrid)this.linkedObject.Component).Children[0] is ButtonBase)
                            ((ButtonBase)((UniformGrid)this.linkedObject.Component).Children[0]).Content = v;
                }
            }
            catch(Exception) { }
        }

        public string FontColor
        {
            get
            {
                return ((GButton)this.linkedObject).Component.Dispatcher.Invoke(() =>
                {
                string s = "";
                try
                {
                    if (this.linkedObject.Component is UniformGrid)
                        if (((UniformGrid)this.linkedObject.Component).Children.Count > 0
                            && ((UniformGrid)this.linkedObject.Component).Children[0] is System.Windows.Controls.Control)
                        {
                            var converter = new BrushConverter();
                            s = converter.ConvertToString(((System.Windows.Controls.Control)((UniformGrid)this.linkedObject.Component).Children[0]).Foreground);
                            // ConvertToString of a solid colour gives "#AARRGGBB", and
                            // Substring(3) drops the '#' and the alpha pair. For example,
                            // "#FF102030" becomes "#102030". Strings of three characters or fewer
                            // pass through unchanged.
                            if (s.Length > 3)
                            {
                                s = "#" + s.Substring(3);
                            }
                            return s;
                        }
                }
                catch (Exception) { }
                return "";
                });
            }
            set
            {
                string v = value;
                ((GButton)this.linkedObject).Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The setter writes to GButton's Foreground selector, not to the child
                        // control. A string that fails to parse throws, and the exception is
                        // swallowed. A non-solid brush becomes null through the as-cast.
                        var converter = new BrushConverter();
                        ((GButton)this.linkedObject).Foreground.SelectedBrush = converter.ConvertFromString(v) as SolidColorBrush;
                    }
                    catch (Exception) { }
                });
            }
        }


        public bool IsChecked
        {
            get
            {
                // The value stays null when there is no ToggleButton child or its state is
                // indeterminate, and the getter then reports false.
                bool? isChecked = null;
                ((GButton)this.linkedObject).Component.Dispatcher.Invoke(() =>
                {
                if (this.linkedObject.Component is UniformGrid)
                {
                    if (((UniformGrid)this.linkedObject.Component).Children.Count > 0)
                        if (((UniformGrid)this.linkedObject.Component).Children[0] is System.Windows.Controls.Primitives.ToggleButton)
                            isChecked = ((System.Windows.Controls.Primitives.ToggleButton)((UniformGrid)this.linkedObject.Component).Children[0]).IsChecked;
                }
                });
                
                if (isChecked != null)
                    return (bool)isChecked;
                return false;
            }
            set
            {
                bool v = value;
                ((GButton)this.linkedObject).Component.Dispatcher.Invoke(() =>
                {
                    // Setting the value does nothing unless the button is configured as a toggle
                    // button.
                    if (!((GButton)this.linkedObject).ButtonToggleButton.ToggleButton.Value)
                        return;
                    if (this.linkedObject.Component is UniformGrid)
                    {
                        if (((UniformGrid)this.linkedObject.Component).Children.Count > 0)
                            if (((UniformGrid)this.linkedObject.Component).Children[0] is System.Windows.Controls.Primitives.ToggleButton)
                                ((System.Windows.Controls.Primitives.ToggleButton)((UniformGrid)this.linkedObject.Component).Children[0]).IsChecked = v;
                    }

                });       
            }
        }
        
        /// <summary>
        /// The call is forwarded directly, without dispatcher marshalling at this level.
        /// </summary>
        public void ChangeBorderThickness(int left, int top, int right, int bottom)
        {
            ((GButton)this.linkedObject).ChangeBorderThickness(left, top, right, bottom);
        }
        /// <summary>
        /// The same forwarding applies to the border used in the pressed state.
        /// </summary>
        public void ChangeBorderThicknessPressed(int left, int top, int right, int bottom)
        {
            ((GButton)this.linkedObject).ChangeBorderThicknessPressed(left, top, right, bottom);
        }
    }
}
