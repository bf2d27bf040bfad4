using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Compilers;

namespace Graphics.Objects
{
    /// <summary>
    /// The state and members of every graphic object that its pieces use and none declares, written from
    /// their callers (the pieces, the objects that derive from it, GView, GDocument and the mementos): the
    /// saved properties (name, size, location, tooltip, enabled and visible expressions, draggable, the
    /// edit/action and e-signature permissions), the WPF component the object builds (CreateComponent) and
    /// the designer's wrapper around it, its place on the screen (document, group, z-order), the checks of
    /// its size, position and name, and the defaults of what each object overrides (its script wrapper, the
    /// HTML of the web export, validation, hot keys, language).
    /// </summary>
    [DataContract(Name = "AbstractGObject", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObject
    {
        #region Saved properties

        [DataMember(Name = "Size")]
        protected GSize size;

        [DataMember(Name = "Location")]
        protected GLocation location;

        [DataMember(Name = "Name")]
        protected GValidatedPropEdit nameValue;

        [DataMember(Name = "IsEnabled")]
        protected GBool isEnabledValue;

        [DataMember(Name = "IsVisible")]
        protected GBool visibleValue;

        [DataMember(Name = "Draggable")]
        protected GPropBool draggableValue;

        [DataMember(Name = "Tooltip")]
        protected GExpr tooltipExpression;

        [DataMember(Name = "ZIndex")]
        private int zIndex;

        [DataMember(Name = "CanEditDoAction")]
        protected GLocalSecurityConfig m_oCanEditDoActionPermissions;

        [DataMember(Name = "CanEsign")]
        protected GLocalSecurityConfig m_oCanEsignPermissions;

        // The pieces name some fields in two ways; the second name is the first field.
        protected ref GSize sizeData => ref size;
        protected ref GLocation locationData => ref location;
        protected ref GValidatedPropEdit nameEditor => ref nameValue;
        protected ref GBool isEnabledFlag => ref isEnabledValue;

        #endregion

        #region Runtime state

        protected FrameworkElement _component;
        protected FrameworkElement _contentControlComponent;
        protected bool disposed;
        private PropertyChangedEventHandler propertyChangedHandler;
        private AcceptGraphicObjectNameHandler acceptGraphicNameSubscribers;
        private GetObjectStyleHandler getObjectStyleHandler;
        private GDocument parentDocument;
        private GGrouping parentGroup;
        private IDocumentLogic compiledObject;
        private IGraphicSecurity parentSecurity;
        internal DesignerItemDecorator decorator;
        private Brush strokeMarker = Brushes.Black;
        private bool validated;
        private readonly List<string> expandedPropertiesCategories = new List<string>();
        private readonly List<CsToJsObject> csToJsObjects = new List<CsToJsObject>();

        /// <summary>
        /// Raised after the object's name has changed (the Name notification comes first).
        /// </summary>
        public event EventHandler NameChanged;

        #endregion

        protected AbstractGObject()
        {
            size = new GSize();
            location = new GLocation();
            nameValue = new GValidatedPropEdit();
            isEnabledValue = new GBool();
            visibleValue = new GBool();
            draggableValue = new GPropBool();
            tooltipExpression = new GExpr();
            m_oCanEditDoActionPermissions = new GLocalSecurityConfig(EPermissionType.CanEditDoAction);
            m_oCanEsignPermissions = new GLocalSecurityConfig(EPermissionType.CanEsign);
            InitializeSavedProperties();
        }

        /// <summary>
        /// Gives the saved properties their container and the names their expressions report; the
        /// deserializer runs no constructor, so it is called again once an object is read.
        /// </summary>
        private void InitializeSavedProperties()
        {
            if (size == null) size = new GSize();
            if (location == null) location = new GLocation();
            if (nameValue == null) nameValue = new GValidatedPropEdit();
            if (isEnabledValue == null) isEnabledValue = new GBool();
            if (visibleValue == null) visibleValue = new GBool();
            if (draggableValue == null) draggableValue = new GPropBool();
            if (tooltipExpression == null) tooltipExpression = new GExpr();
            if (m_oCanEditDoActionPermissions == null) m_oCanEditDoActionPermissions = new GLocalSecurityConfig(EPermissionType.CanEditDoAction);
            if (m_oCanEsignPermissions == null) m_oCanEsignPermissions = new GLocalSecurityConfig(EPermissionType.CanEsign);

            if (string.IsNullOrEmpty(isEnabledValue.Expression)) isEnabledValue.Expression = "TRUE";
            if (string.IsNullOrEmpty(visibleValue.Expression)) visibleValue.Expression = "TRUE";
            isEnabledValue.PropertyName = "IsEnabled";
            visibleValue.PropertyName = "IsVisible";
            tooltipExpression.PropertyName = "Tooltip";
        }

        [OnDeserialized]
        private void OnAbstractGObjectDeserialized(StreamingContext context)
        {
            InitializeSavedProperties();
        }

        #region Properties

        [Browsable(false)]
        public virtual GSize Size
        {
            get { return size; }
            set { size = value; SetChanged("Size"); }
        }

        [Browsable(false)]
        public virtual GLocation Location
        {
            get { return location; }
            set { location = value; SetChanged("Location"); }
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_Name")]
        [AttributeHelper.AttributeDescription("Description_Name")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GValidatedPropEdit Name
        {
            get { return nameValue; }
            set { nameValue = value; SetChanged("Name"); }
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeHelper.AttributeDescription("Description_IsEnabled")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GBool IsEnabled
        {
            get { return isEnabledValue; }
            set { isEnabledValue = value; SetChanged("IsEnabled"); }
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_IsVisible")]
        [AttributeHelper.AttributeDescription("Description_IsVisible")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GBool IsVisible
        {
            get { return visibleValue; }
            set { visibleValue = value; SetChanged("IsVisible"); }
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_Draggable")]
        [AttributeHelper.AttributeDescription("Description_Draggable")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GPropBool Draggable
        {
            get { return draggableValue; }
            set { draggableValue = value; SetChanged("Draggable"); }
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_Tooltip")]
        [AttributeHelper.AttributeDescription("Description_Tooltip")]
        [AttributeHelper.AttributeCategory("Misc")]
        public virtual GExpr Tooltip
        {
            get { return tooltipExpression; }
            set { tooltipExpression = value; SetChanged("Tooltip"); }
        }

        /// <summary>
        /// The visibility the evaluated visible expression gives the component.
        /// </summary>
        [Browsable(false)]
        public Visibility VisibilityValue
        {
            get { return visibleValue == null || visibleValue.ExpressionBool ? Visibility.Visible : Visibility.Collapsed; }
        }

        [Browsable(false)]
        public virtual LocalSecurityConfig CanEditDoAction
        {
            get { return m_oCanEditDoActionPermissions; }
        }

        [Browsable(false)]
        public virtual LocalSecurityConfig CanEsign
        {
            get { return m_oCanEsignPermissions; }
        }

        [Browsable(false)]
        public virtual IGraphicSecurity ParentSecurity
        {
            get { return parentSecurity ?? ParentDocument; }
            set { parentSecurity = value; }
        }

        /// <summary>
        /// The WPF element that shows the object; built by CreateComponent on first use and given the
        /// object's saved settings (LoadComponentData: size, place, name, tooltip, state and each object's
        /// own). In the designer it is the wrapper (ContentControl with the designer style) around the
        /// object's own element.
        /// </summary>
        [Browsable(false)]
        public FrameworkElement Component
        {
            get
            {
                if (_component == null && !disposed)
                {
                    _component = CreateComponent();
                    if (_component != null)
                        LoadComponentData();
                }
                return _component;
            }
        }

        /// <summary>
        /// The object's own element inside the designer's wrapper.
        /// </summary>
        [Browsable(false)]
        public FrameworkElement ContentControlComponent
        {
            get { return _contentControlComponent ?? _component; }
        }

        protected abstract FrameworkElement CreateComponent();

        [Browsable(false)]
        public virtual bool HasOwnMarker
        {
            get { return false; }
        }

        [Browsable(false)]
        public GDocument ParentDocument
        {
            get { return parentDocument; }
            set { parentDocument = value; }
        }

        [Browsable(false)]
        public GGrouping ParentGroup
        {
            get { return parentGroup; }
            set { parentGroup = value; }
        }

        [Browsable(false)]
        public virtual IDocumentLogic CompiledObject
        {
            get { return compiledObject ?? ParentGroup?.CompiledObject ?? ParentDocument?.DocLogic; }
            set { compiledObject = value; }
        }

        [Browsable(false)]
        public IEngine Engine
        {
            get { return ParentDocument?.Engine; }
        }

        [Browsable(false)]
        public int ZIndex
        {
            get { return zIndex; }
            set { zIndex = value; RefreshZIndex(); }
        }

        [Browsable(false)]
        public virtual string NamePrefix
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// The prefix of the ids the web export gives the object's tooltip elements.
        /// </summary>
        [Browsable(false)]
        public virtual string HTMLToolTipPrefix
        {
            get { return "tt"; }
        }

        /// <summary>
        /// Raised when the object is picked with the mouse (ISelectable).
        /// </summary>
        public event MouseButtonEventHandler Selected;

        protected void OnSelected(MouseButtonEventArgs e)
        {
            Selected?.Invoke(this, e);
        }

        [Browsable(false)]
        public bool Validated
        {
            get { return validated; }
            set { validated = value; }
        }

        [Browsable(false)]
        public virtual bool HasError
        {
            get
            {
                return (nameValue != null && nameValue.HasError) || (size != null && size.HasError) || (location != null && location.HasError)
                    || (tooltipExpression != null && tooltipExpression.HasError) || (isEnabledValue != null && isEnabledValue.HasError)
                    || (visibleValue != null && visibleValue.HasError);
            }
        }

        [Browsable(false)]
        public virtual IList<CsToJsObject> CsToJsObjectsList
        {
            get { return csToJsObjects; }
        }

        [Browsable(false)]
        public List<string> ExpandedPropertiesCategories
        {
            get { return expandedPropertiesCategories; }
        }

        /// <summary>
        /// The dispatcher of the object's element (the screen's thread), else the application's.
        /// </summary>
        public override Dispatcher DispatcherObject
        {
            get { return _component?.Dispatcher ?? Application.Current?.Dispatcher; }
        }

        // The names the runtime log, the property grid and the editor's messages give the object.
        [Browsable(false)]
        public string ItemName
        {
            get { return nameValue?.Text; }
        }

        [Browsable(false)]
        public string ParentName
        {
            get { return ParentDocument?.FullNameDocument; }
        }

        [Browsable(false)]
        public string PGName
        {
            get { return nameValue?.Text; }
        }

        /// <summary>
        /// The full name of the object: screen, groups and its own name, separated by dots. An object
        /// not yet on a screen gives the name it was given (GTrendConverter names the converted trend
        /// after its screen).
        /// </summary>
        [Browsable(false)]
        public string GraphicFullName
        {
            get
            {
                if (ParentDocument == null && graphicFullName != null)
                    return graphicFullName;
                string name = nameValue?.Text;
                for (GGrouping g = ParentGroup; g != null; g = g.ParentGroup)
                    name = g.Name.Text + "." + name;
                return ParentDocument == null ? name : ParentDocument.FullNameDocument + "." + name;
            }
            set { graphicFullName = value; }
        }

        private string graphicFullName;

        #endregion

        #region Container, markers, decorator

        /// <summary>
        /// Gives the object's expressions this object as their container (called after all properties are
        /// loaded); objects with more expressions add theirs.
        /// </summary>
        public virtual void LoadContainer()
        {
            size._HeightTag.Container = this;
            size._WidthTag.Container = this;
            location._LeftTag.Container = this;
            location._TopTag.Container = this;
            tooltipExpression.Container = this;
            isEnabledValue.Container = this;
            visibleValue.Container = this;
        }

        public virtual void CleanContainer()
        {
            size._HeightTag.Container = null;
            size._WidthTag.Container = null;
            location._LeftTag.Container = null;
            location._TopTag.Container = null;
            tooltipExpression.Container = null;
            isEnabledValue.Container = null;
            visibleValue.Container = null;
        }

        /// <summary>
        /// False once the object is disposed or has no element to work on.
        /// </summary>
        protected virtual bool CheckViability()
        {
            return !disposed && Component != null;
        }

        /// <summary>
        /// Puts the element at its z-order on the screen's canvas.
        /// </summary>
        public void RefreshZIndex()
        {
            if (_component != null)
                System.Windows.Controls.Panel.SetZIndex(_component, zIndex);
        }

        /// <summary>
        /// Moves the selection markers (the designer's decorator) with the object.
        /// </summary>
        public virtual void MoveMarkers(double offsetX = 0d, double offsetY = 0d)
        {
            if (decorator != null)
                decorator.InvalidateArrange();
        }

        public DesignerItemDecorator GetDecorator()
        {
            return decorator;
        }

        public void DefineDecorator(DesignerItemDecorator decorator)
        {
            this.decorator = decorator;
        }

        /// <summary>
        /// The colour of the selection marker: black for a selected object, blue for the last one
        /// selected, green for a single selection.
        /// </summary>
        public Brush GetStrokeMarker()
        {
            return strokeMarker;
        }

        public void SetStrokeMarker(Brush brush)
        {
            strokeMarker = brush;
            SetChanged("StrokeMarker");
        }

        public virtual void EnableSize(bool enable)
        {
            size.Width.IsEnabled = enable;
            size.Height.IsEnabled = enable;
        }

        public virtual System.Windows.Size getDefaultSize()
        {
            return new System.Windows.Size(100d, 30d);
        }

        public virtual System.Windows.Size getMinimumSize()
        {
            return new System.Windows.Size(1d, 1d);
        }

        #endregion

        #region Size, location and name checks

        public bool AcceptObjectWidth(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
        {
            return AcceptSide(newValue, getMinimumSize().Width, "Width", ref minValue, ref m_sError);
        }

        public bool AcceptObjectHeight(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
        {
            return AcceptSide(newValue, getMinimumSize().Height, "Height", ref minValue, ref m_sError);
        }

        /// <summary>
        /// A size is a number not below the object's minimum size.
        /// </summary>
        private bool AcceptSide(double? newValue, double minimum, string propertyName, ref double minValue, ref string m_sError)
        {
            minValue = minimum;
            if (!newValue.HasValue || double.IsNaN(newValue.Value))
            {
                m_sError = string.Format(StringTable.Expression_or_double_error, propertyName);
                return false;
            }
            if (newValue.Value < minimum)
            {
                m_sError = string.Format(StringTable.GeneralValidation_Error, newValue.Value, nameValue?.Text, propertyName);
                return false;
            }
            m_sError = "";
            return true;
        }

        /// <summary>
        /// A position is any number.
        /// </summary>
        public bool AcceptObjectLeft(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
        {
            return AcceptPosition(newValue, "Left", ref m_sError);
        }

        public bool AcceptObjectTop(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
        {
            return AcceptPosition(newValue, "Top", ref m_sError);
        }

        private static bool AcceptPosition(double? newValue, string propertyName, ref string m_sError)
        {
            if (!newValue.HasValue || double.IsNaN(newValue.Value) || double.IsInfinity(newValue.Value))
            {
                m_sError = string.Format(StringTable.Expression_or_double_error, propertyName);
                return false;
            }
            m_sError = "";
            return true;
        }

        /// <summary>
        /// A new name is accepted when every subscriber (the view that checks names are unique in the
        /// screen) accepts it.
        /// </summary>
        private bool validateGraphicObjectName(GValidatedPropEdit property)
        {
            if (acceptGraphicNameSubscribers == null)
                return true;
            foreach (AcceptGraphicObjectNameHandler handler in acceptGraphicNameSubscribers.GetInvocationList())
            {
                if (!handler(property, this))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks a screen tag reference against the screen's tags.
        /// </summary>
        protected virtual string ValidateScreenTags(string screenTag)
        {
            return ValidateScreenTags(screenTag, ParentDocument?.ScreenTags);
        }

        public EditorReference GetEditorReference()
        {
            return new GraphicEditorReference(nameValue?.Text, 1, null);
        }

        #endregion

        #region Defaults of what each object overrides

        public virtual Type getScriptWrapper()
        {
            return typeof(ScriptAbstracGObject);
        }

        public virtual IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptAbstracGObject(this);
        }

        public virtual void StartSecurity()
        {
            UpdateEditDoActionComponents();
        }

        public virtual void ResetFunctionNames()
        {
            csToJsObjects.Clear();
        }

        public virtual void InitializeFunctionCode()
        {
        }

        public virtual void InitializeCacheFunctions()
        {
        }

        public virtual void PauseCacheFunctions()
        {
        }

        public virtual void SetObjectInitValues()
        {
        }

        public virtual void PreSerialization()
        {
        }

        public virtual void UpdateReadOnlyComponents()
        {
            if (_component != null && !Kernel.Security.PermissionHandler.CanEditDoAction(this))
                _component.IsEnabled = false;
        }

        /// <summary>
        /// The name a web-export function of this object gets: the object's name and the function's.
        /// </summary>
        public string GenerateCsToJsFunctionName(string sFunctionName)
        {
            return string.Concat(nameValue?.Text, "_", sFunctionName);
        }

        public virtual void UpdateLanguageExpression()
        {
            tooltipExpression?.UpdateLanguageExpression(tooltipExpression.Expression);
        }

        /// <summary>
        /// The logical unit of the screen's own code, which the object's expressions compile against.
        /// </summary>
        [Browsable(false)]
        public Kernel.Logic.ILogicalUnit DocumentUnit
        {
            get { return ParentDocument?.getDocumentUnit(); }
        }

        /// <summary>
        /// Shows the tooltip in the language now chosen.
        /// </summary>
        public virtual void UpdateLanguageChanged()
        {
            if (_component == null || tooltipExpression == null || string.IsNullOrEmpty(tooltipExpression.Expression))
                return;
            _component.ToolTip = tooltipExpression.IsLanguage && LanguageHelper.IsLanguageEnabled
                ? LanguageHelper.GetLanguageValue(tooltipExpression.Expression)
                : tooltipExpression.Expression;
        }

        public Style GetObjectStyle(string styleName)
        {
            return getObjectStyleHandler == null ? null : getObjectStyleHandler(styleName);
        }

        public void RegisterGetObjectStyle(GetObjectStyleHandler handler)
        {
            getObjectStyleHandler = handler;
        }

        public void UnregisterGetObjectStyle(GetObjectStyleHandler handler)
        {
            if (getObjectStyleHandler == handler)
                getObjectStyleHandler = null;
        }

        /// <summary>
        /// Registers and runs the object's hot keys; objects without hot keys have none.
        /// </summary>
        public virtual void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
        }

        public virtual void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
        }

        public virtual void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action)
        {
        }

        public virtual void OnBeforeShowOnPropertyGrid()
        {
        }

        public virtual string GetAuditMessage()
        {
            return nameValue?.Text;
        }

        /// <summary>
        /// Checks the common properties; each object adds its own.
        /// </summary>
        public virtual bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            string name = nameValue?.Text;
            bool result = size.Validate("", ref errors, "", name, fileName, filePath);
            result &= tooltipExpression.Validate(tooltipExpression.Expression, ref errors, "Tooltip", name, fileName, filePath);
            result &= isEnabledValue.Validate(isEnabledValue.Expression, ref errors, "IsEnabled", name, fileName, filePath);
            result &= visibleValue.Validate(visibleValue.Expression, ref errors, "IsVisible", name, fileName, filePath);
            validated = true;
            return result;
        }

        /// <summary>
        /// Hooks the object to the changes of its properties; each object adds its own.
        /// </summary>
        public virtual bool SetNotificationChange()
        {
            if (disposed || LogicalCompiler.ValidatingApplication)
                return false;
            size.SetNotificationChange();
            location.SetNotificationChange();
            size.RegisterOnPropertyChanged(ProcessPropertyChanged);
            location.RegisterOnPropertyChanged(ProcessPropertyChanged);
            nameValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
            isEnabledValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
            visibleValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
            draggableValue.RegisterOnPropertyChanged(ProcessPropertyChanged);
            tooltipExpression.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_oCanEditDoActionPermissions.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_oCanEsignPermissions.RegisterOnPropertyChanged(ProcessPropertyChanged);
            size.RegisterOnPropertyChanging(ProcessPropertyChanging);
            location.RegisterOnPropertyChanging(ProcessPropertyChanging);
            nameValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
            isEnabledValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
            visibleValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
            draggableValue.RegisterOnPropertyChanging(ProcessPropertyChanging);
            tooltipExpression.RegisterOnPropertyChanging(ProcessPropertyChanging);
            return true;
        }

        /// <summary>
        /// A copy of the common properties into the copy an object's Clone makes.
        /// </summary>
        public virtual object Clone()
        {
            AbstractGObject copy = (AbstractGObject)MemberwiseClone();
            copy._component = null;
            copy._contentControlComponent = null;
            copy.decorator = null;
            copy.propertyChangedHandler = null;
            copy.acceptGraphicNameSubscribers = null;
            copy.size = size.Clone() as GSize;
            copy.location = location.Clone() as GLocation;
            copy.nameValue = nameValue.Clone() as GValidatedPropEdit;
            copy.isEnabledValue = isEnabledValue.Clone() as GBool;
            copy.visibleValue = visibleValue.Clone() as GBool;
            copy.draggableValue = draggableValue.Clone() as GPropBool;
            copy.tooltipExpression = tooltipExpression.Clone() as GExpr;
            return copy;
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion

        #region HTML of the web export (each object writes its own)

        public virtual string HTMLHeadCode { get { return string.Empty; } }
        public virtual string HTMLHeadDyn { get { return string.Empty; } }
        public virtual string HTMLHeadScript { get { return string.Empty; } }
        public virtual string HTMLBodyCode { get { return string.Empty; } }
        public virtual string HTMLLogics { get { return string.Empty; } }
        public virtual string HTMLExpressions { get { return string.Empty; } }
        public virtual string HTMLScreenTagChanged { get { return string.Empty; } }
        public virtual string HTMLScreenTagExpressions { get { return string.Empty; } }
        public virtual string HTMLLanguageCode { get { return string.Empty; } }
        public virtual string HTMLReloadCode { get { return string.Empty; } }

        /// <summary>
        /// A tag value in the web export, as a float with the given number of decimals (-1: as it comes).
        /// </summary>
        public static string ParseTagFloatHtml(string code, int decimals)
        {
            return decimals < 0 ? string.Concat("ParseTagFloat(", code, ")") : string.Concat("ParseTagFloat(", code, ", ", decimals.ToString(), ")");
        }

        public static string ParseTagIntHtml(string code)
        {
            return string.Concat("ParseTagInt(", code, ")");
        }

        #endregion

        /// <summary>
        /// Raises NameChanged.
        /// </summary>
        protected void OnNameChanged()
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The edit/action or e-signature permissions of a graphic object (LocalSecurityConfig of ConfigSuite),
    /// saved with the screen.
    /// </summary>
    [DataContract(Name = "GLocalSecurityConfig", Namespace = "Graphics.Objects")]
    public class GLocalSecurityConfig : LocalSecurityConfig
    {
        public GLocalSecurityConfig()
        {
        }

        public GLocalSecurityConfig(EPermissionType type) : base(type)
        {
        }
    }
}
