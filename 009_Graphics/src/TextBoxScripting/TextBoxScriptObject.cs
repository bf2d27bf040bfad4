/*
 * Exposes a GTextBox to scripts as a rotatable script object, running most reads and writes of its
 * text, font color, focus and selection on the dispatcher thread of the object's component. Text
 * goes through the GTextBox expression when there is one; otherwise the setter writes straight
 * into the TextBox and PasswordBox children of a Grid component. When auditing is enabled and the
 * object carries an e-signature, a write happens only after the signature window succeeds. Many
 * members swallow exceptions, so failures show up as an empty string or as no change.
 */
using System;

using ConfigSuite;
using ConfigSuite.ProjectSettings;

using Graphics;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

using Editors;
using RotatableScriptBase;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using ConfigSuite.Security;

namespace TextBoxScripting
{
    internal class TextBoxScriptObject : RotatableScriptObject, ITextBox, IAbstractGObjectRotatable, IAbstractGObject
    {
        /// <summary>
        /// Kept as object and cast to GTextBox or AbstractGObject at each use; it is the same
        /// GTextBox passed to the base constructor.
        /// </summary>
        private object textBox;
        public TextBoxScriptObject(GTextBox tb) : base(tb)
        {
            this.textBox = tb;
        }

        /// <summary>
        /// Each dispatcher call casts this to DispatcherObject, so a component that is not one
        /// makes those members throw.
        /// </summary>
        private object Component
        {
            get { return ((AbstractGObject)this.textBox).Component; }
        }

        public string Text
        {
            get
            {
                // Stays empty only when the read throws; a null Expression yields null through the
                // ?. operator.
                string Txt = "";

                ((DispatcherObject)Component).Dispatcher.Invoke(new Action(() => { 
                    // Invoke runs synchronously, so Txt has been assigned before the getter
                    // returns it.
                    try
                    {
                        Txt = (this.textBox as GTextBox).Expression?.Expression;
                    }
                    catch (Exception ex) { } 
                }));

                return Txt;
            }
            set
            {
                ((DispatcherObject)Component).Dispatcher.Invoke(new Action(() =>
                { 
                try
                {
                        GTextBox aux = (GTextBox)this.textBox;

                        object component = aux.Component;

                        // A cancelled or failed signature returns from the lambda only, so Invoke
                        // completes normally and the value is silently not written.
                        if (ProjectSettingsHandler.AuditEnabled && aux.HasEsign()) {
                                if (!EsignHelper.ShowEsignWindow(aux, ""))
                                {
                                    return;
                                }
                            }

                        if (aux.Expression != null)
                        {
                            GValueLimits valueLimits = aux.ValueLimits;
                            GExpr expr = aux.Expression;

                            // An unsubscribed object keeps the value in OnOpenValue, while a
                            // subscribed one has its Expression overwritten.
                            if (!aux.IsSubscribed)
                            {
                                aux.Expression.OnOpenValue = value;
                            }
                            else
                            {
                                aux.Expression.Expression = value;
                            }

                            // Recomputed right after the write, so LimitStatus reflects the new
                            // value when limits are enabled.
                            if (valueLimits.Enabled)
                            {
                                aux.UpdateLimitStatus();
                            }
                        }
                            else if (component is Grid) {
                                // Every child is cast to Control; a child that is not one throws,
                                // the exception is swallowed, and later children are left
                                // unchanged.
                                foreach(Control w in (component as Grid).Children)
                                {
                                        var tb1 = w as TextBox;
                                        if(tb1 != null)
                                        {
                                            tb1.Text = value;
                                        }

                                        var pwd = w as PasswordBox;
                                        if(pwd != null)
                                        {
                                            pwd.Password = value;
                                        }
                                    
                                    
                                }
                            }

                    }
                    catch (Exception e) { }
                }));
            }
        }

        public bool LimitStatus
        {
            get
            {

                // Read directly, without going through the dispatcher.
                return (textBox as GTextBox).LimitStatus;
            }
        }

        public void ResetPasswordBox()
        {

            ((DispatcherObject)Component).Dispatcher.Invoke(ResetPasswordBoxAux);
        }

        /// <summary>
        /// Clears every PasswordBox child; there is no try here, so a component that is not a Grid
        /// throws through Invoke to the caller.
        /// </summary>
        private void ResetPasswordBoxAux()
        {
            foreach (Control o in ((Grid)Component).Children)
            {
                if (o is PasswordBox)
                {
                    (o as PasswordBox).Password = "";
                }
            }
        }

        public string FontColor {

            // Like the setter, this reads the control through the dispatcher; any failure
            // returns "".
            get {
                string result = "";
                ((DispatcherObject)Component).Dispatcher.Invoke(new Action(() => {
                try
                {
                    string color;

                    // Any control that is not a TextBox is treated as a PasswordBox; if it is
                    // neither, the null from the cast makes the conversion throw and the getter
                    // returns "".
                    if ((this.textBox as GTextBox).Format.Control is TextBox) 
                    {
                        color = new BrushConverter().ConvertToString(((this.textBox as GTextBox).Format.Control as TextBox).Foreground);
                    }
                    else 
                    {
                        color = new BrushConverter().ConvertToString(((this.textBox as GTextBox).Format.Control as PasswordBox).Foreground);
                    }

                    // BrushConverter writes a solid color as #AARRGGBB, so dropping the first
                    // three characters and restoring the # strips the alpha, e.g. "#FF112233"
                    // becomes "#112233".
                    if (color.Length > 3) { color = "#" + color.Substring(3); }

                    result = color;
                } 
                catch (Exception e) 
                { 
                    result = "";
                }
                }));
                return result;
            
            }
            
            set {

                ((DispatcherObject)Component).Dispatcher.Invoke(new Action(() => {

                    // Sets the GTextBox Foreground brush rather than the control's; a string
                    // BrushConverter cannot parse throws and is ignored.
                    try
                    {
                        (this.textBox as GTextBox).Foreground.SelectedBrush = new BrushConverter().ConvertFromString(value) as SolidColorBrush;
                    }catch(Exception e) { }
                }
                
                ));

            
            }
        }

        /// <summary>
        /// Runs GetFocusAux on the component's dispatcher and waits for it.
        /// </summary>
        public void GetFocus()
        {
           
            ((DispatcherObject)Component).Dispatcher.Invoke(GetFocusAux);
        }

        public void SelectAll()
        {

            ((DispatcherObject)Component).Dispatcher.Invoke(SelectAllAux);
        }

        private void SelectAllAux()
        {
            try
            {
                // Focuses and selects each TextBox and PasswordBox in turn, so with several
                // editors the last one ends up holding focus.
                if (Component is Grid)
                {
                    if ((Component as Grid).Children.Count > 0)
                    {
                        foreach (Control o in (Component as Grid).Children)
                        {
                            if (o is TextBox)
                            {
                                (o as TextBox).Focus();
                                (o as TextBox).SelectAll();
                            }

                            if (o is PasswordBox)
                            {
                                (o as PasswordBox).Focus();
                                (o as PasswordBox).SelectAll();
                            }
                        }
                    }
                }

            }
            catch (Exception e) { }
        }
        private void GetFocusAux()
        {
            try
            {
                if (!(Component is Grid))
                {
                    return;
                }
               
                
                // As in SelectAllAux, focus moves through every editor child and stays on the last
                // one reached.
                foreach (Control o in (Component as Grid).Children)
                {
                    if (o is TextBox) {
                        (o as TextBox).Focus();
                        continue;
                    }

                    if (o is PasswordBox)
                    {
                        (o as PasswordBox).Focus();
                    }
                }
            }
            catch (Exception e) { }
        }
    }
}
