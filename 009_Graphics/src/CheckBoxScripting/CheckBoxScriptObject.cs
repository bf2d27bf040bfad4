/*
 * Wraps a GCheckBox so script code can read and write its caption, check state and font colour.
 * Each accessor runs its real work on the component's dispatcher thread, either by handing a
 * helper object's method to Dispatcher.Invoke or by re-invoking itself there. The helper carries
 * the owner and the value in, and for reads carries the result back. The code expects the
 * component to be a Grid whose first child is the CheckBox; otherwise reads return a default and
 * writes do nothing. Writes to the check state may first require an e-signature when auditing is
 * on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Editors;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Windows.Controls;
using RotatableScriptBase;
using ConfigSuite.Security;
using Graphics.Helpers;
using ConfigSuite.ProjectSettings;

namespace CheckBoxScripting
{
    /// <summary>
    /// Exposes a GCheckBox to scripts. Every member marshals its work onto the component's UI
    /// thread, mostly through small helper objects that carry the owner and the value.
    /// </summary>
    class CheckBoxScriptObject : RotatableScriptObject, ICheckBox
    {
        /// <summary>
        /// Held as object and cast to GCheckBox, AbstractPropertyContainer or IObjectSecurity at
        /// each use, so the wrapped instance must satisfy all three casts.
        /// </summary>
        private object checkBoxObject;

        public CheckBoxScriptObject(Graphics.Objects.GCheckBox checkBox) : base(checkBox)
        {
            checkBoxObject = checkBox;
        }

        // CheckBox
        public string Text
        {
            get
            {
                // ExpressionText is preset to empty so a failed load returns "", while a checkbox
                // with no expression returns null.
                TextLoader loader = new TextLoader();
                loader.Owner = this;
                loader.ExpressionText = "";
                ((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Action(loader.LoadText));
                return loader.ExpressionText;
            }
            set
            {
                // Invoke is synchronous, so the write is finished when the setter returns.
                TextSaver saver = new TextSaver();
                saver.Owner = this;
                saver.ValueText = value;
                ((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Action(saver.WriteExpression));
            }
        }
        public bool IsChecked
        {
            get
            {
                // The false preset is what the getter returns when the component is not a Grid,
                // has no children, or the read throws.
                CheckedReader reader;

                reader = new CheckedReader();
                reader.Owner = this;
                reader.CheckedValue = false;
                ((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Action(reader.ReadChecked));
                return reader.CheckedValue;
            }
            set
            {
                CheckedWriter writer;

                writer = new CheckedWriter();
                writer.Owner = this;
                writer.CheckedValue = value;
                ((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Action(writer.ApplyChecked));
            }
        }
        public int IsCheckedInt
        {
             // Unlike the other accessors, this getter re-enters itself on the UI thread rather
             // than using a helper object.
             get
            {
                try
                {
                    // When called off the UI thread, the getter invokes itself on the dispatcher
                    // and returns that result, so everything below runs only on the UI thread.
                    if (!((GCheckBox)this.checkBoxObject).Component.Dispatcher.CheckAccess())
                    {
                        return (int)((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Func<int>(() => this.IsCheckedInt));
                    }
                    if (!(((GCheckBox)this.checkBoxObject).Component is Grid))
                    {
                        return -1;
                    }
                    if (((Panel)((GCheckBox)this.checkBoxObject).Component).Children.Count <= 0)
                    {
                        return -1;
                    }
                    Nullable<bool> state;

                    // The result maps checked to 1 and unchecked to 0; an indeterminate state
                    // gives -1 only when the box is three-state.
                    state = ((CheckBox)((Panel)((GCheckBox)this.checkBoxObject).Component).Children[0]).IsChecked;
                    if (state.HasValue)
                    {
                        return (int)(state == true ? 1 : 0);
                    }

                    if (((CheckBox)((Panel)((GCheckBox)this.checkBoxObject).Component).Children[0]).IsThreeState)
                    {
                        return -1;
                    }

                    // An indeterminate value on a two-state box reads as 0.
                    return 0;
                }
                catch (Exception)
                {
                }
                // Any exception in the checks above lands here and yields 0, unlike the -1
                // returned for a missing Grid or child.
                return 0;
            }
            set
            {
                CheckStateWriter stateWriter;

                stateWriter = new CheckStateWriter();
                stateWriter.Owner = this;
                stateWriter.StateValue = value;
                ((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Action(stateWriter.ApplyCheckState));
            }
        }
        public string FontColor
        {
            get
            {
                try
                {
                    // Same self-invoking pattern as IsCheckedInt, so the brush is read on the UI
                    // thread.
                    if (!((GCheckBox)this.checkBoxObject).Component.Dispatcher.CheckAccess())
                    {
                        return (string)((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Func<string>(() => this.FontColor));
                    }
                    string colorText;

                    // The colour is read from the Format control's Foreground, not from the inner
                    // CheckBox used by the other accessors.
                    colorText = new BrushConverter().ConvertToString((((Graphics.Objects.GCheckBox)this.checkBoxObject).Format.Control as System.Windows.Controls.Control).Foreground);
                    // BrushConverter writes a solid brush as #AARRGGBB; dropping the first three
                    // characters removes the # and alpha pair, so "#FF112233" becomes "#112233".
                    if (colorText.Length > 3)
                    {
                        colorText = "#" + colorText.Substring(3);
                    }

                    return colorText;
                }
                catch (Exception)
                {
                }
                // A failed read, such as a control that is null or not a Control, returns an empty
                // string.
                return "";
            }
            set
            {
                FontColorWriter colorWriter;

                colorWriter = new FontColorWriter();
                colorWriter.Owner = this;
                colorWriter.ColorValue = value;

                // Color
                ((GCheckBox)this.checkBoxObject).Component.Dispatcher.Invoke(new Action(colorWriter.ApplyFontColor));
            }
        }

        /// <summary>
        /// Runs ApplyFontColor on the UI thread with the colour string a script supplied.
        /// </summary>
        private sealed class FontColorWriter
        {
            public FontColorWriter()
            {
            }

            internal void ApplyFontColor()
            {
                try
                {
                    // A string that fails to convert throws and is swallowed, leaving the brush
                    // unchanged; a converted brush that is not a SolidColorBrush becomes null
                    // through the as cast.
                    BrushConverter converter = new BrushConverter();
                    ((GCheckBox)this.Owner.checkBoxObject).Foreground.SelectedBrush = converter.ConvertFromString(this.ColorValue) as SolidColorBrush;
                }
                catch (Exception)
                {
                }
            }

            public CheckBoxScriptObject Owner;

            public string ColorValue;
        }

        /// <summary>
        /// Copies the expression text out on the UI thread so the Text getter can return it after
        /// Invoke.
        /// </summary>
        private sealed class TextLoader
        {
            public TextLoader()
            {
            }

            internal void LoadText()
            {
                try
                {
                    Graphics.GExpr expression = ((GCheckBox)this.Owner.checkBoxObject).Expression;
                    string expressionText;
                    // A null expression yields null rather than the empty preset.
                    if (expression != null)
                    { expressionText = expression.Expression; }
                    else { expressionText = null; }

                    this.ExpressionText = expressionText;
                }
                catch (Exception)
                {
                }
            }

            public string ExpressionText;

            public CheckBoxScriptObject Owner;
        }

        /// <summary>
        /// Chooses where a new caption goes: into the expression when one exists and is not a
        /// language expression, otherwise straight onto the CheckBox content.
        /// </summary>
        private sealed class TextSaver
        {
            public TextSaver()
            {
            }

            internal void WriteExpression()
            {
                try
                {
                    if (((GCheckBox)this.Owner.checkBoxObject).Expression != null && !((GCheckBox)this.Owner.checkBoxObject).Expression.IsLanguage)
                    {
                        // A subscribed container updates the live expression text; an unsubscribed
                        // one stores the text as the value to use on open.
                        if (((Editors.AbstractPropertyContainer)this.Owner.checkBoxObject).IsSubscribed)
                        {
                            ((GCheckBox)this.Owner.checkBoxObject).Expression.Expression = ValueText;
                            return;
                        }

                        ((GCheckBox)this.Owner.checkBoxObject).Expression.OnOpenValue = ValueText;
                        return;
                    }

                    // Used when there is no expression or it is a language expression; the caption
                    // is written only when the component is a Grid with at least one child.
                    if (!(((GCheckBox)this.Owner.checkBoxObject).Component is Grid && ((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children.Count > 0))
                    {
                        return;
                    }
                    ((ContentControl)((CheckBox)((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children[0])).Content = ValueText;
                }
                catch (Exception)
                {
                }
            }

            public CheckBoxScriptObject Owner;

            public string ValueText;
        }

        /// <summary>
        /// Writes an integer state: -1 on a three-state box means indeterminate, and any other
        /// value is tested against zero. Unlike the other helpers it has no try/catch, so an
        /// exception surfaces through Dispatcher.Invoke into the setter.
        /// </summary>
        private sealed class CheckStateWriter
        {
            public CheckStateWriter()
            {
            }

            internal void ApplyCheckState()
            {
                if (!(((GCheckBox)this.Owner.checkBoxObject).Component is Grid))
                {
                    return;
                }
                if (((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children.Count <= 0)
                {
                    return;
                }
                // With auditing on and an e-signature required, the write goes ahead only if
                // ShowEsignWindow returns true.
                if (ProjectSettingsHandler.AuditEnabled && ((GCheckBox)this.Owner.checkBoxObject).HasEsign() && !EsignHelper.ShowEsignWindow((IObjectSecurity)this.Owner.checkBoxObject, ""))
                {
                    return;
                }

                // On a two-state box -1 is nonzero and so sets checked; a value such as 5 also
                // sets checked, and only 0 unchecks.
                if (((CheckBox)((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children[0]).IsThreeState && this.StateValue == -1)
                {
                    ((CheckBox)((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children[0]).IsChecked = default(Nullable<bool>);
                    return;
                }

                ((CheckBox)((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children[0]).IsChecked = new Nullable<bool>(this.StateValue != 0);
            }

            public CheckBoxScriptObject Owner;

            public int StateValue;
        }

        /// <summary>
        /// Reads the CheckBox state on the UI thread into CheckedValue.
        /// </summary>
        private sealed class CheckedReader
        {
            public CheckedReader()
            {
            }

            internal void ReadChecked()
            {
                try
                {
                    if (!(((GCheckBox)this.Owner.checkBoxObject).Component is Grid))
                    {
                        return;
                    }
                    if (((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children.Count < 1)
                    {
                        return;
                    }

                    // An indeterminate state makes Value throw; the catch leaves CheckedValue at
                    // the preset false.
                    this.CheckedValue = ((CheckBox)((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children[0]).IsChecked.Value;
                }
                catch (Exception)
                {
                }
            }

            public CheckBoxScriptObject Owner;

            public bool CheckedValue;
        }

        /// <summary>
        /// Applies a boolean check state after the same Grid, child and e-signature gates as
        /// CheckStateWriter.
        /// </summary>
        private sealed class CheckedWriter
        {
            public CheckedWriter()
            {
            }

            internal void ApplyChecked()
            {
                try
                {
                    if (!(((GCheckBox)this.Owner.checkBoxObject).Component is Grid))
                    {
                        return;
                    }
                    if (((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children.Count < 1)
                    {
                        return;
                    }

                    // A refused or cancelled signature leaves the state untouched.
                    if (ProjectSettingsHandler.AuditEnabled && ((GCheckBox)this.Owner.checkBoxObject).HasEsign() && !EsignHelper.ShowEsignWindow((IObjectSecurity)this.Owner.checkBoxObject, ""))
                    {
                        return;
                    }

                    // Only a subscribed container changes the visible CheckBox; otherwise the
                    // value is stored on Tag.OnOpenValue as the string "True" or "False".
                    if (((Editors.AbstractPropertyContainer)this.Owner.checkBoxObject).IsSubscribed)
                    {
                        ((CheckBox)((Panel)((GCheckBox)this.Owner.checkBoxObject).Component).Children[0]).IsChecked = new Nullable<bool>(this.CheckedValue);
                        return;
                    }
                    ((GCheckBox)this.Owner.checkBoxObject).Tag.OnOpenValue = this.CheckedValue.ToString();
                }
                catch (Exception)
                {
                }
            }

            public CheckBoxScriptObject Owner;

            public bool CheckedValue;
        }
    }
}
