/*
 * Holds the script of one piece of runtime behaviour attached to a graphic object and keeps a
 * logical unit in step with it. The unit is created through a shared factory only once non-empty
 * code or a container with code is present, then registered with the container. The Container and
 * Code setters both copy the id, function name, source and parent object name into that unit.
 * Validate compiles the script through a per-instance compiler, which the Compiler getter loads
 * with the parent document's unit until hasLoadLcUnits is reset, and turns the outcome into
 * HasError, Compiled and error messages. Change events go through SetChanging and SetChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
// from solution
using Kernel.Messages;
using Kernel.Logic;
using Editors;

using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Editors.Dialogs;
using Kernel.Tag;
using Editors.Controls.Validation;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using System.Threading;

namespace Graphics
{
    /// <summary>
    /// This class represents a graphic logic. A logic above a visible graphic object describes the behaviour of it at runtime.
    /// A graphic logic inherits from the <see cref="INotifyPropertyChanged"/>, <see cref="IGraphicProperty"/>, <see cref="IComparable"/>, 
    /// <see cref="ICloneable"/> and <see cref="ICommonProperty"/> interfaces. 
    /// </summary>
    /// <remarks>
    /// Management of a graphic logic is similar to the management of any graphic object 
    /// (<see cref="IComparable"/>, <see cref="ICloneable"/>, <see cref="IGraphicProperty"/>, <see cref="INotifyPropertyChanged"/>). 
    /// During runtime, each logic is also assigned a <see cref="ILogicalUnit"/> which is used to compile and execute the logic in C#.<br></br>
    /// Validation mechanism of a logic is also completely different as designer must take account of the other logics which describe the entire parent item and all other graphic items.<br></br>
    /// The editors provide a mechanism to describe logic of each GUI object. Each logic will be separated in multiple methods. <br></br>
    /// An editor allows on the left side to choose on which method you want to work and the right side which is a text editor allow you to write code.<br></br>
    /// Below is describe an example of a logic script.
    /// <code>
    /// if(Graphics.Items[10][3] > TAG.accV_Max)
    /// {
    ///     ITEM.Visible = true;
    ///     ITEM.setParameter("Color","0,255,0,255");
    /// }
    /// else
    /// {
    ///     ITEM.Visible = false;
    ///     ITEM.setParameter("Color","0,255,0,255");
    /// }
    /// </code>
    /// </remarks>
    [DataContract(Name = "GLogic", Namespace = "Graphics")]
    [KnownType(typeof(Graphics.Objects.ItemObjects.GItemLogic))]
    public class GLogic : INotifyPropertyChanged, INotifyPropertyChanging, IGraphicProperty, ICloneable, IComparable, ICommonProperty, IDisposable
    {
        // Constructors
        ///<summary>Public constructor</summary>
        public GLogic()
        {
            // Code starts empty, so HasCode is false and no logical unit exists until a non-empty
            // script is set.
            m_sCode = "";
            // tell that we are loading, so GEditor will
            // not change levels while reading collections !!!
            _isLoading = true;
            m_bIsEnabled = true;
            m_bCanCompile = true;
            m_bIsCommonPropertyEqual = true;
        }
        /// <summary>
        /// Static, so every logic shares one factory; createLogicalUnit builds a new one when this
        /// is null, for instance after Dispose has set it to null.
        /// </summary>
        protected static LogicalFactory _fact = new LogicalFactory();

        ///<summary>The identifier of the logical unit of this logic</summary>
        [DataMember(Order = 0, Name = "ID")]
        protected string _id;

        // Accessors
        ///<summary>The name of this logic</summary>
        [DataMember(Order = 1, Name = "FunctionName")]
        protected string m_sFunctionName;
        [Browsable(false)]
        public string FunctionName
        {
            get { return m_sFunctionName; }
            // Only the field is stored here; ResetFunctionName is the path that also pushes the
            // name into an existing logical unit.
            set
            {
                m_sFunctionName = value;
            }
        }

        private string m_sDisplayFunctionName;
        /// <summary>
        /// Function name to displayed in view
        /// </summary>
        [Browsable(false)]
        public string DisplayFunctionName
        {
            // Falls back to FunctionName while no display name has been set, so setting null
            // restores the default display.
            get => m_sDisplayFunctionName ?? m_sFunctionName;
            set => m_sDisplayFunctionName = value;
        }

        ///<summary>Indicate if this logic has an error after compilation</summary>
        [DataMember(Name = "HasError", Order = 2)]
        protected bool m_bHasError;

        /// <summary>
        /// The logicalUnit of the object
        /// </summary>
        [DataMember(Name = "LogicalUnit")]
        protected ILogicalUnit _lunit;
        [Browsable(false)]
        public ILogicalUnit LogicalUnit
        {
            // Null until code is assigned or the unit comes back from deserialization; assigning
            // "" to Code sets it back to null.
            get { return _lunit; }
        }
        /// <summary>
        /// Container 
        /// </summary>
        protected IPropertyContainer _container;
        // to know if we're loading or not, to avoid
        // looking for parent while reading in a list
        protected bool _isLoading;
        protected bool inUndoRedo;
        /// <summary>
        /// Set by the Compiler getter once the parent document's unit has been loaded into the
        /// compiler; cleared by ValidateCode(true), by the end of Validate, and when a new compiler
        /// is created.
        /// </summary>
        protected bool hasLoadLcUnits;

        /// <summary>
        /// Returns the container of this logic. The container is the Graphic object above which is the logic.
        /// </summary>
        [Browsable(false)]
        public IPropertyContainer Container
        {
            get { return _container; }
            set
            {
                // ignore same container
                if (_container != value)
                {
                    // The unit is taken out of the old container before switching, so the old
                    // container no longer holds it.
                    if (_container != null && _lunit != null)
                        _container.RemoveUnit(_lunit);

                    // create logicUnit if not already created
                    if (!string.IsNullOrEmpty(m_sCode) && _lunit == null)
                    {
                        // _container still points to the old container at this moment, so the
                        // factory gets the old parent name; ParentObjectName is brought up to date
                        // further down.
                        createLogicalUnit();
                        // The first unit defines _id; when _id is already known, such as after
                        // deserialization, it is written into the new unit so the identifier stays
                        // the same across reloads.
                        if (_id == null)
                            _id = _lunit.Id;
                        else
                            _lunit.Id = _id;
                        if (!string.IsNullOrEmpty(m_sFunctionName))
                            _lunit.FunctionName = m_sFunctionName;
                        _lunit.SourceCode = m_sCode;
                    }
                    _container = value;
                    // Repeated outside the creation branch so a unit that already existed also
                    // receives the current function name.
                    if (!string.IsNullOrEmpty(m_sFunctionName) && _lunit != null)
                        _lunit.FunctionName = m_sFunctionName;

                    // Parent name lookup order is AbstractGObject, then IGraphicObject, then the
                    // item's parent object; any other container leaves the name "".
                    string sParentObjectName = "";
                    if (_container is AbstractGObject)
                        sParentObjectName = (_container as AbstractGObject).Name.Text;
                    else if (_container is IGraphicObject)
                        sParentObjectName = (_container as IGraphicObject).Name.Text;
                    else if (_container is IItemGraphicObject && (_container as IItemGraphicObject).ParentObject != null)
                        sParentObjectName = (_container as IItemGraphicObject).ParentObject.Name.Text;

                    // The unit must be a GLogicalUnit for this cast; the name is written only when
                    // it is empty or differs from the resolved one.
                    if (_lunit != null && (string.IsNullOrEmpty(((GLogicalUnit)_lunit).ParentObjectName) || !((GLogicalUnit)_lunit).ParentObjectName.Equals(sParentObjectName)))
                        ((GLogicalUnit)_lunit).ParentObjectName = sParentObjectName;

                    // Registered after the parent name is set, so the new container receives a
                    // unit that already carries its name.
                    if (_container != null && _lunit != null)
                        _container.AddUnit(_lunit);
                }
                // Runs even when the same container is assigned again, so any container assignment
                // ends the loading phase the constructor began and lets ValidateCode run.
                _isLoading = false;
            }
        }

        /// <summary>
        /// Indicate if we are inside an undo redo action or not
        /// </summary>
        public bool InUndoRedo
        {
            // While true, the Code setter skips the PropertyChanging notification but still raises
            // PropertyChanged.
            get { return inUndoRedo; }
            set { inUndoRedo = value; }
        }

        ///<summary>The script of this logic.</summary>
        [DataMember(Name = "Code", Order = 1)]
        private string m_sCode;
        public virtual string Code
        {
            get { return m_sCode; }
            set
            {
                // Returns early for the same text when it is already compiled, or for the same
                // empty text. The same non-empty text that is not compiled goes on, e.g. "x" to
                // "x" with Compiled false resyncs the unit.
                if (m_sCode == value && (Compiled || string.IsNullOrEmpty(value)))
                    return;

                try
                {
                    // Any accepted assignment marks the script as needing compilation before
                    // anything else happens.
                    Compiled = false;
                    // Only an exact empty string takes this branch; null continues to the unit
                    // path below.
                    if (value == "")
                    {
                        if (m_sCode == value)
                            return;
                        if (!InUndoRedo)
                        {
                            SetChanging("Code");
                        }
                        // The unit is unregistered and dropped so an empty logic has no unit; the
                        // HasError getter then reports false.
                        if (Container != null)
                            Container.RemoveUnit(_lunit);
                        m_sCode = value;
                        _lunit = null;
                        SetChanged("Code");
                        return;
                    }

                    // The first non-empty script creates the unit and registers it with the
                    // current container, if there is one.
                    if (_lunit == null)
                    {
                        createLogicalUnit();
                        if (_container != null)
                            _container.AddUnit(_lunit);
                    }

                    if (_id == null)
                        _id = _lunit.Id;
                    else
                        _lunit.Id = _id;
                    if (!String.IsNullOrEmpty(m_sFunctionName))
                        _lunit.FunctionName = m_sFunctionName;
                    // Compared with the unit's source rather than m_sCode; when they match,
                    // neither m_sCode nor any event changes.
                    if (_lunit.SourceCode != value)
                    {
                        if (!inUndoRedo)
                        {
                            SetChanging("Code");
                        }
                        m_sCode = value;
                        _lunit.SourceCode = m_sCode;
                        SetChanged("Code");
                    }
                }
                catch (Exception e)
                {
                    // Any failure is logged with the container's editor reference and document
                    // path, and the unit is dropped so a later assignment creates a fresh one.
                    EditorReference error = null;
                    string strFileName = "";
                    if (_container is AbstractGObject)
                    {
                        error = ((AbstractGObject)_container).GetEditorReference();
                        strFileName = ((AbstractGObject)_container).ParentDocument.FullNameDocument;
                    }
                    else if (_container is GViewElement)
                    {
                        error = ((GViewElement)_container).GetEditorReference();
                        strFileName = ((GViewElement)_container).ParentDocument.FullNameDocument;
                    }
                    else if (_container is AbstractItemGraphicObject)
                    {
                        IGraphicObject obj = ((AbstractItemGraphicObject)_container).ParentObject;
                        GDocument doc = ((AbstractItemGraphicObject)_container).ParentDocument;
                        error = obj == null ? null : obj.GetEditorReference();
                        strFileName = doc == null ? null : doc.FullNameDocument;
                    }
                    else if (_container is IGraphicObject)
                    {
                        error = ((IReferencedObject)_container).GetEditorReference();
                    }

                    Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(e, strFileName, error));
                    _lunit = null;
                }
                return;
            }
        }

        public bool m_bCanStartTimerLogic;
        /// <summary>
        /// SetValue sets this to true only for the duration of its Code assignment, so handlers
        /// raised by that assignment see true.
        /// </summary>
        public bool CanStartTimerLogic
        {
            get { return m_bCanStartTimerLogic; }
            set { m_bCanStartTimerLogic = value; }
        }

        /// <summary>
        /// Set to true around the compile calls in Validate and back to false once Compile returns
        /// normally.
        /// </summary>
        public bool m_bIsCompiling;

        /// <summary>
        /// True if the script of this logic is currently compiling, false otherwise
        /// </summary>
        public bool IsCompiling
        {
            get { return m_bIsCompiling; }
        }

        //***********************************************************
        // Indicates if this Logic is enabled or not. 
        //***********************************************************
        public bool m_bIsEnabled;
        public bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                // Equal values return without an event, so PropertyChanged("IsEnabled") fires only
                // on a real change.
                if (m_bIsEnabled != value)
                {
                    m_bIsEnabled = value;
                }
                else
                    return;
                SetChanged("IsEnabled");
            }
        }
        public bool HasCode
        {
            get
            {
                // Reads through the virtual Code property, so a subclass that overrides Code also
                // changes what this reports.
                return !string.IsNullOrEmpty(Code);
            }
        }

        [OnSerializing]
        void OnSerializing(StreamingContext c)
        {
        }

        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            // validationEventRules is not a data member, so it is rebuilt here. The constructor is
            // not run by DataContract deserialization, so fields without DataMember keep their
            // default values.
            validationEventRules = new TagsValidationRules();

            if (_lunit != null)
            {
                // Restores the function name from the deserialized unit when the stream carried
                // none.
                if (string.IsNullOrEmpty(m_sFunctionName))
                {
                    m_sFunctionName = _lunit.FunctionName;
                }
            }

        }

        /// <summary>
        /// Skipped at runtime or while loading, unless a migration is running. It compiles without
        /// producing a DLL and then switches GenerateDll back on; the collected messages are
        /// discarded, so the outcome shows only through HasError.
        /// </summary>
        public void ValidateCode(bool forceInit)
        {
            List<MessageData> errors;
            if ((ConfigSuite.RuntimeConfiguration.Program.IsRuntime || _isLoading) && !GEditor.IsMigrating)
                return;

            errors = new List<MessageData>();
            // Forces the next Compiler access to reload the parent document's unit into the
            // compiler.
            if (forceInit)
                hasLoadLcUnits = false;
            if (Compiler != null)
                Compiler.GenerateDll = false;
            Validate(Code, ref errors);
            if (Compiler != null)
                Compiler.GenerateDll = true;
            errors.Clear();
        }

        public static event ValidateCodeHandler ValidateCodeEvent;
        public void ValidateCodeByEvent()
        {
            bool hasError;
            bool isMultiTagViewer;
            GDocument doc;
            // The static script-tag check is switched off before this validation pass.
            Editors.Controls.Validation.TagsValidationRules.ValidateScriptTag = false;
            new TagsValidationRules().ValidateScript(Code);
            // Counts as a multi-tag viewer when the container is one or when it is an item whose
            // parent object is one.
            if (Container is AbstractItemGraphicObject && ((AbstractItemGraphicObject)Container).ParentObject is MultiTagViewer)
                isMultiTagViewer = true;
            else
                isMultiTagViewer = Container is MultiTagViewer;
            if (Container is AbstractItemGraphicObject)
                doc = ((AbstractItemGraphicObject)Container).ParentDocument;
            else
                doc = null;
            // The document comes from an item's ParentDocument, otherwise from an AbstractGObject;
            // any other container passes null.
            if (doc == null && Container is AbstractGObject && ((AbstractGObject)Container).ParentDocument != null)
                doc = ((AbstractGObject)Container).ParentDocument;
            if (!string.IsNullOrEmpty(Code))
            {
                // The handler returns error text, and any non-empty text means an error. With no
                // subscriber, non-empty code counts as an error, while empty code never does.
                if (ValidateCodeEvent != null)
                    hasError = !string.IsNullOrEmpty(ValidateCodeEvent(Code, "Logic", "", isMultiTagViewer, false, false, doc));
                else
                    hasError = true;
            }
            else
            {
                hasError = false;
            }
            HasError = hasError;
        }
        protected ILogicalCompiler Compiler
        {
            get
            {
                ILogicalUnit u = null;
                GViewElement obj;
                AbstractGObject obj2;
                AbstractItemGraphicObject obj3;
                // Once disposed, no compiler is created and the current one, possibly null, is
                // returned unchanged.
                if (s_oLogicalCompiler == null && !m_bDisposed)
                {
                    s_oLogicalCompiler = GDocument.CreateLogicalCompiler();
                    hasLoadLcUnits = false;
                }
                if (hasLoadLcUnits || m_bDisposed)
                    return s_oLogicalCompiler;

                // The flag is set before the container lookup, so later accesses return the
                // compiler as it is until the flag is cleared.
                hasLoadLcUnits = true;
                obj2 = Container as AbstractGObject;
                obj = Container as GViewElement;
                obj3 = Container as AbstractItemGraphicObject;
                // Units are cleared first, so after a load the compiler holds only the document's
                // unit; Validate then adds this logic's own unit.
                s_oLogicalCompiler.Units.Clear();

                //get the logical unit from the parentobject
                if (obj2 != null)
                    u = obj2.DocumentUnit;
                else if (obj != null)
                    u = obj.GetDocumentUnit();
                else if (obj3 != null)
                    u = obj3.ParentDocument == null ? null : obj3.ParentDocument.getDocumentUnit();
                else
                    return null;

                if (u == null)
                    return null;
                s_oLogicalCompiler.Units.Add(u);
                return s_oLogicalCompiler;
            }
            private set { s_oLogicalCompiler = value; }
        }
        /// <summary>
        /// An instance field, so each logic builds and disposes its own compiler.
        /// </summary>
        protected ILogicalCompiler s_oLogicalCompiler;

        ///<summary>Converts m_sFunctionName to a enumeration constant.</summary>
        protected Kernel.Messages.GraphicFunction getGraphicFunctionType()
        {
            // Takes the text after the last underscore, e.g. "Rect1_MouseDown" gives index 6 and
            // suffix "MouseDown", which returns MouseDown.
            int index = FunctionName.LastIndexOf('_') + 1;
            if (index >= 0 && index < FunctionName.Length)
            {
                string sSuffix = FunctionName.Substring(index);
                if (sSuffix == "MouseDoubleClick") return Kernel.Messages.GraphicFunction.MouseDoubleClick;
                if (sSuffix == "MouseDown") return Kernel.Messages.GraphicFunction.MouseDown;
                if (sSuffix == "MouseRightDown") return Kernel.Messages.GraphicFunction.MouseRightDown;
                if (sSuffix == "MouseRightUp") return Kernel.Messages.GraphicFunction.MouseRightUp;
                if (sSuffix == "MouseUp") return Kernel.Messages.GraphicFunction.MouseUp;
                if (sSuffix == "MouseWhile") return Kernel.Messages.GraphicFunction.MouseWhile;
                return Kernel.Messages.GraphicFunction.UNKNOWN;
            }
            if (FunctionName == "OnClose") return Kernel.Messages.GraphicFunction.OnClose;
            if (FunctionName == "OnOpen") return Kernel.Messages.GraphicFunction.OnOpen;
            if (FunctionName == "OnWhile") return Kernel.Messages.GraphicFunction.OnWhile;
            return Kernel.Messages.GraphicFunction.UNKNOWN;
        }

        ///<summary>Resets the function name. The new one is only set if the LogicalUnit is not null</summary>
        public void ResetFunctionName(string sFunctionName)
        {
            // The unit receives the name only if it exists; otherwise createLogicalUnit later
            // passes the stored name to the factory.
            FunctionName = sFunctionName;
            if (_lunit == null) return;
            _lunit.FunctionName = sFunctionName;
        }

        ///<summary>Explicit creation of a logical unit for this method.</summary>
        protected virtual void createLogicalUnit()
        {
            string parentName;
            if (_fact == null)
                _fact = new LogicalFactory();

            parentName = "";
            if (_container is AbstractGObject)
            {
                parentName = ((AbstractGObject)_container).Name.Text;
            }
            else if (_container is IGraphicObject)
            {
                parentName = ((IGraphicObject)_container).Name.Text;
            }
            else if (_container is AbstractItemGraphicObject)
            {
                IGraphicObject og = ((AbstractItemGraphicObject)_container).ParentObject;
                // An item without a parent object passes a null parent name to the factory.
                parentName = (og == null) ? null : og.Name.Text;
            }

            // With no function name the factory chooses one; in either case m_sFunctionName is
            // then taken from the unit, so the factory's name wins.
            if (string.IsNullOrEmpty(m_sFunctionName))
            {
                _lunit = _fact.CreateGUnit(parentName);
            }
            else
            {
                _lunit = _fact.CreateGUnit(parentName, m_sFunctionName, true);
            }
            m_sFunctionName = _lunit.FunctionName;
        }

        public int CompareTo(object obj)
        {
            // Returns 0 when both scripts are equal and 1 otherwise, never a negative value, so it
            // serves as an equality test rather than an ordering.
            GLogic ol = obj as GLogic;
            if (ol != null && ol.Code.Equals(Code))
                return 0;
            return 1;
        }

        /// <summary>
        /// Trying to set the parent's (AbstractGObject's) logic with the picked one
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GLogic ol = newValue as GLogic;
            if (ol == null)
                return;
            // The flag is true only while the Code assignment and the handlers it raises run;
            // "Code" is then announced again even when the text was unchanged.
            CanStartTimerLogic = true;
            Code = ol.Code;
            CanStartTimerLogic = false;
            SetChanged("Code");
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                if (m_bIsCommonPropertyEqual != value)
                {
                    m_bIsCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses can override; the base class copies no validation events.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {

        }

        public bool CanCompile
        {
            get { return m_bCanCompile; }
            set
            {
                if (m_bCanCompile == value)
                    return;
                m_bCanCompile = value;
            }
        }
        private TagsValidationRules validationEventRules;

        ///<summary>Indicate if this object's script has been compiled</summary>
        public bool Compiled
        {
            get { return m_bCompiled; }
            set
            {
                // The Code setter clears this on every accepted assignment, and Validate sets it
                // after compiling or when the text is empty.
                m_bCompiled = value;
            }
        }

        [DataMember(Name = "Compiled")]
        private bool m_bCompiled;
        public event PropertyChangingEventHandler PropertyChanging;
        protected void SetChanging(string prop)
        {
            if (PropertyChanging == null)
                return;
            PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // While the application is being validated, no handler is added.
            if (LogicalCompiler.ValidatingApplication)
                return;
            // Any handler with the same method is removed before adding, so registering twice
            // leaves one entry; matching is by method only, so handlers from different targets
            // with the same method count as duplicates.
            if (PropertyChanging != null)
                UnregisterOnPropertyChanging(handler);
            this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging == null)
                return;

            Delegate[] delegates = PropertyChanging.GetInvocationList();
            int i = 0;
            while (i < delegates.Length)
            {
                if (delegates[i].Method == handler.Method)
                {
                    // The subtraction removes the given delegate, which must match both target and
                    // method, so a match found only on another target removes nothing.
                    this.PropertyChanging -= handler;
                }
                i++;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void SetChanged(string prop)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);
            this.PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
                return;

            // Same removal rule as for PropertyChanging: handlers are matched by method and
            // removed with the given delegate.
            Delegate[] delegates = this.PropertyChanged.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                if (delegates[i].Method == handler.Method)
                {
                    this.PropertyChanged -= handler;
                }
            }
        }
        public bool IsPropertyChangingEventHandlerRegistered(PropertyChangingEventHandler prospectiveHandler)
        {
            if (PropertyChanging != null)
            {
                Delegate[] delegates = PropertyChanging.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    // Matches by method name only, a looser test than the one used when
                    // unregistering.
                    if (((PropertyChangingEventHandler)delegates[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
                }
            }
            return false;
        }

        public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
        {
            if (PropertyChanged != null)
            {
                Delegate[] delegates = PropertyChanged.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (((PropertyChangedEventHandler)delegates[i]).Method.Name == prospectiveHandler.Method.Name)
                        return true;
                }
            }
            return false;
        }

        public object Clone()
        {
            // Only code, error state and compiled state are copied. Because the new logic has no
            // container, assigning Code creates a unit with an empty parent name and a new id.
            GLogic ogl = new GLogic();
            ogl.Code = Code;
            ogl.HasError = this.m_bHasError;
            ogl.Compiled = m_bCompiled;
            return ogl;
        }

        public object Clone(AbstractGObject obj)
        {
            GLogic ogl = new GLogic();
            // InitLogic runs before the code is assigned, so the parent can set up the clone
            // before its unit is created.
            obj.InitLogic(ogl);
            ogl.Code = Code;
            ogl.HasError = this.m_bHasError;
            ogl.Compiled = m_bCompiled;
            return ogl;
        }


        [Browsable(false)]
        public bool HasError
        {
            get
            {
                // Without a unit the stored flag is reset, so a logic with no unit always reports
                // no error.
                if (_lunit == null)
                {
                    m_bHasError = false;
                }
                return m_bHasError;
            }
            set
            {
                if (m_bHasError == value) return;
                m_bHasError = value;
                SetChanged("HasError");
            }
        }

        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool hasNetControl = false;
            GDocument td = null;
            List<string> members;

            // At runtime nothing is compiled and validation reports success.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return true;

            // An empty script counts as compiled and error-free without touching the compiler.
            if (string.IsNullOrEmpty(text))
            {
                Compiled = true;
                HasError = false;
                return true;
            }

            try
            {
                if (validationEventRules == null)
                    validationEventRules = new TagsValidationRules();
                validationEventRules.ValidateScript(text, false, m_bCanCompile, true);

                // Every access goes through the Compiler getter; after the first load it returns
                // the same instance because hasLoadLcUnits stays true.
                if (Compiler != null)
                {
                    // load the appropriate source file and then compile everything
                    if (!Compiler.Units.Contains(_lunit))
                        Compiler.Units.Add(_lunit);
                    // The unit's parsed code is reset so the compile works from its current
                    // source.
                    if (_lunit != null)
                        _lunit.resetParsedCode();

                    hasNetControl = false;
                    td = null;
                    if (Container is GViewElement)
                        td = (Container as GViewElement).ParentDocument;
                    else if (Container is AbstractGObject)
                        td = (Container as AbstractGObject).ParentDocument;
                    else if (Container is AbstractItemGraphicObject)
                        td = (Container as AbstractItemGraphicObject).ParentDocument;

                    if (td != null)
                        Compiler.Objects = td.ObjectsName();

                    members = new List<string>();
                    // The members list is refilled for each type, and each type gets its own copy,
                    // so the clear at the end empties no list the compiler holds.
                    foreach (KeyValuePair<Type, List<string>> typeMembers in GDocument.m_dTypeMembers)
                    {
                        members.Clear();
                        foreach (string member in typeMembers.Value)
                        {
                            if (!members.Contains(member))
                                members.Add(member);
                        }
                        // Only types the compiler does not know yet are added; existing member
                        // lists are kept as they are.
                        if (!Compiler.PropAndMethods.ContainsKey(typeMembers.Key))
                            Compiler.PropAndMethods.Add(typeMembers.Key, new List<string>(members));
                    }
                    members.Clear();

                    if (td != null)
                    {
                        // Net-control sources are cleared and then added again for each item;
                        // their assembly is loaded only when at least one item added a source.
                        td.CleanSourceNetControl((LogicalCompilerScript)Compiler);
                        foreach (var geo in td.Items)
                        {
                            if (td.addSourceNetControl(geo, (LogicalCompilerScript)Compiler))
                                hasNetControl = true;
                        }
                        if (hasNetControl)
                            td.loadAssemblyNetControl(Compiler);
                        // Screen tags are given to the compiler only when the container is a
                        // graphic object.
                        if (_container is IGraphicObject)
                            Compiler.ScreenTagsDic = td.ScreenTags.Dic;
                    }

                    try
                    {
                        m_bIsCompiling = true;
                        // A failure anywhere in this block is caught below with HasError false and
                        // Compiled still false, so the following block compiles again.
                        Compiler.Name = td.Name;
                        Compiler.GenerateDll = false;
                        if (Container is AbstractGObject && (Container as AbstractGObject).ParentDocument != null)
                            Compiler.Path = (Container as AbstractGObject).ParentDocument.Folder;
                        else if (Container is GViewElement && (Container as GViewElement).ParentDocument != null)
                            Compiler.Path = (Container as GViewElement).ParentDocument.Folder;
                        else if (Container is AbstractItemGraphicObject && (Container as AbstractItemGraphicObject).ParentDocument != null)
                            Compiler.Path = (Container as AbstractItemGraphicObject).ParentDocument.Folder;

                        HasError = !Compiler.Compile(true);
                        m_bIsCompiling = false;
                        Compiled = true;
                    }
                    catch (System.Threading.ThreadAbortException) { throw; }
                    catch
                    {
                        HasError = false;
                    }
                }

                try
                {
                    // Reached with Compiled still false when the compiler was null or the first
                    // attempt threw; with no compiler, the script is marked compiled without
                    // compiling.
                    if (!Compiled)
                    {
                        if (Compiler != null)
                        {
                            m_bIsCompiling = true;
                            HasError = !Compiler.Compile(true);
                            m_bIsCompiling = false;
                        }
                        Compiled = true;
                    }
                }
                catch (System.Threading.ThreadAbortException) { throw; }
                catch
                {
                    HasError = true;
                }
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception e)
            {
                EditorReference error = null;
                if (_container is AbstractGObject)
                {
                    error = ((AbstractGObject)_container).GetEditorReference();
                    fileName = ((AbstractGObject)_container).ParentDocument.FullNameDocument;
                }
                else if (_container is GViewElement)
                {
                    error = ((GViewElement)_container).GetEditorReference();
                    fileName = ((GViewElement)_container).ParentDocument.FullNameDocument;
                }
                else if (_container is AbstractItemGraphicObject)
                {
                    IGraphicObject obj = ((AbstractItemGraphicObject)_container).ParentObject;
                    GDocument doc = ((AbstractItemGraphicObject)_container).ParentDocument;
                    error = obj == null ? null : obj.GetEditorReference();
                    fileName = doc == null ? null : doc.FullNameDocument;
                }
                else if (_container is IGraphicObject)
                {
                    error = ((IReferencedObject)_container).GetEditorReference();
                }
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(e, fileName, error));
            }

            // Each compiler error becomes a message formatted with the error text, objectName and
            // propertyName; fileName may have been replaced by the catch above. hasLoadLcUnits is
            // cleared so the next compile reloads the units.
            if (HasError)
            {
                if (s_oLogicalCompiler != null)
                {
                    foreach (ICompilationError e in s_oLogicalCompiler.Errors)
                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, e.Error, objectName, propertyName), fileName, e.Line.ToString(), filePath));
                    hasLoadLcUnits = false;
                }
                m_bHasError = true;
                // Returns false whenever an error was found.
                return !m_bHasError;
            }

            // On success the flag is also cleared, so the next Compiler access reloads the
            // document's unit.
            hasLoadLcUnits = false;
            m_bHasError = false;
            return !m_bHasError;
        }

        ///<summary>Free up all managed and unmanaged resources associated with this object.</summary>
        public void Dispose()
        {
            // Finalization is suppressed because Dispose(true) has already released everything.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ///<summary>Free up all managed and unmanaged resources associated with this object.</summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing.
            if (m_bDisposed)
                return;
            if (disposing)
            {
                if (s_oLogicalCompiler != null)
                {
                    s_oLogicalCompiler.Clear();
                    s_oLogicalCompiler.Dispose();
                    s_oLogicalCompiler = null;
                }
                if (_lunit != null)
                {
                    _lunit.Dispose();
                    _lunit = null;
                }
                // The factory is static, so disposing one logic disposes and nulls it for all of
                // them; createLogicalUnit then creates a new one.
                if (_fact != null)
                {
                    _fact.Dispose();
                    _fact = null;
                }
                _id = null;
                m_sFunctionName = null;
                if (_container != null)
                    _container = null;
            }
            // Set even when disposing is false; from then on the Compiler getter stops creating
            // compilers.
            m_bDisposed = true;
        }

        //private instance fields
        private bool m_bCanCompile;
        /// <summary>
        /// Set to true by the constructor; PropertyChanged fires only when the value actually
        /// changes.
        /// </summary>
        private bool m_bIsCommonPropertyEqual;
        /// <summary>
        /// Once true, Dispose returns at once and the Compiler getter no longer creates or loads a
        /// compiler.
        /// </summary>
        private bool m_bDisposed;
    }
}
