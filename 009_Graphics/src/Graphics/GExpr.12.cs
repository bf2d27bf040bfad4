namespace Graphics
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Xml.Serialization;
    using Editors;
    using Editors.Controls.Validation;
    using Graphics.Objects;
    using Graphics.Objects.ItemObjects;
    using Graphics.Objects.Properties;
    using Kernel;
    using Kernel.Engine;
    using Kernel.Helpers;
    using Kernel.Logic;
    using Kernel.Tag;
    using WPFHelpers.Converters;

    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging,
        ICloneable, IComparable, IGraphicProperty,
        ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        [DataMember(Name = "ID", Order = 0)]
        protected string _id;
        [DataMember(Name = "Expression", Order = 2)]
        protected string _expr;
        string cachedExpr;
        protected IPropertyContainer _container;
        protected bool _isLoading;

        [DataMember(Name = "LogicalExpression")]
        protected ILogicalExpr _lexpr;
        [DataMember(Name = "FunctionName")]
        protected string m_sFunctionName;

        EngineInfo engineInfo;

        protected bool inUndoRedo;
        protected bool acceptDoubleTagIdentifier;
        protected bool m_bIsClonning;
        bool hasLanguage;
        [DataMember(Name = "AssignValueToFirstTag", Order = 3)]
        protected bool _assignValueToFirstTag;

        [DataMember(Name = "IsExpression", Order = 4)]
        protected bool m_bIsExpression;
        [DataMember(Name = "HasError")]
        protected bool m_bHasError;
        [DataMember(Name = "Error")]
        string errorMessage;
        [DataMember(Name = "Validated")]
        protected bool m_bValidated;
        IEngine engine;
        IEvent dynamicSizeEvent;
        bool showAutoComplete;
        bool canValidate;
        bool acceptStringConstants;
        bool acceptNumericConstants;
        bool canAddressVectors;
        bool acceptReservedWords;
        string cachedExpression;
#if false // repeat of GExpr.cs
        [DataMember(Name = "AssignToGTextBox")]
        bool assignToGTextBox;
#endif
        TagsValidationRules tagsValidationRules;
        bool isInitialized;
        protected ILogicalCompiler s_oLogicalCompiler;
        [Browsable(false)]
        bool disabledLanguageAlwaysExpression;
        string cachedText;
        PropertyChangedEventHandler propertyChanged;
        PropertyChangingEventHandler propertyChangingHandler;
        bool canSerialize;
        AcceptExpressionValueHandler acceptExpressionHandler;
        bool canEvaluate;
        bool addressesTag;
        Dictionary<ITagProperty, int> subscriptionCounts;
        Dictionary<ITagProperty, IEvent> subscribedEvents;
        bool isDisposed;
        internal static GExpr defaultInstance;

        public bool HasLanguage {
            get { return hasLanguage; } set { hasLanguage = value; }
        }

        /// <summary>
        /// Defines if an expression is in an undo redo operation
        /// </summary>
        public bool InUndoRedo {
            get { return inUndoRedo; }
            set { inUndoRedo = value; }
        }

        /// <summary>
        /// Defines if expression is in a processing clonning
        /// process
        /// </summary>
        public bool IsClonning {
            get { return m_bIsClonning; }
            set { m_bIsClonning = value; }
        }

        /// <summary>
        /// Defines if expression has an double instance of an IdTag instance.
        /// </summary>
        public bool AcceptDoubleTagIdentifier {
            get { return acceptDoubleTagIdentifier; }
            set { acceptDoubleTagIdentifier = value; }
        }
        public bool ShowAutoComplete { get { return showAutoComplete; } set { showAutoComplete = value; } }

        public string Expr {
            get { return _expr; }
        }

        [Browsable(false)]
        public string InitialValue { get { return cachedExpr; } }
        public IPropertyContainer Container {
            get { return _container; }
            set {
                // Setting the same container again only ends the loading state; nothing is
                // registered twice.
                if (_container == value)
                {
                    _isLoading = false;
                    return;
                }

                // The unit is removed from the old owner before the new owner is set, so it is
                // never listed by two containers at once.
                if (_container != null && _lexpr != null)
                    _container.RemoveExpr(_lexpr);
                _container = value;
                // Plain text that is not an expression gets no logical unit, and a null container
                // just detaches. Both still clear the loading flag.
                if (_container == null || !IsExpression(_expr))
                {
                    _isLoading = false;
                    return;
                }
                if (_lexpr == null)
                {
                    // The unit is made only once and then reused, so its source code is the
                    // expression text from when it was first made.
                    _lexpr = createExpr();
                    _lexpr.SourceCode = _expr;
                    // At runtime a value that is not flagged as an expression is treated as a
                    // string constant.
                    if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                        _lexpr.IsStringConstant = !m_bIsExpression;
                }
                _container.AddExpr(_lexpr);
                // The result is kept both here and on the unit, so the serialized flag and the
                // unit agree.
                _lexpr.AssignValueToFirstTag = _assignValueToFirstTag = CanAssingValueToTag(_expr, this);
                _lexpr.AcceptStringConstants = acceptStringConstants;
                _lexpr.AcceptNumericConstants = acceptNumericConstants;
                _lexpr.AddressesITag = AddressesITag;
                // Set LogicalUnit properties
                GLogicalUnit lunit = _lexpr as GLogicalUnit;
                if (lunit != null)
                {
                    // The owner name comes from the object itself, or from the parent of an item
                    // object. It is empty when neither applies.
                    string containerName;
                    if (_container is AbstractGObject)
                        containerName = (_container as AbstractGObject).Name.Text;
                    else if (_container is IGraphicObject)
                        containerName = (_container as IGraphicObject).Name.Text;
                    else if (_container is IItemGraphicObject && (_container as IItemGraphicObject).ParentObject != null)
                        containerName = ((_container as IItemGraphicObject).ParentObject).Name.Text;
                    else
                        containerName = "";

                    // The name is written only when it differs, which avoids needless change on
                    // the unit.
                    if (string.IsNullOrEmpty(lunit.ParentObjectName) || !(lunit.ParentObjectName.Equals(containerName)))
                        lunit.ParentObjectName = containerName;

                    // Screen-tag parsing and condition callbacks are registered only outside
                    // runtime, where the expression is being edited.
                    if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    {
                        lunit.RegisterScreenTagExprCall(ParseScreenTags);
                        lunit.RegisterIsScreenTagExprCall(EvaluateScreenTagCondition);
                    }
                }
                // Reaching the end of the setter always ends the loading state, whatever container
                // was given.
                _isLoading = false;
            }
        }

        public bool IsEnabled {
            get { return canValidate; }
            set {
                // Equal values return early, so no change is reported when nothing changed.
                if (canValidate == value)
                    return;

                canValidate = value;
                SetChanged("IsEnabled");
            }
        }

        [Browsable(false)]
        public ILogicalExpr LogicalExpr { get { return _lexpr; } }

        /// <summary>
        /// When there is no logical unit the value is dropped. Otherwise it is written and the unit
        /// is run at once.
        /// </summary>
        protected void SetTagValue(string value) {
            if (_lexpr is null)
                return;
            // The handler is hooked only for the length of this write so tag code can ask which
            // engine and object started it. It must be removed after Execute, or later writes from
            // other expressions would report this object.
            TagProperty.GetEngineNameEvent += GetEngineNameEvent;
            try {
            // Exponent text such as "1.5E3" is turned into a plain double first, so a decimal tag
            // gets 1500 and not the raw string. Only the letter is checked; a string holding an E
            // that is not a number still goes through the converter.
            if (IsDecimal && (value.Contains('E') || value.Contains('e'))) {
                var convertExponential = new ExponentialToDoubleConverter();
                _lexpr.Write(convertExponential.ConvertBack(value, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString());
            } else if (ExpressionGeneric is ScriptVar script && script.ScriptVarValue is DateTime && DateTime.TryParse(value, out DateTime dt))
                _lexpr.Write(dt);
            else
                _lexpr.Write(value);
                _lexpr.Execute(new object[0]);
            } finally {
                TagProperty.GetEngineNameEvent -= GetEngineNameEvent;
            }
        }

        EngineInfo GetEngineNameEvent() {
            IEngine engine;
            string graphicObjectName;

            // The first answer is cached, so a later change of container or document name is not
            // shown in the engine info.
            if (engineInfo is not null)
                return engineInfo;
            if (Container is AbstractGObject visObj) {
                engine = visObj.Engine;
                if (visObj.ParentDocument is not null)
                    graphicObjectName = visObj.ParentDocument.Name + "_" + visObj.Name.Text;
                else
                    graphicObjectName = "" + visObj.Name.Text;
            }
            else {
                // With no graphic owner there is no engine, and the name falls back to this
                // expression's own text form.
                graphicObjectName = ToString();
                engine = null;
            }
            engineInfo = new EngineInfo(engine) {
                Info = graphicObjectName
            };
            return engineInfo;
        }

        [Browsable(false)]
        public bool AcceptStringConstants {
            get { return acceptStringConstants; }
            set {
                acceptStringConstants = value;
                // The value is kept here even before a unit exists. The Container setter copies it
                // to the unit when the unit is created.
                if (_lexpr is not null)
                    _lexpr.AcceptStringConstants = acceptStringConstants;
            }
        }

        [Browsable(false)]
        public bool AcceptNumericConstants {
            get { return acceptNumericConstants; }
            set {
                acceptNumericConstants = value;
                if (_lexpr is null)
                    return;
                _lexpr.AcceptNumericConstants = acceptNumericConstants;
            }
        }

        [Browsable(false)]
        public bool CanAddressVectors {
            get { return canAddressVectors; }
            set { canAddressVectors = value; }
        }

        [Browsable(false)]
        public bool AcceptReservedWords {
            get { return acceptReservedWords; }
            set {
                if (acceptReservedWords == value)
                    return;

                acceptReservedWords = value;
                SetChanged("AcceptReservedWords");
            }
        }

        [Browsable(false)]
        public string PropertyName {
            get { return cachedExpression; }
            set { cachedExpression = value; }
        }

        [Browsable(false)]
        public string FunctionName {
            get { return m_sFunctionName; }
            set { m_sFunctionName = value; }
        }
    }
}
