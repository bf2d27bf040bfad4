using ConfigSuite;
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
using Memento;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Shapes;
using WPFHelpers.Converters;
using Path = System.IO.Path;

namespace Graphics
{
    [DataContract(Name = "GExpr", Namespace = "Graphics")]
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, Kernel.Tag.IEventHandler
    {
#if false // repeat of GExpr.12.cs
        [DataMember(Name = "ID", Order = 0)]
        protected string _id;

        [DataMember(Name = "Expression", Order = 2)]
        protected string _expr;

        string cachedExpr;

        [Browsable(false)]
        public string InitialValue { get { return cachedExpr; } }

        public string Expr { get { return _expr; } }

        protected IPropertyContainer _container;

        protected bool _isLoading;

        [DataMember(Name = "LogicalExpression")]
        protected ILogicalExpr _lexpr;

        [DataMember(Name = "FunctionName")]
        protected string m_sFunctionName;

        EngineInfo engine;

        protected bool inUndoRedo = false;
        protected bool acceptDoubleTagIdentifier = false;

        protected bool m_bIsClonning;

        [DataMember(Name = "AssignValueToFirstTag", Order = 3)]
        protected bool _assignValueToFirstTag;

        [DataMember(Name = "IsExpression", Order = 4)]
        protected bool m_bIsExpression = false;

        [DataMember(Name = "HasError")]
        protected bool m_bHasError = false;

        [DataMember(Name = "Error")]
        string errorMessage;

        [DataMember(Name = "Validated")]
        protected bool m_bValidated = false;
        bool hasLanguage;
#endif

        IEngine engine2;
        IEvent sizeEvent;


#if false // repeat of GExpr.12.cs
        public bool HasLanguage { get => hasLanguage; set => hasLanguage = value; }
        public bool InUndoRedo { get => inUndoRedo; set => inUndoRedo = value; }
        public bool IsClonning { get => m_bIsClonning; set => m_bIsClonning = value; }
        public bool AcceptDoubleTagIdentifier { get => acceptDoubleTagIdentifier; set => acceptDoubleTagIdentifier = value; }
        public bool ShowAutoComplete { get => allowEdit; set => allowEdit = value; }
#endif
        bool allowEdit;

        [DataMember(Name = "AssignToGTextBox")]
        bool assignToTextBox;


        TagsValidationRules validationRules = null;

        bool isHandled;

#if false // repeat of GExpr.12.cs
        protected ILogicalCompiler s_oLogicalCompiler;
        [Browsable(false)]
        bool disabledLanguageAlwaysExpression;
        public IPropertyContainer Container
        {
            get { return _container; }
            set
            {

                // Reassigning the same container changes nothing but still ends loading.
                if (_container == value)
                {
                    _isLoading = false;
                    return;
                }

                // Detach the compiled expression from the old container before switching, so it is
                // not registered in two containers.
                if (_container != null && _lexpr != null)
                    _container.RemoveExpr(_lexpr);

                _container = value;

                if (_container != null && IsExpression(_expr))
                {
                    // An existing or deserialized _lexpr is reused and keeps its own SourceCode;
                    // _expr is copied only when a new one is created here.
                    if (_lexpr == null)
                    {
                        _lexpr = createExpr();

                        ((ILogicalUnit)_lexpr).SourceCode = _expr;

                        // At runtime a text that is not flagged as an expression is treated as a
                        // string constant.
                        if (RuntimeConfiguration.Program.IsRuntime) _lexpr.IsStringConstant = !m_bIsExpression;
                    }

                    _container.AddExpr(_lexpr);

                    // Recomputed on every attach, so the serialized _assignValueToFirstTag is
                    // overwritten by the current expression.
                    _lexpr.AssignValueToFirstTag = _assignValueToFirstTag = CanAssingValueToTag(_expr, this);

                    // Constant settings made before a container existed are applied here.
                    _lexpr.AcceptStringConstants = acceptStringConstants;

                    _lexpr.AcceptNumericConstants = acceptNumericConstants;

                    ((ILogicalUnit)_lexpr).AddressesITag = AddressesITag;

                    if (_lexpr is GLogicalUnit logicalUnit)
                    {
                        // Stays empty when the container is none of these types or an item has no
                        // parent object.
                        string name = "";
                        if (_container is AbstractGObject) name = ((AbstractGObject)_container).Name.Text;
                        else if (_container is IGraphicObject) name = ((IGraphicObject)_container).Name.Text;
                        else if (_container is IItemGraphicObject && ((IItemGraphicObject)_container).ParentObject != null)
                            name = ((IItemGraphicObject)_container).ParentObject.Name.Text;

                        if (string.IsNullOrEmpty(logicalUnit.ParentObjectName) || !logicalUnit.ParentObjectName.Equals(name))
                        {
                            logicalUnit.ParentObjectName = name;
                        }

                        // Screen-tag lookups are only hooked up outside runtime.
                        if (!RuntimeConfiguration.Program.IsRuntime)
                        {
                            logicalUnit.RegisterScreenTagExprCall(GetScreenTagEnumerators);
                            logicalUnit.RegisterIsScreenTagExprCall(MatchesScreenTag);
                        }
                    }
                }

                _isLoading = false;
            }
        }
        /// <summary>
        /// Raises a change only when the value actually differs.
        /// </summary>
        public bool IsEnabled { get => isEnabled; set { if (isEnabled == value) return; isEnabled = value; SetChanged("IsEnabled"); } }

        protected void SetTagValue(string value)
        {
            if (_lexpr != null)
            {
                // The engine lookup is hooked onto the static TagProperty event only while this
                // write and execute run, so tag properties resolve their engine from this element
                // alone.
                TagProperty.GetEngineNameEvent += GetEngineInfo;
                try
                {

                // Only decimal targets convert exponential text, using the current thread culture;
                // "1.5E3" is written as the converted double's string.
                if (IsDecimal && (value.Contains('E') || value.Contains('e')))
                {
                    ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();
                    _lexpr.Write(converter.ConvertBack(value, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString());
                }
                else if (ExpressionGeneric is ScriptVar scriptVar && scriptVar.ScriptVarValue is DateTime && DateTime.TryParse(value, out DateTime dt))
                {
                    _lexpr.Write(dt);
                }
                else
                {
                    // Also reached when the variable holds a DateTime but the text does not parse
                    // as a date.
                    _lexpr.Write(value);
                }

                ((ILogicalUnit)_lexpr).Execute(new object[0]);
                }
                finally
                {
                TagProperty.GetEngineNameEvent -= GetEngineInfo;
                }
            }
        }
#endif


#if false // repeat of GExpr.12.cs (GetEngineNameEvent)
        /// <summary>
        /// Built once and cached; later container changes do not refresh it.
        /// </summary>
        EngineInfo GetEngineInfo()
        {

            if (engine == null)
            {
                IEngine useEngine = null;

                // Used when the container is not an AbstractGObject, and the engine then stays
                // null.
                string engineInfo = ToString();

                if (Container is AbstractGObject gObject)
                {
                    useEngine = gObject.Engine;

                    // A document "Main" with object "Pump1" gives "Main_Pump1"; with no document,
                    // just "Pump1".
                    engineInfo = (gObject.ParentDocument != null ? gObject.ParentDocument.Name + "_" : "") + gObject.Name.Text;
                }

                engine = new EngineInfo(useEngine);

                engine.Info = engineInfo;
            }

            return engine;
        }
#endif

#if false // repeat of GExpr.12.cs
        [Browsable(false)]
        public bool AcceptStringConstants
        {
            get { return acceptStringConstants; }
            set
            {
                // Also pushed to a compiled expression that already exists, since attaching to a
                // container applies it only once.
                acceptStringConstants = value;

                if (_lexpr != null)
                    _lexpr.AcceptStringConstants = acceptStringConstants;
            }
        }

        [Browsable(false)]
        public bool AcceptNumericConstants
        {
            get { return acceptNumericConstants; }
            set
            {
                acceptNumericConstants = value;
                if (_lexpr != null) _lexpr.AcceptNumericConstants = acceptNumericConstants;
            }
        }
        [Browsable(false)]
        public bool CanAddressVectors { get => canAddressVectors; set => canAddressVectors = value; }

        [Browsable(false)]
        public ILogicalExpr LogicalExpr => _lexpr;
#endif

        bool isEnabled = true;
#if false // repeat of GExpr.12.cs
        bool acceptStringConstants;
        bool acceptNumericConstants;
        bool canAddressVectors;
        bool acceptReservedWords;
#endif
        string propertyName;
        string openValue;
        PropertyChangedEventHandler propertyChangedHandler;
#if false // repeat of GExpr.12.cs
        PropertyChangingEventHandler propertyChangingHandler;
#endif
        bool isCommonPropertyEqual;
#if false // repeat of GExpr.12.cs
        AcceptExpressionValueHandler acceptExpressionHandler;
#endif
        bool internalFlag;
        bool addressesITag;
#if false // repeat of GExpr.12.cs
        Dictionary<ITagProperty, int> subscriptionCounts;
#endif
        Dictionary<ITagProperty, IEvent> propertyEvents;
        bool compilerCreated;


    }
}
