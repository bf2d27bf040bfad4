/*
 * Wraps a graphics check box so scripts can read and write its caption, checked state and font
 * colour. Every accessor runs its work synchronously on the dispatcher of the object's WPF
 * component, so calls from script threads touch the visual tree on the thread that owns it. The
 * visual is expected to be a Grid whose first child is a CheckBox. When it isn't, getters fall
 * back to default values and setters change nothing. State writes go either to the live control or
 * to a stored opening value, depending on whether the object is subscribed, and checked-state
 * writes can require an electronic signature first.
 */
using Graphics;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;

using Graphics.Helpers;
using Graphics.Objects.ScriptObjects;

namespace GraphicsCheckBoxes
{
    /// <summary>
    /// Rotation and other base behaviour come from the base class, which receives the same graphics
    /// object as this wrapper in the constructor.
    /// </summary>
    internal class CheckBoxScriptObject : ScriptRuntime.RotatableScriptObject, ICheckBox, IAbstractGObjectRotatable, IAbstractGObject
    {
        /// <summary>
        /// Holds the wrapped GCheckBox typed as object; each accessor casts it to the view it
        /// needs, such as graphics object, check box, property container or security object.
        /// </summary>
        private object checkBox;

        public string Text
        {
            get
            {
                // Stays "" only when reading the expression throws, while a missing expression
                // yields null, so the two cases return different values.
                string expressionText = "";
                ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        Graphics.GExpr expression = ((Graphics.Objects.GCheckBox)checkBox).Expression;
                        expressionText = ((expression != null) ? expression.Expression : null);
                    }
                    catch (Exception)
                    {
                    }
                });
                return expressionText;
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        // Only a non-language expression takes the text. Otherwise the caption
                        // goes straight into the CheckBox Content, which needs the Grid to have at
                        // least one child.
                        if (((Graphics.Objects.GCheckBox)checkBox).Expression != null && !((Graphics.Objects.GCheckBox)checkBox).Expression.IsLanguage)
                        {
                            // A subscribed object updates the live expression, while an
                            // unsubscribed one updates only the stored opening value.
                            if (((Editors.AbstractPropertyContainer)checkBox).IsSubscribed)
                            {
                                ((Graphics.Objects.GCheckBox)checkBox).Expression.Expression = value;
                            }
                            else
                            {
                                ((Graphics.Objects.GCheckBox)checkBox).Expression.OnOpenValue = value;
                            }
                        }
                        else if (((Graphics.Objects.AbstractGObject)checkBox).Component is Grid && ((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children.Count > 0)
                        {
                            ((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).Content = value;
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        public bool IsChecked
        {
            get
            {
                // Returned unchanged when the visual isn't a Grid with children or when the read
                // throws.
                bool isChecked = false;
                ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        if (((Graphics.Objects.AbstractGObject)checkBox).Component is Grid && ((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children.Count > 0)
                        {
                            // IsChecked is nullable, so .Value throws for an indeterminate box;
                            // the catch absorbs that and false is returned.
                            isChecked = ((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsChecked.Value;
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
                return isChecked;
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        if (((Graphics.Objects.AbstractGObject)checkBox).Component is Grid && ((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children.Count > 0)
                        {
                            // With auditing on and a signature configured on the object, a
                            // signature dialog that returns false abandons the write and the box
                            // keeps its state.
                            if (ProjectSettingsHandler.AuditEnabled && ((Graphics.Objects.GCheckBox)checkBox).HasEsign() && !Graphics.Helpers.EsignHelper.ShowEsignWindow((ConfigSuite.Security.IObjectSecurity)checkBox, ""))
                            {
                                return;
                            }
                            // Unsubscribed objects store the value as text, "True" or "False", in
                            // the tag's opening value instead of changing the control.
                            if (((Editors.AbstractPropertyContainer)checkBox).IsSubscribed)
                            {
                                ((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsChecked = value;
                            }
                            else
                            {
                                ((Graphics.Objects.GCheckBox)checkBox).Tag.OnOpenValue = value.ToString();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Maps the state to 1 for checked, 0 for unchecked and -1 for indeterminate. For example,
        /// a three-state box with IsChecked null gives -1, and a two-state box with null gives 0.
        /// </summary>
        public int IsCheckedInt
        {
            get
            {
                return ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        if (((Graphics.Objects.AbstractGObject)checkBox).Component is Grid)
                        {
                            if (((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children.Count <= 0)
                            {
                                // A Grid without a child, or a component that isn't a Grid,
                                // reports -1, the same value as indeterminate; an exception
                                // reports 0 instead.
                                return -1;
                            }
                            bool? isChecked = ((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsChecked;
                            if (isChecked.HasValue)
                            {
                                return Convert.ToBoolean(((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsChecked) ? 1 : 0;
                            }
                            if (((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsThreeState)
                            {
                                return -1;
                            }
                            return 0;
                        }
                        return -1;
                    }
                    catch (Exception)
                    {
                    }
                    return 0;
                });
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    if (((Graphics.Objects.AbstractGObject)checkBox).Component is Grid && ((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children.Count > 0)
                    {
                        // Same signature gate as the IsChecked setter: a signature dialog that
                        // returns false leaves the box as it was.
                        if (ProjectSettingsHandler.AuditEnabled && ((Graphics.Objects.GCheckBox)checkBox).HasEsign() && !Graphics.Helpers.EsignHelper.ShowEsignWindow((ConfigSuite.Security.IObjectSecurity)checkBox, ""))
                        {
                            return;
                        }
                        // Only -1 on a three-state box clears the state to indeterminate. Every
                        // other nonzero value checks the box, so 5 checks it and -1 on a two-state
                        // box also checks it, while 0 unchecks it. The control is written directly
                        // whether or not the object is subscribed.
                        if (value == -1 && ((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsThreeState)
                        {
                            ((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsChecked = null;
                        }
                        else
                        {
                            ((CheckBox)(object)((Grid)(object)((Graphics.Objects.AbstractGObject)checkBox).Component).Children[0]).IsChecked = value != 0;
                        }
                    }
                });
            }
        }

        public string FontColor
        {
            get
            {
                return ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    try
                    {
                        // BrushConverter renders a solid colour brush as an eight-digit #AARRGGBB
                        // string.
                        string text = new BrushConverter().ConvertToString(((Control)((Graphics.Objects.GCheckBox)checkBox).Format.Control).Foreground);
                        // Dropping the "#" and the two alpha digits turns "#FF112233" into
                        // "#112233"; strings of three characters or fewer are returned unchanged.
                        if (text.Length > 3)
                        {
                            text = "#" + text.Substring(3);
                        }
                        return text;
                    }
                    catch (Exception)
                    {
                    }
                    // Any failure while reading the foreground, such as a missing format control,
                    // gives "".
                    return "";
                });
            }
            set
            {
                ((Graphics.Objects.AbstractGObject)checkBox).Component.Dispatcher.Invoke(delegate
                {
                    // Accepts any string BrushConverter can parse, such as "#112233" or a named
                    // colour. An unparsable value throws and is ignored, and a parsed brush that
                    // isn't a SolidColorBrush becomes null.
                    try
                    {
                        ((Graphics.Objects.GCheckBox)checkBox).Foreground.SelectedBrush = new BrushConverter().ConvertFromString(value) as SolidColorBrush;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// The same GCheckBox is passed to the base class and kept in the field that every accessor
        /// here casts from.
        /// </summary>
        public CheckBoxScriptObject(Graphics.Objects.GCheckBox checkBox)
            : base(checkBox)
        {
            this.checkBox = checkBox;
        }
    }
}
