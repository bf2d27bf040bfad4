/*
 * Turns property-change notifications into change keys for `SetChanging`, and checks new values
 * typed for the size and position properties. `ProcessPropertyChanging` maps each change to a key.
 * It uses the sender for the permission and draggable objects and the property name for everything
 * else. `DisplayTags_AcceptExpressionValueEvent` accepts a plain number through the matching
 * `AcceptObject*` method and checks text containing '#' or '@' as a tag or script. It writes any
 * failure to `m_sError` and logs it.
 */
namespace Graphics.Objects
{
	using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Editors.Controls.Validation;
using Graphics.DockableWindows;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Linq;

    public abstract partial class AbstractGObject
    {
        /// <summary>
        /// Runs the sender checks before the name checks. The edit-action permission branch has no
        /// return, so the name checks below still run for that event.
        /// </summary>
        protected virtual void ProcessPropertyChanging(
            object obj,
            PropertyChangingEventArgs e)
        {
            // With no `_component` attached, no change key is recorded.
            if (_component == null)
            {
                return;
            }
            string b = e.PropertyName;
            if (obj == m_oCanEditDoActionPermissions)
            {
                SetChanging("OCanEditDoAction");
            }
            if (obj == m_oCanEsignPermissions)
            {
                SetChanging("OCanEsign");
                return;
            }
            if (obj == draggableValue)
            {
                SetChanging("Draggable");
                return;
            }
            // All four geometry names share one key, so changing Width and then Left records
            // "LocationSize" both times.
            if (b == "Width" || b == "Height" || b == "Top" || b == "Left")
            {
                SetChanging("LocationSize");
                return;
            }
            // The modifier flags and the key share one "HotKey" key.
            if (b == "HasAltMod" || b == "HasShiftMod" || b == "HasCtrlMod" || b == "HKKey")
            {
                SetChanging("HotKey");
            } else
            {
                // Any other property is recorded under its own name.
                SetChanging(e.PropertyName.ToString());
            }
        }

        /// <summary>
        /// Returns true when the value is accepted and `m_sError` is cleared. Returns false when
        /// rejected, with `m_sError` holding the reason. Each property is matched either by its
        /// `GExpr` object or by `propertyName`.
        /// </summary>
        public bool DisplayTags_AcceptExpressionValueEvent(

            GExpr property,
            string propertyName,
            string newValue,
            ref string m_sError,
            bool showMessageBox = true)
        {
            string text = "";
            double num = 0.0;
            string text2 = "";

            // While the application is being validated, the stored expression is checked instead
            // of the incoming value.
            if (LogicalCompiler.ValidatingApplication)
            {
                text = property.Expression;
            }
            else
            {
                text = newValue;
            }

            // If the new text is empty, or drops '@' while the current expression is a valid tag
            // name, the current expression is saved in the `_last*` field before it is replaced.
            if (text == "" || (!text.Contains('@') && property.Expression.Contains('@') && TagManager.IsValidTagName(property.Expression, true)))
            {
                if (property == Size._HeightTag || propertyName == "Height")
                {
                    Size._lastHeight = property.Expression; // save the last expression
                }
                else if (property == Size._WidthTag || propertyName == "Width")
                {
                    Size._lastWidth = property.Expression; // save the last expression
                }
                else if (property == Location._LeftTag || propertyName == "Left")
                {
                    Location._lastLeft = property.Expression; // save the last expression
                }
                else if (property == Location._TopTag || propertyName == "Top")
                {
                    Location._lastTop = property.Expression; // save the last expression
                }
            }

            // The container's name goes into the editor reference, so a logged error points at
            // this object.
            if (property.Container is AbstractGObject)
            {
                text2 = ((AbstractGObject)property.Container).Name.Text;
            }
            else if (property.Container is IGraphicObject)
            {
                text2 = ((IGraphicObject)property.Container).Name.Text;
            }

            Kernel.Messages.GraphicEditorReference editorReference = new Kernel.Messages.GraphicEditorReference(text2, 1, null);

            try
            {
                // A valid '@' tag skips this block and is accepted at the end. Anything else is
                // tried as a number, then as a tag or script.
                if (!text.Contains('@') || !TagsValidationRules.ValidateTag(text, true))
                {
                    // Commas become dots before parsing with the invariant culture, so "12.5" and
                    // "12,5" both parse as 12.5 under any culture.
                    if (double.TryParse(text.Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num))
                    {
                        // Each `AcceptObject*` result is returned directly. If the text is numeric
                        // but none of the four properties match, execution reaches the success
                        // path.
                        double num2 = 0.0;

                        if (property == Size._HeightTag || propertyName == "Height")
                        {
                            return AcceptObjectHeight(Size.Height, ref num2, num, ref m_sError);
                        }
                        if (property == Size._WidthTag || propertyName == "Width")
                        {
                            return AcceptObjectWidth(Size.Width, ref num2, num, ref m_sError);
                        }
                        if (property == Location._LeftTag || propertyName == "Left")
                        {
                            return AcceptObjectLeft(Location.Left, ref num2, num, ref m_sError);
                        }
                        if (property == Location._TopTag || propertyName == "Top")
                        {
                            return AcceptObjectTop(Location.Top, ref num2, num, ref m_sError);
                        }
                    }
                    else
                    {
                        // For text like "#Screen1", `ValidateScreenTags` runs. For other text with
                        // '#' or '@', `ValScript` runs. Plain text like "abc" gets the
                        // expression-or-number error naming the property.
                        if (text.Contains('#') || text.Contains('@'))
                        {
                            if (text.StartsWith("#"))
                            {
                                m_sError = ValidateScreenTags(text);
                            }
                            else if (!TagsValidationRules.ValScript(text, true, showMessageBox, true))
                            {
                                m_sError = string.Format(StringTable.TagException_Exception, newValue);
                            }
                        }
                        else
                        {
                            m_sError = string.Format(StringTable.Expression_or_double_error, propertyName);
                        }

                        // Logging is skipped during application validation. False is returned even
                        // when `m_sError` ended up empty.
                        if (!string.IsNullOrEmpty(m_sError) && !LogicalCompiler.ValidatingApplication)
                        {
                            Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, new Kernel.Messages.MessageData(m_sError, (ParentDocument == null) ? "" : ParentDocument.Name, null, ParentDocument?.Path, editorReference));
                        }
                        return false;
                    }
                }
            }
            catch (InvalidTagSyntaxException ex)
            {
                // With several objects selected, the syntax error is only reported when the common
                // property values are equal. Otherwise the exception is swallowed and the method
                // returns true.
                bool hasMultipleObjectsSelected = ((GView)((GraphicsDock)ParentDocument.Editor.Container.ActiveView).Content).HasMultipleObjectsSelected;

                if (!hasMultipleObjectsSelected || property.IsCommonPropertyEqual)
                {
                    m_sError = ex.Message;
                    Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, new Kernel.Messages.MessageData(m_sError, ParentDocument.FullNameDocument, ex, GetEditorReference()));
                    return false;
                }
            }
            // Clears any earlier error text, because the caller passes `m_sError` by reference.
            m_sError = "";
            return true;
        }
    }
}
