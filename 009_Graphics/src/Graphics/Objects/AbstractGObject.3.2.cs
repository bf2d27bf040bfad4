/*
 * Translates property-change notifications from a graphic object's inner values into change names
 * passed to SetChanging, and validates text typed for the Height, Width, Left and Top properties.
 * ProcessPropertyChanging maps the sending object or the event's property name onto one name,
 * merging the four geometry properties into "LocationSize" and the hotkey parts into "HotKey".
 * DisplayTags_AcceptExpressionValueEvent takes a new value and first keeps the prior tag
 * expression when it is being dropped. It then hands a number to the matching AcceptObject method,
 * accepts a tag reference, or reports an error through m_sError and the logger.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;

namespace Graphics.Objects
{
    /// <summary>
    /// Базовый графический объект
    /// </summary>
    public abstract partial class AbstractGObject
    {
        #region Event
        /// <summary>
        /// This method is called by the set accessor of each property if the property value is about to change.
        /// </summary>
        /// <param name="obj">The IPropertyContainer containing the property that is going to change.</param>
        /// <param name="e">A PropertyChangingEventArgs object</param>
        protected virtual void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            string sPropertyName = null;

            // Without a component nothing is reported at all, including the permission and drag
            // values below.
            if (_component == null)
                return;

            // The sender is compared by reference against the inner permission and drag objects.
            // After this branch execution carries on, so the switch below also runs with the
            // event's own property name.
            if (obj == m_oCanEditDoActionPermissions)
            {
                SetChanging("OCanEditDoAction");
            }
            if (obj == m_oCanEsignPermissions)
            {
                SetChanging("OCanEsign");
                return;
            }

            // This branch and the previous one return early, so their inner property names never
            // reach the switch.
            if (obj == draggableValue)
            {
                SetChanging("Draggable");
                return;
            }

            sPropertyName = e.PropertyName;

            // отбираем все изменения, вызывающие перестройку объекта,
            // и превращаем их в одно - "LocationSize"
            switch (sPropertyName)
            {
                case "Width":
                case "Height":
                case "Top":
                case "Left":
                    SetChanging("LocationSize");
                    break;
                case "HKKey":
                case "HasAltMod":
                case "HasCtrlMod":
                case "HasShiftMod":
                    SetChanging("HotKey");
                    break;
                default:
                    // Any other property name is passed through unchanged.
                    SetChanging(e.PropertyName.ToString());
                    break;
            }
        }

        /// <summary>
        /// Returns true when the value is accepted, with m_sError cleared, and false with m_sError
        /// set otherwise. propertyName is checked alongside the GExpr reference, so either one
        /// selects the geometry field. showMessageBox is only forwarded to ValScript.
        /// </summary>
        public bool DisplayTags_AcceptExpressionValueEvent(GExpr property, string propertyName, string newValue, ref string m_sError, bool showMessageBox = true)
        {
            double dValue = 0;
            string sValue = "";
            string sParentObject = "";

            // While the application is being validated, the stored expression is rechecked instead
            // of the new text.
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                sValue = newValue;
            else
                sValue = property.Expression;

            // When the value is cleared, or a plain value replaces an expression that is a valid
            // tag name containing '@', the old expression is saved in the matching _last field
            // before it is lost. For example, typing "40" over a tag expression on Height stores
            // that tag expression in Size._lastHeight.
            if (sValue == "" || (!sValue.Contains('@') && property.Expression.Contains('@') && Kernel.Tag.TagManager.IsValidTagName(property.Expression, true)))
            {
                if (property == Size._HeightTag || propertyName == "Height")
                {
                    Size._lastHeight = property.Expression;
                }
                else if (property == Size._WidthTag || propertyName == "Width")
                {
                    Size._lastWidth = property.Expression;
                }
                else if (property == Location._LeftTag || propertyName == "Left")
                {
                    Location._lastLeft = property.Expression;
                }
                else if (property == Location._TopTag || propertyName == "Top")
                {
                    Location._lastTop = property.Expression;
                }
            }

            // The container's name only labels the log reference; a container of any other type,
            // or none, leaves it empty.
            if (property.Container != null)
            {
                if (property.Container is AbstractGObject)
                {
                    sParentObject = ((AbstractGObject)property.Container).Name.Text;
                }
                else if (property.Container is IGraphicObject)
                {
                    sParentObject = ((IGraphicObject)property.Container).Name.Text;
                }
            }

            // Used only by the log call in the non-numeric branch; the catch block logs with
            // GetEditorReference instead.
            var oRef = new Kernel.Messages.GraphicEditorReference(sParentObject, Editors.GraphicEditorErrLevel.OBJECT, null);

            bool result = false;
            try
            {
                // Text that contains '@' and passes tag validation skips this block and is
                // accepted at the end without any AcceptObject call.
                if (!sValue.Contains('@') || !Editors.Controls.Validation.TagsValidationRules.ValidateTag(sValue, true))
                {
                    // Commas become dots before parsing with the invariant culture, so "12.5" and
                    // "12,5" both parse under any culture, giving 12.5.
                    if (double.TryParse(sValue.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                    {
                        // Receives the ref output of the AcceptObject methods; it is not read
                        // afterwards.
                        double temp = 0;

                        // Each AcceptObject method gets the current value and the parsed one, and
                        // its result is returned directly. A number for a property matching none
                        // of the four falls through and is accepted at the end.
                        if (property == Size._HeightTag || propertyName == "Height")
                        {
                            result = AcceptObjectHeight(Size.Height, ref temp, new double?(dValue), ref m_sError);
                            return result;
                        }
                        if (property == Size._WidthTag || propertyName == "Width")
                        {
                            result = AcceptObjectWidth(Size.Width, ref temp, new double?(dValue), ref m_sError);
                            return result;
                        }
                        if (property == Location._LeftTag || propertyName == "Left")
                        {
                            result = AcceptObjectLeft(Location.Left, ref temp, new double?(dValue), ref m_sError);
                            return result;
                        }
                        if (property == Location._TopTag || propertyName == "Top")
                        {
                            result = AcceptObjectTop(Location.Top, ref temp, new double?(dValue), ref m_sError);
                            return result;
                        }
                    }
                    else
                    {
                        // Reached when the text is not a number; text with neither '#' nor '@',
                        // including an empty string, gets the expression-or-number error.
                        if (sValue.Contains("#") || sValue.Contains("@"))
                        {
                            // Text beginning with '#' goes to ValidateScreenTags, whose return
                            // value becomes the error text.
                            if (sValue.StartsWith("#"))
                            {
                                m_sError = this.ValidateScreenTags(sValue);
                            }
                            else if (!Editors.Controls.Validation.TagsValidationRules.ValScript(sValue, true, showMessageBox, true))
                            {
                                m_sError = String.Format(ConfigSuite.Internationalization.StringTable.TagException_Exception, newValue);
                            }
                        }
                        else
                        {
                            m_sError = String.Format(ConfigSuite.Internationalization.StringTable.Expression_or_double_error, propertyName);
                        }

                        // During application validation the error is returned but not logged.
                        if (!string.IsNullOrEmpty(m_sError) && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
                        {
                            Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new Kernel.Messages.MessageData(m_sError, ParentDocument != null ? ParentDocument.Name : "", null, ParentDocument != null ? ParentDocument.Path : null, oRef));
                        }

                        result = false;
                        return result;
                    }
                }
            }
            catch (Kernel.Exceptions.InvalidTagSyntaxException exception)
            {
                // Check if user has selected more than one object
                bool hasMultipleObjectsSelected = ((GView)((Graphics.DockableWindows.GraphicsDock)ParentDocument.Editor.Container.ActiveView).Content).HasMultipleObjectsSelected;
                // With several objects selected and differing values for this property, the syntax
                // error is swallowed and the method falls through to return true.
                if (!hasMultipleObjectsSelected || property.IsCommonPropertyEqual)
                {
                    m_sError = exception.Message;
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new Kernel.Messages.MessageData(m_sError, ParentDocument.FullNameDocument, exception, GetEditorReference()));
                    result = false;
                    return result;
                }
            }

            m_sError = "";
            return true;
        }
        #endregion
    }
}
