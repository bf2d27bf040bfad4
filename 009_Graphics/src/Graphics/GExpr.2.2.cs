/*
 * Exposes a graphic property's expression text and its displayed value, switching between a plain
 * stored string (_expr) and a logical unit (_lexpr) that may be subscribed to tags. Reading
 * returns the raw text, a formatted number, the logical unit's last result, or a placeholder
 * string when tags or results are unavailable. Writing takes one of three paths: it forwards the
 * value to a tag at runtime, stores it raw on a subscribed container, or runs the design-time path
 * of validation, change notification, semicolon trimming and creating or discarding the logical
 * unit. Both accessors share _expr, _lexpr and _container, and the getter can rewrite _expr in
 * place at runtime.
 */
namespace Graphics
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Editors;
    using Graphics.Objects;
    using Graphics.Objects.Properties;
    using Kernel.Logic;
    using Kernel.Messages;
    using Kernel.Tag;
    using ConfigSuite.Security;
    using ConfigSuite.ProjectSettings;
    using ConfigSuite.RuntimeConfiguration;
    using WPFHelpers.Converters;
    using Kernel.Helpers;
    using Kernel.Security;

    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        #region Properties
        public string Expression
        {
            get
            {
                // With no logical unit, the value comes from the stored text alone, possibly
                // reformatted as a number.
                if (this._lexpr is null)
                {
                    // At runtime a doubled "@@" is collapsed to a single "@". The text goes
                    // through CleanQuotes with the texts list before the replacement and through
                    // NormalizeQuotes with the same list after it. The rewritten text is stored
                    // back into _expr, so the replacement is done once per "@@".
                    if (Program.IsRuntime && this._expr is not null && this._expr.Contains("@@"))
                    {
                        List<TextToEscape> texts = new List<TextToEscape>();
                        this._expr = this._expr.Contains("\"") ? LogicalHelper.CleanQuotes(this._expr, ref texts) : this._expr;

                        if (new Regex("@@").Match(this._expr).Success)
                        {
                            this._expr = this._expr.Replace("@@", "@");
                        }

                        this._expr = LogicalHelper.NormalizeQuotes(this._expr, texts);
                    }

                    // Only text that parses as a double is reformatted; any other text falls
                    // through and is returned as stored, or as "" when null.
                    if (IsDecimal && this._expr is not null && double.TryParse(this._expr, out _))
                    {
                        // The project-wide decimal count is the default, and a container
                        // implementing INumberOfDecimals overrides it.
                        int decs = ProjectSettingsHandler.Decimals;

                        if (this._container is INumberOfDecimals numberOfDecimals)
                        {
                            decs = numberOfDecimals.NumberOfDecimals.Value;
                        }

                        // For layout properties the decimal count is taken from the text itself.
                        // For example, "12.5" gives Split(',').Last() = "12.5" and
                        // Split('.').Last() = "5", so decs = 1. "1,25" gives decs = 2. "12.0" ends
                        // in "0", so decs stays 0, and "12" has no separator, so decs is also 0.
                        if (PropertyName == "Width"
                            || PropertyName == "Height"
                            || PropertyName == "Top"
                            || PropertyName == "Left")
                        {
                            decs = 0;
                            if (this._expr.ToString().Contains(',') || this._expr.ToString().Contains('.'))
                            {
                                if (this._expr.ToString().Split(',').Last().Split('.').Last() != "0")
                                {
                                    decs = this._expr.ToString().Split(',').Last().Split('.').Last().Length;
                                }
                            }
                        }

                        // The number text is passed to the converter with decs as the converter
                        // parameter and the current thread's culture, and the result is returned
                        // as a string.
                        var temp_res = new ExponentialToDoubleConverter().Convert(this._expr, typeof(double), decs, Thread.CurrentThread.CurrentCulture);
                        return temp_res.ToString();
                    }

                    return this._expr ?? "";
                }
                else
                {
                    // A logical unit that is not subscribed shows its source code at design time
                    // and the stored _expr text at runtime.
                    if (!_lexpr.IsSubscribed)
                    {
                        if (!Program.IsRuntime)
                        {
                            return _lexpr.SourceCode;
                        }

                        return this._expr;
                    }

                    // If any tag in the subscription map has a ValueInt other than 192, the
                    // placeholder "----" is shown instead of a result.
                    if (this.subscriptionCounts is not null)
                    {
                        foreach (var tag in this.subscriptionCounts.Keys)
                        {
                            if (tag.ValueInt != 192)
                            {
                                return "----";
                            }
                        }
                    }

                    // "?????" stands for a subscribed expression that has not yet produced a
                    // result.
                    if (this._lexpr.LastResult is null)
                    {
                        return "?????";
                    }

                    if (!IsDecimal)
                    {
                        return this._lexpr.LastResult.ToString();
                    }

                    if (this._expr is null)
                    {
                        return this._lexpr.LastResult.ToString();
                    }

                    // Expressions that mention MaxValue or MinValue show the raw result text and
                    // skip decimal formatting.
                    if (this._expr.Contains("MaxValue"))
                        return this._lexpr.LastResult.ToString();
                    else
                        if (this._expr.Contains("MinValue"))
                        return this._lexpr.LastResult.ToString();

                    // These are the same decimal rules as the stored-text branch, applied to the
                    // text of LastResult instead of _expr.
                    int decs = ProjectSettingsHandler.Decimals;

                    if (this._container is INumberOfDecimals numberOfDecimals)
                    {
                        decs = numberOfDecimals.NumberOfDecimals.Value;
                    }

                    if (PropertyName == "Width"
                        || PropertyName == "Height"
                        || PropertyName == "Top"
                        || PropertyName == "Left")
                    {
                        decs = 0;
                        if(this._lexpr.LastResult.ToString().Contains(',') || this._lexpr.LastResult.ToString().Contains('.'))
                        {
                            if (this._lexpr.LastResult.ToString().Split(',').Last().Split('.').Last() != "0")
                            {
                                decs = this._lexpr.LastResult.ToString().Split(',').Last().Split('.').Last().Length;
                            }
                        }                        
                    }

                    var temp_res = new ExponentialToDoubleConverter().Convert(this._lexpr.LastResult.ToString(), typeof(double), decs, Thread.CurrentThread.CurrentCulture);
                    return temp_res.ToString();
                }
            }
            // The setter returns early when nothing changes, so repeated assignments raise no
            // notifications.
            set
            {
                const string valueEmpty = "";
                string objectName;
                string fullName;
                string expression;

                List<MessageData> messages;

                try
                {
                    // At runtime the value is written to the tag
                    if (this._lexpr is not null && _lexpr.IsSubscribed)
                    {
                        // Runtime writes need edit permission on the container's security object;
                        // without it the value is dropped silently.
                        if (!PermissionHandler.CanEditDoAction(Container as IObjectSecurity))
                        {
                            return;
                        }

                        // The comparison uses the formatted getter output, so a value that matches
                        // what is displayed is not written to the tag.
                        if (!Expression.Equals(value))
                        {
                            SetTagValue(value);
                        }

                        return;
                    }

                    // On a subscribed container the text is stored raw, with no validation,
                    // trimming or logical-unit handling.
                    if ((this._container != null) && this._container.IsSubscribed)
                    {
                        if (this._expr == value)
                        {
                            return;
                        }

                        this._expr = value;
                        SetChanged("Expression");
                        return;
                    }

                    if (this._expr == value)
                    {
                        return;
                    }

                    messages = new List<MessageData>();
                    objectName = valueEmpty;
                    fullName = valueEmpty;

                    // objectName and fullName feed Validate to identify the source of messages.
                    // For IGraphicObject containers, the name is suffixed with cachedExpression,
                    // for example "Rect1_Width".
                    if (this._container is AbstractGObject gObject)
                    {
                        objectName = gObject.Name.Text;

                        if (gObject.ParentDocument != null)
                        {
                            fullName = gObject.ParentDocument.FullNameDocument;
                        }
                    }
                    else if (this._container is IGraphicObject graphicObject)
                    {
                        objectName = string.Format("{0}_{1}", graphicObject.Name.Text, cachedExpression);

                        if (graphicObject.ParentSecurity is IDocument document)
                        {
                            fullName = document.FullNameDocument;
                        }
                    }

                    // Layout properties are detected here through cachedExpression, whereas the
                    // getter uses PropertyName.
                    bool isLayoutProperty = (cachedExpression == "Width")
                        || (cachedExpression == "Height")
                        || (cachedExpression == "Top")
                        || (cachedExpression == "Left");

                    // During undo or redo, validation and SetChanging are skipped, but the value
                    // is still trimmed, compiled and stored below.
                    if (!InUndoRedo)
                    {
                        // A genuine edit outside loading clears the validated flag.
                        if (!this._isLoading && this._expr != value)
                        {
                            m_bValidated = false;
                        }

                        // When evaluation is not possible, acceptance depends only on whether an
                        // error message is already present.
                        if (canEvaluate)
                        {
                            this.AcceptValue = this.Validate(value, ref messages, cachedExpression, objectName, fullName, valueEmpty);
                        }
                        else
                        {
                            this.AcceptValue = string.IsNullOrEmpty(errorMessage);
                        }

                        if (this._expr != value)
                        {
                            if (isLayoutProperty)
                            {
                                // A layout property being cleared to "" raises SetChanging only if
                                // the old text is null or contains '@'. A plain number such as
                                // "100" is kept instead of being emptied.
                                if (value != valueEmpty || this._expr is null || this._expr.Contains('@'))
                                {
                                    SetChanging("Expression");
                                }
                            }
                            else
                            {
                                SetChanging("Expression");
                            }
                        }
                    }

                    // Trailing semicolons are stripped after trimming, for example " A+B;; "
                    // becomes "A+B".
                    expression = value.Trim();

                    while (expression.EndsWith(";"))
                    {
                        expression = expression.Remove(expression.Length - 1, 1);
                    }

                    if (IsExpression(expression))
                    {
                        SetExpressionCode(expression);
                    }
                    else
                    {
                        // If non-expression text arrives and no logical unit exists,
                        // AssignToGTextBox is set; otherwise the existing unit is detached from
                        // the container.
                        if (this._lexpr is null)
                        {
                            AssignToGTextBox = true;
                        }
                        else if (this._container is not null)
                        {
                            // Remove Logic Unit from Container
                            GLogicalUnit lunit = this._lexpr as GLogicalUnit;
                            if (lunit != null)
                            {
                                // The screen-tag callbacks are unregistered before removal, so the
                                // discarded unit keeps no delegates bound to this instance.
                                lunit.UnregisterScreenTagExprCall(ParseScreenTags);
                                lunit.UnregisterIsScreenTagExprCall(EvaluateScreenTagCondition);
                            }

                            this._container.RemoveExpr(this._lexpr);
                        }

                        this._lexpr = null;
                    }

                    if (this._expr != value)
                    {
                        if (isLayoutProperty)
                        {
                            // The same layout-property rule as the SetChanging check above decides
                            // whether the trimmed text replaces _expr. This keeps each SetChanging
                            // paired with its SetChanged.
                            if (value != valueEmpty || this._expr is null || this._expr.Contains('@'))
                            {
                                this._expr = expression;
                                SetChanged("Expression");
                            }
                        }
                        else
                        {
                            this._expr = expression;
                            SetChanged("Expression");
                        }
                    }

                    // The initialized flag is reset after every design-time assignment that
                    // reaches this point.
                    isInitialized = false;

                    // A rejected value is still stored, but an "Error" change notification is
                    // raised so that bound views can show the validation error.
                    if (!this.AcceptValue)
                    {
                        SetChanged("Error");
                    }
                }
                catch (Exception)
                {
                    // On any exception the untrimmed value is stored as plain text and raises a
                    // change notification.
                    if (this._expr != value)
                    {
                        this._expr = value;
                        SetChanged("Expression");
                    }

                    // Any logical unit is removed from the container and _lexpr is cleared, so a
                    // failed assignment always leaves a plain-text expression.
                    if (this._lexpr is not null && this._container is not null)
                    {
                        this._container.RemoveExpr(this._lexpr);
                    }

                    this._lexpr = null;
                }
            }
        }
        #endregion
    }
}
