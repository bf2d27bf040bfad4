/*
 * Exposes a GTextBox to script code and runs most accesses synchronously on the dispatcher of the
 * object's WPF component, so callers on other threads block until the UI thread finishes. Text
 * reads the bound expression, and it writes either through that expression or straight into the
 * TextBox and PasswordBox children of a Grid component, after an optional e-signature check.
 * FontColor turns the control's foreground brush into a hex string and parses one back. The focus,
 * select-all and password-clearing helpers walk the same Grid children. Exceptions inside
 * dispatched work are swallowed, so a failed call returns a default or does nothing.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ScriptRuntime;
using Brush = System.Windows.Media.Brush;
using Control = System.Windows.Controls.Control;
using Grid = System.Windows.Controls.Grid;
using PasswordBox = System.Windows.Controls.PasswordBox;

namespace TextBoxScripts;

internal class TextBoxScript : RotatableScriptObject, ITextBox, IAbstractGObjectRotatable, IAbstractGObject
{
    /// <summary>
    /// Holds the same GTextBox passed to the base constructor and is typed as object, so each use
    /// casts it to GTextBox, AbstractGObject, AbstractPropertyContainer or IObjectSecurity.
    /// </summary>
    private object gObject;

    public TextBoxScript(GTextBox textBox) : base(textBox)
    {
        gObject = textBox;
    }

    public string Text
    {
        get
        {
            // Stays empty only if the invoke throws before assignment; with no expression object
            // the null-conditional makes the getter return null.
            var expressionText = "";
            ((AbstractGObject)gObject).Component.Dispatcher.Invoke(() =>
            {
                try
                {
                    expressionText = ((GTextBox)gObject).Expression?.Expression;
                }
                catch (Exception ex)
                {
                }
            });
            return expressionText;
        }
        set
        {
            ((AbstractGObject)gObject).Component.Dispatcher.Invoke(() =>
            {
                try
                {
                    // With auditing on and an e-signature required, a declined or failed signature
                    // dialog abandons the write before anything changes.
                    if (ProjectSettingsHandler.AuditEnabled && ((GTextBox)gObject).HasEsign() && !EsignHelper.ShowEsignWindow((IObjectSecurity)gObject, ""))
                    {
                        return;
                    }
                    if (((GTextBox)gObject).Expression != null)
                    {
                        GValueLimits valueLimits = ((GTextBox)gObject).ValueLimits;
                        // A subscribed object gets its live expression replaced, while an
                        // unsubscribed one only has the value stored as OnOpenValue.
                        if (((AbstractPropertyContainer)gObject).IsSubscribed)
                        {
                            ((GTextBox)gObject).Expression.Expression = value;
                        }
                        else
                        {
                            ((GTextBox)gObject).Expression.OnOpenValue = value;
                        }
                        // Limit status is recomputed after the new text is assigned, and only when
                        // value limits are enabled.
                        if (valueLimits.Enabled)
                        {
                            ((GTextBox)gObject).UpdateLimitStatus();
                        }
                    }
                    else if (((AbstractGObject)gObject).Component is Grid)
                    {
                        // Each child is cast to Control by the foreach, so a non-Control child
                        // throws, the catch ends the loop and later children keep their old text.
                        foreach (Control item in ((Grid)(object)((AbstractGObject)gObject).Component).Children)
                        {
                            if (item is TextBox textBox)
                            {
                                textBox.Text = value;
                            }
                            if (item is PasswordBox passwordBox)
                            {
                                passwordBox.Password = value;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            });
        }
    }

    /// <summary>
    /// Unlike the other members, this reads the property on the calling thread without going
    /// through the dispatcher.
    /// </summary>
    public bool LimitStatus => ((GTextBox)gObject).LimitStatus;

    /// <summary>
    /// Blocks until every PasswordBox in the Grid has been cleared on the UI thread.
    /// </summary>
    public void ResetPasswordBox()
    {
        ((AbstractGObject)gObject).Component.Dispatcher.Invoke(ClearPasswordBoxes);
    }

    public string FontColor
    {
        get
        {
            return ((AbstractGObject)gObject).Component.Dispatcher.Invoke(() =>
            {
            try
            {
                // Uses the TextBox foreground when Format.Control is a TextBox and otherwise casts
                // to PasswordBox; a control of neither type throws and the getter returns "".
                string text = ((!(((GTextBox)gObject).Format.Control is TextBox)) ? new BrushConverter().ConvertToString(((PasswordBox)((GTextBox)gObject).Format.Control).Foreground) : new BrushConverter().ConvertToString(((TextBox)((GTextBox)gObject).Format.Control).Foreground));
                // Drops the alpha digits of "#AARRGGBB": "#FF1E90FF" becomes "#" + "1E90FF" =
                // "#1E90FF"; strings of three characters or fewer pass through unchanged.
                if (text.Length > 3)
                {
                    text = "#" + text.Substring(3);
                }
                return text;
            }
            catch (Exception)
            {
            }
            return "";
            });
        }
        set
        {
            ((AbstractGObject)gObject).Component.Dispatcher.Invoke(delegate
            {
                // Writes the Foreground property's SelectedBrush, not the control; a non-solid
                // brush becomes null through the as cast, and an unparsable string throws and is
                // ignored.
                try
                {
                    ((GTextBox)gObject).Foreground.SelectedBrush = new BrushConverter().ConvertFromString(value) as SolidColorBrush;
                }
                catch (Exception)
                {
                }
            });
        }
    }

    public void GetFocus()
    {
        ((AbstractGObject)gObject).Component.Dispatcher.Invoke(FocusControls);
    }

    public void SelectAll()
    {
        ((AbstractGObject)gObject).Component.Dispatcher.Invoke(SelectAllText);
    }

    private void ClearPasswordBoxes()
    {
        try
        {
            // Casts the component to Grid without checking, so any other component type throws and
            // nothing is cleared.
            foreach (Control child in ((Grid)(object)((AbstractGObject)gObject).Component).Children)
            {
                if (child is PasswordBox passwordBox)
                {
                    passwordBox.Password = "";
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private void FocusControls()
    {
        try
        {
            if (((AbstractGObject)gObject).Component is Grid)
            {
                // Focuses each TextBox and PasswordBox in child order, so when there are several
                // the last one ends up with focus.
                foreach (Control child in ((Grid)(object)((AbstractGObject)gObject).Component).Children)
                {
                    TextBox textBox = child as TextBox;
                    if (textBox != null)
                    {
                        textBox.Focus();
                    }
                    PasswordBox passwordBox = child as PasswordBox;
                    if (passwordBox != null)
                    {
                        passwordBox.Focus();
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private void SelectAllText()
    {
        try
        {
            if (((AbstractGObject)gObject).Component is Grid)
            {
                if (((Grid)(object)((AbstractGObject)gObject).Component).Children.Count > 0)
                {
                    foreach (Control child in ((Grid)(object)((AbstractGObject)gObject).Component).Children)
                    {
                        TextBox textBox = child as TextBox;
                        if (textBox != null)
                        {
                            // Each matching child is focused and then has its whole content
                            // selected, and the last one processed keeps focus.
                            textBox.Focus();
                            textBox.SelectAll();
                        }
                        PasswordBox passwordBox = child as PasswordBox;
                        if (passwordBox != null)
                        {
                            passwordBox.Focus();
                            passwordBox.SelectAll();
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
