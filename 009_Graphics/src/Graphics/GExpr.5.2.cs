using ConfigSuite;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Objects;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Common;
using Kernel.Logic;
using Kernel.Scripting;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;


namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, Objects.Properties.IGraphicProperty, Kernel.Helpers.ICommonProperty, IDataErrorInfo, IDisposable, Kernel.Tag.IEventHandler
    {
#if false // repeat of GExpr.4.cs
        public virtual bool IsExpression(string text)
        {
            if (string.IsNullOrEmpty(text)) return false;
            // When the property has a language and languages are enabled, the text is treated as
            // an expression outright, unless DisabledLanguageAlwaysExpression turns this shortcut
            // off.
            if (!DisabledLanguageAlwaysExpression)
            {
                if (HasLanguage && Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    m_bIsExpression = true;
                    return m_bIsExpression;
                }
            }

            // At runtime or while loading, the cached result from an earlier call is returned
            // without reparsing, except during migration, cloning or HTML generation, where the
            // text is always analysed again.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime || _isLoading)
            {
                if (!GEditor.IsMigrating && !m_bIsClonning && !GEditor.IsGeneratingHTML)
                    return m_bIsExpression;
            }

            // A numeric constant is never an expression; this check runs before any tag lookup so
            // numbers skip enumeration entirely.
            if (AcceptNumericConstants)
                if (Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(text))
                {
                    m_bIsExpression = false;
                    return m_bIsExpression;
                }

            // Screen tag aliases come from the owning document; with no document, dic stays null
            // and the enumerator gets no aliases.
            Dictionary<string, string> dic = null;
            if (_container is Objects.AbstractGObject && (_container as Objects.AbstractGObject).ParentDocument != null)
            {
                dic = (Container as Objects.AbstractGObject).ParentDocument.ScreenTags.Dic;
            }
            else
            {
                if (_container is Objects.ItemObjects.AbstractItemGraphicObject && (_container as Objects.ItemObjects.AbstractItemGraphicObject).ParentDocument != null)
                {
                    dic = (Container as Objects.ItemObjects.AbstractItemGraphicObject).ParentDocument.ScreenTags.Dic;
                }
            }

            VectorTagEnumerator _tagEnumerator = new VectorTagEnumerator(text, dic);
            _tagEnumerator.AllowTagInIndex = true;

            string _format = "";
            GDocument _doc = null;
            if (_container != null)
            {
                if (_container is Objects.AbstractGObject)
                    _doc = (_container as Objects.AbstractGObject).ParentDocument;
                else if (_container is Objects.ItemObjects.AbstractItemGraphicObject)
                    _doc = (_container as Objects.ItemObjects.AbstractItemGraphicObject).ParentDocument;
                else if (_container is GViewElement)
                    _doc = (_container as GViewElement).ParentDocument;

                if (_doc != null)
                {
                    // Only the base alias name is looked up: for "#Motor.Speed" the key is
                    // "Motor", which yields the format used by the screen tag enumerator.
                    string _tagName = text;
                    if (_tagName.StartsWith('#'.ToString()))
                        _tagName = _tagName.Remove(0, 1);
                    if (_tagName.Contains('.'))
                        _tagName = _tagName.Substring(0, _tagName.IndexOf('.'));

                    if (_doc.ScreenTags.Dic.ContainsKey(_tagName))
                        _format = _doc.ScreenTags.Dic[_tagName];
                }
            }

            // Trailing semicolons are removed only for the screen tag check; the vector tag
            // enumerator still receives the original text.
            string _e = text;
            while (_e.EndsWith(";"))
                _e = _e.Remove(_e.Length - 1, 1);

            m_bIsExpression = _tagEnumerator.MoveNext();

            ScreenTagEnumerator _sEnum = new ScreenTagEnumerator(_e, _format, false);

            // A vector tag match counts only when it parses without error; otherwise, and when no
            // vector tag was found, the text can still qualify as a screen tag reference.
            if (m_bIsExpression)
            {
                KeyValuePair<Kernel.Tag.EnumTagStringErrors, string> ErrorCode = _tagEnumerator.Current.ErrorCode;
                if (ErrorCode.Key != Kernel.Tag.EnumTagStringErrors.OK)
                {
                    m_bIsExpression = _sEnum.MoveNext();
                }
            }
            else
            {
                m_bIsExpression = _sEnum.MoveNext();
            }

            // The screen tag enumerator is disposed on every path that reaches the tag checks.
            _sEnum.Dispose();

            return m_bIsExpression;
        }
        [System.ComponentModel.Browsable(false)]
        public bool HasError
        {
            get
            {
                return m_bHasError;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool Validated
        {
            get
            {
                return m_bValidated;
            }
        }


        public virtual bool checkParameters(string expression)
        {
            return false;
        }

        /// <summary>
        /// Builds the logic expression named after the container; an existing _id is pushed into
        /// the new unit so the identity survives recreation, otherwise the new unit's Id is kept.
        /// </summary>
        protected virtual ILogicalExpr createExpr()
        {
            string _name = "";
            if (_container != null)
            {
                if (_container is Objects.AbstractGObject)
                    _name = (_container as Objects.AbstractGObject).Name.Text;
                else if (_container is Graphics.Objects.IGraphicObject)
                    _name = (_container as Graphics.Objects.IGraphicObject).Name.Text;
            }

            ILogicalExpr _result = _fact.CreateGExpr(_name);

            _result.HasLanguage = HasLanguage;

            // Property change notifications from the expression are only forwarded at runtime, not
            // in the editor.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                _result.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            }

            if (_id != null)
            {
                ((ILogicalUnit)_result).Id = _id;
            }
            else
            {
                _id = ((ILogicalUnit)_result).Id;
            }

            // Only GLogicalUnit instances get the screen tag callbacks; other ILogicalExpr
            // implementations evaluate without them.
            GLogicalUnit _u = _result as GLogicalUnit;
            if (_u != null)
            {
                _u.RegisterScreenTagExprCall(ParseScreenTags);
                _u.RegisterIsScreenTagExprCall(EvaluateScreenTagCondition);
            }

            if (_result != null)
            {
                m_sFunctionName = ((ILogicalUnit)_result).FunctionName;
            }

            return _result;
        }

        public bool AssignValueToFirstTag
        {
            get
            {
                return _assignValueToFirstTag;
            }
            // The value is stored even before the expression exists, and pushed to it when it
            // already does.
            set
            {
                _assignValueToFirstTag = value;
                if (_lexpr != null)
                {
                    _lexpr.AssignValueToFirstTag = value;
                }
            }
        }
#endif

        /// <summary>
        /// Returns true only when the first screen tag in the expression, cut at the first space,
        /// ')', ';', comparison or '!' character and prefixed with '#', enumerates under its
        /// document format.
        /// </summary>
        private bool EvaluateScreenTagCondition(string expression)
        {
            string _exprFormat = "";

            if (!Kernel.Helpers.RegularExpressions.ValidScreenTagSintax.IsMatch(expression))
                return false;

            GDocument _doc = null;
            if (_container != null)
            {
                if (_container is AbstractGObject)
                {
                    _doc = (_container as AbstractGObject).ParentDocument;
                }
            }

            System.Text.RegularExpressions.Match _srcMatch = Kernel.Helpers.RegularExpressions.ValidScreenTagSintax.Match(expression);

            string _expr = _srcMatch.Value;
            // When the match contains a space, the second space-separated word of the whole
            // expression is used as the alias.
            if (_expr.Contains(" "))
                _expr = expression.Split(' ')[1];

            if (_expr.StartsWith('#'.ToString()))
                _expr = _expr.Remove(0, 1);

            if (_expr.Contains('.'))
                _expr = _expr.Substring(0, _expr.IndexOf('.'));

            while (_expr.EndsWith(";"))
                _expr = _expr.Remove(_expr.Length - 1, 1);

            if ((_doc != null) && (_doc.ScreenTags.Dic.ContainsKey(_expr)))
            {
                _exprFormat = _doc.ScreenTags.Dic[_expr];
            }

            // The condition starts at the match position, so text before the screen tag is
            // ignored.
            string _condition = expression.Substring(_srcMatch.Index);

            if (_condition.IndexOfAny(new char[] { ' ', ')', ';', '=', '!', '<', '>' }) > -1)
            {
                _condition = _condition.Substring(0, _condition.IndexOfAny(new char[] { ' ', ')', ';', '=', '!', '<', '>' }));
            }

            if (!_condition.StartsWith('#'.ToString())) _condition = "#" + _condition;

            while (_condition.EndsWith(";"))
                _condition = _condition.Remove(_condition.Length - 1, 1);

            ScreenTagEnumerator _tagEnumerator = new ScreenTagEnumerator(_condition, _exprFormat, false);

            bool _result = _tagEnumerator.MoveNext();

            _tagEnumerator.Dispose();
            return _result;
        }
    }
}
