/*
 * Implements the Expression property of GExpr, which turns a property's stored text or its
 * compiled logical unit into display text and handles new values. The getter returns the compiled
 * unit's live result while it is subscribed, its source text at design time, or the stored text,
 * rounding numeric output to a decimal count. The setter chooses between SetTagValue when the unit
 * is subscribed, raw storage when the container is subscribed, and full handling otherwise. Full
 * handling validates, raises changing and changed notifications, and then compiles the text or
 * drops the unit.
 */
using ConfigSuite;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using WPFHelpers.Converters;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
		/// <summary>
		/// Expression assiocated with the property.
		/// </summary>
		public string Expression
        {
            get
            {
                if (_lexpr != null)
                {
                    // An unsubscribed unit has no live value, so the runtime shows the stored text
                    // and the editor shows the unit's source code.
                    if (!((ILogicalUnit)_lexpr).IsSubscribed)
                    {
                        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                            return _expr;
                        // mostra pela linguagem interpretada!
                        return ((ILogicalUnit)_lexpr).SourceCode;
                    }

                    // If any subscribed tag property has a ValueInt other than 192, the result is
                    // replaced by the placeholder "----".
                    if (subscriptionCounts != null)
                        foreach (ITagProperty tagProperty in subscriptionCounts.Keys)
                            if (tagProperty.ValueInt != 192) return "----";

                    // avoids null evaluation result!
                    if (_lexpr.LastResult == null)
                        return "?????";
                    // Text that is not decimal, is null, or mentions MaxValue or MinValue skips
                    // rounding, so those extreme values are not reformatted.
                    if (!IsDecimal || _expr == null || _expr.Contains("MaxValue") || _expr.Contains("MinValue"))
                        return _lexpr.LastResult.ToString();

                    // avoid exponential numbers
                    ExponentialToDoubleConverter cvt = new();
                    // The decimal count defaults to the project setting, and a container
                    // implementing INumberOfDecimals overrides it.
                    int Decimals = ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals;
                    if (_container != null && _container is INumberOfDecimals)
                    {
                        Decimals = ((INumberOfDecimals)_container).NumberOfDecimals.Value;
                    }
                    // Position and size properties default to 0 decimals unless the result has a
                    // fractional part other than "0". For "12.50" the text after the last comma
                    // and period is "50", so 2 decimals are used. For "12.0" it is "0", so 0
                    // decimals are used.
                    if (PropertyName == "Width" || PropertyName == "Height" || PropertyName == "Top" || PropertyName == "Left")
                    {
                        Decimals = 0;
                        if ((_lexpr.LastResult.ToString().Contains(',') || _lexpr.LastResult.ToString().Contains('.'))
                            && _lexpr.LastResult.ToString().Split(',').Last().Split('.').Last() != "0")
                        {
                            Decimals = _lexpr.LastResult.ToString().Split(',').Last().Split('.').Last().Length;
                        }
                    }
                    // The converter receives the text, the double target type, the decimal count
                    // as its parameter and the current culture.
                    return cvt.Convert((object)_lexpr.LastResult.ToString(), typeof(double), Decimals, Thread.CurrentThread.CurrentCulture).ToString();
                }

                // At runtime, "@@" in the stored text is collapsed to "@". CleanQuotes fills
                // lstTxt from the quoted parts and NormalizeQuotes reuses it afterwards. This
                // rewrites _expr itself, so the change outlives this read.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && _expr != null && _expr.Contains("@@"))
                {
                    List<TextToEscape> lstTxt = new();
                    if (_expr.Contains("\""))
                        _expr = LogicalHelper.CleanQuotes(_expr, ref lstTxt);
                    if (new Regex("@@").Match(_expr).Success)
                        _expr = _expr.Replace("@@", "@");
                    _expr = LogicalHelper.NormalizeQuotes(_expr, lstTxt);
                }

                double value;
                // A null value gives "", and text that is not decimal or does not parse as a
                // double is returned unchanged.
                if (!IsDecimal || _expr == null || !double.TryParse(_expr, out value))
                    return _expr == null ? "" : _expr;

                int decimals = ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals;
                if (_container != null && _container is INumberOfDecimals)
                {
                    decimals = ((INumberOfDecimals)_container).NumberOfDecimals.Value;
                }
                // This is the same dimension rule as above, applied to the stored text instead of
                // a computed result.
                if (PropertyName == "Width" || PropertyName == "Height" || PropertyName == "Top" || PropertyName == "Left")
                {
                    decimals = 0;
                    if ((_expr.Contains(',') || _expr.Contains('.'))
                        && _expr.Split(',').Last().Split('.').Last() != "0")
                    {
                        decimals = _expr.Split(',').Last().Split('.').Last().Length;
                    }
                }
                return new ExponentialToDoubleConverter().Convert((object)_expr, typeof(double), decimals, Thread.CurrentThread.CurrentCulture).ToString();
            }
            set
            {
                try
                {
                    // Edits to a subscribed unit go to SetTagValue only when the user has edit
                    // rights. They also must differ from the current getter output, which may be a
                    // placeholder such as "----".
                    if (_lexpr != null && ((ILogicalUnit)_lexpr).IsSubscribed)
                    {
                        if (PermissionHandler.CanEditDoAction(Container as IObjectSecurity) && !Expression.Equals(value))
                            SetTagValue(value);
                        return;
                    }

                    // While the container is subscribed, the value is stored as given with no
                    // validation or compilation.
                    if (_container != null && _container.IsSubscribed)
                    {
                        if (_expr != value)
                        {
                            _expr = value;
                            SetChanged("Expression");
                        }
                        return;
                    }

                    if (_expr == value) return;

                    // These values give Validate its context: the object's name (suffixed with the
                    // property name for IGraphicObject) and the full name of its document.
                    List<MessageData> errors = new();
                    string text = "";
                    string path = "";
                    if (_container is AbstractGObject)
                    {
                        text = ((AbstractGObject)_container).Name.Text;
                        if (((AbstractGObject)_container).ParentDocument != null)
                            path = ((AbstractGObject)_container).ParentDocument.FullNameDocument;
                    }
                    else if (_container is IGraphicObject)
                    {
                        text = string.Format("{0}_{1}", ((IGraphicObject)_container).Name.Text, propertyName);
                        if (((IObjectSecurity)_container).ParentSecurity is IDocument)
                            path = ((IDocument)((IObjectSecurity)_container).ParentSecurity).FullNameDocument;
                    }

                    bool isDimension = propertyName == "Width" || propertyName == "Height" || propertyName == "Left" || propertyName == "Top";

                    // Undo and redo replay values that were already accepted, so validation and
                    // the changing notification are skipped.
                    if (!InUndoRedo)
                    {
                        if (!_isLoading && _expr != value)
                            m_bValidated = false;

                        if (validationEnabled)
                            AcceptValue = Validate(value, ref errors, propertyName, text, path, "");
                        else
                            AcceptValue = string.IsNullOrEmpty(errorMessage);

                        if (_expr != value)
                        {
                            // Clearing a dimension property to "" while it holds plain text
                            // without '@' raises no notification. The matching guard below also
                            // leaves the old text in place, so Width "100" set to "" stays "100".
                            if (!isDimension || value != "" || _expr == null || _expr.Contains('@'))
                                SetChanging("Expression");
                        }
                    }

                    // A null value throws here and falls to the catch block, which stores it raw.
                    string new_value = value.Trim();
                    if (new_value != null)
                    {
                        // All trailing semicolons are removed, so "a+b;;" becomes "a+b".
                        while (new_value.EndsWith(";"))
                        {
                            new_value = new_value.Remove(new_value.Length - 1, 1);
                        }
                    }

                    // Text recognised as an expression is compiled by UpdateExpression. Otherwise
                    // any existing unit loses its screen-tag callbacks and is removed from the
                    // container before being dropped.
                    if (IsExpression(new_value))
                    {
                        UpdateExpression(new_value);
                    }
                    else
                    {
                        if (_lexpr != null && _container != null)
                        {
                            GLogicalUnit unit = _lexpr as GLogicalUnit;
                            if (unit != null)
                            {
                                unit.UnregisterScreenTagExprCall(new LogicalUnit.ScreenTagExprCallHandler(GetScreenTagEnumerators));
                                unit.UnregisterIsScreenTagExprCall(new LogicalUnit.IsScreenTagExprCallHandler(MatchesScreenTag));
                            }
                            _container.RemoveExpr(_lexpr);
                        }
                        else if (_lexpr == null)
                        {
                            // With no previous unit, plain text sets AssignToGTextBox.
                            AssignToGTextBox = true;
                        }
                        _lexpr = null;
                    }

                    if (_expr != value)
                    {
                        if (!isDimension || value != "" || _expr == null || _expr.Contains('@'))
                        {
                            // The trimmed text is stored, while the comparison above uses the
                            // untrimmed value.
                            _expr = new_value;
                            SetChanged("Expression");
                        }
                    }

                    // A rejected value raises an "Error" change so bound views can show the
                    // validation message.
                    isHandled = false;
                    if (!AcceptValue)
                        SetChanged("Error");
                }
                catch (Exception)
                {
                    // On any exception the raw value is kept, and the unit is detached and
                    // dropped, leaving the property as plain text.
                    if (_expr != value)
                    {
                        _expr = value;
                        SetChanged("Expression");
                    }
                    if (_lexpr != null && _container != null)
                        _container.RemoveExpr(_lexpr);
                    _lexpr = null;
                }
            }
        }
	}
}
