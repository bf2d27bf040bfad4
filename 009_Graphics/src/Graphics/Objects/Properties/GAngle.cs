/*
 * A serializable angle property for graphic objects. It holds a tag expression, a stored angle in
 * degrees, a runtime offset angle, a display angle, a choice of what the angle is relative to, and
 * a translation offset, and from these it builds the WPF rotate and translate transforms used for
 * rendering. SetNotificationChange must be called to hook OnAngleChanged (and, in the designer,
 * OnAngleChanging) onto the child editors, which then forwards their changes as this object's own
 * notifications. At runtime, or when IsSubscribed is set, a numeric tag plus the runtime angle
 * drives the display angle, and the display angle drives the rotate transform. LoadComponentData
 * rebuilds the transforms, and Dispose detaches the handlers and releases the children.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;

namespace Graphics.Objects.Properties
{    
    /// <summary>
    /// Only the five DataMember fields are persisted. DataContractSerializer does not run the
    /// constructor, so every other field starts out null after loading and is rebuilt in
    /// OnDeserializedMethod and LoadComponentData.
    /// </summary>
    [DataContractAttribute(Name = "GAngle", Namespace="Graphics.Objects.Properties")]
    public class GAngle : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty, IRotatable, System.IDisposable
    {
        #region ATRIBUTES

        /// <summary>
        /// Tag expression editor. When its Tag text parses as a number, OnAngleChanged adds the
        /// runtime angle to it to produce the display angle.
        /// </summary>
        [DataMember(Name = "TagAngle")]
        public GPropEditTag _angle;

        /// <summary>
        /// Angle in degrees. The DoubleAngle setter writes it only after validation, but the
        /// callback registered in SetNotificationChange writes it directly, with no validation and
        /// no notification.
        /// </summary>
        [DataMember(Name="DoubleAngle")]
        double doubleAngle;

        /// <summary>
        /// Two-entry combo: index 0 is the object option and index 1 is the window option, in the
        /// order they are added.
        /// </summary>
        [DataMember(Name = "RelativeTo")]
        public GPropCombo _relativeTo;

        /// <summary>
        /// Copied into the translate transform only when LoadComponentData rebuilds it, so changing
        /// the offsets later does not move a transform that already exists.
        /// </summary>
        [DataMember(Name = "TranslateOffsetX")]
        double translateOffsetX;

        [DataMember(Name = "TranslateOffsetY")]
        double translateOffsetY;

        /// <summary>
        /// Editor shown in the property grid. At runtime or when subscribed, each change of its
        /// Value is copied into the rotate transform's Angle by OnAngleChanged.
        /// </summary>
        public GPropEditDouble displayAngle;

        /// <summary>
        /// Runtime offset that is added to a numeric tag. It is not persisted and is reset from
        /// DoubleAngle after deserialization.
        /// </summary>
        public GValidatedPropEditDouble m_dAngle;

        /// <summary>
        /// Holds the rotate transform followed by the translate transform. A WPF TransformGroup
        /// applies its children in order, so the rotation is applied before the offset.
        /// </summary>
        protected TransformGroup m_oRenderTransform;

        protected TranslateTransform m_oTranslateTransform;

        public RotateTransform m_oRotateTransform;

        double initialValue;

        bool _isSubscribed = false;

        /// <summary>
        /// Static, so it is shared by every GAngle instance. While it is true, ValidateAngle
        /// accepts any value.
        /// </summary>
        static bool isObjectBeingCloned = false;

        /// <summary>
        /// Starts true. A change is reported as "IsCommonPropertyEqual", a property name that
        /// OnAngleChanged ignores when it arrives from a child.
        /// </summary>
        bool _isCommonPropertyEqual = true;
        /// <summary>
        /// Starts true. It is only stored here and is not read anywhere else in this class.
        /// </summary>
        bool inUndoRedo = true;

        /// <summary>
        /// Backing delegate for the custom PropertyChanged accessors. SetChanged invokes it
        /// directly.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        private PropertyChangingEventHandler _propertyChanging;

        private bool isDisposed = false;
        #endregion

        #region PROPERTY

        [AttributeTooltip("PropertyGrid_Angle_RelativeAngle(TAG)")]
        [AttributeDisplayName("DisplayTag_Angle")]
        [ConfigSuite.AttributeHelper.OrderAttribute(1)]
        [AttributeDescription("Description_RelativeAngle")]
        public virtual GPropEditTag Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        [System.ComponentModel.Browsable(false)]
        [Editors.HidePropertyAttribute]
        
        public double DoubleAngle
        {
            get { return doubleAngle; }
            set
            {
                // A value that fails validation is silently dropped: no field change and no
                // notification. A value that passes is stored and reported even when it equals the
                // old one.
                if(ValidateAngle(value))
                {
                    doubleAngle = value;
                    // Mirroring into the display editor keeps the grid in step. If that editor
                    // raises a change, OnAngleChanged updates the rotate transform at runtime.
                    DisplayAngle.Value = value;
                    SetChanged("DoubleAngle");
                }
            }
        }

        [AttributeTooltip("PropertyGrid_Angle_RelativeTo")]
        [AttributeDisplayName("DisplayName_RelativeTo")]
        [ConfigSuite.AttributeHelper.OrderAttribute(3)]
        [AttributeDescription("Description_RelativeTo")]
        public virtual GPropCombo RelativeTo
        {
            get { return _relativeTo; }
            set { _relativeTo = value; }

        }

        [System.ComponentModel.Browsable(false)]
        [Editors.HidePropertyAttribute]

        public double TranslateOffsetX
        {
            get { return translateOffsetX; }
            set
            {
                // The equality guard stops assigning the same offset from raising a notification.
                if(translateOffsetX != value)
                {
                    translateOffsetX = value;
                    SetChanged("TranslateOffsetX");
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        [Editors.HidePropertyAttribute]

        public double TranslateOffsetY
        {
            get { return translateOffsetY; }
            set
            {
                if(translateOffsetY != value)
                {
                    translateOffsetY = value;
                    SetChanged("TranslateOffsetY");
                }
            }
        }

        [AttributeTooltip("PropertyGrid_Angle_FixedAngle")]
        [AttributeDisplayName("DisplayName_DisplayAngle")]
        [ConfigSuite.AttributeHelper.OrderAttribute(2)]
        [AttributeDescription("Description_DisplayAngle")]
        public GPropEditDouble DisplayAngle
        {
            get { return displayAngle; }
            set
            {
                // Only the Value is copied, so this instance keeps its own editor object and the
                // handlers registered on it. Passing null throws NullReferenceException.
                displayAngle.Value = value.Value;
                SetChanged("DisplayAngle");
            }
        }

        [System.ComponentModel.Browsable(false)]
        [Editors.HidePropertyAttribute]

        public GValidatedPropEditDouble RuntimeAngle
        {
            get { return m_dAngle; }
        }

        [System.ComponentModel.Browsable(false)]
        [Editors.HidePropertyAttribute]

        public TransformGroup AngleRenderTransform
        {
            get { return m_oRenderTransform; }
        }

        [System.ComponentModel.Browsable(false)]
        [Editors.HidePropertyAttribute]

        public TranslateTransform AngleTranslateTransform
        {
            get { return m_oTranslateTransform; }
        }

        [System.ComponentModel.Browsable(false)]
        [Editors.HidePropertyAttribute]

        public RotateTransform AngleRotateTransform
        {
            get { return m_oRotateTransform; }
            // LoadComponentData replaces this with a fresh RotateTransform, so a transform
            // assigned here, as Clone does, is discarded the next time that method runs.
            set { m_oRotateTransform = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public double InitialValue
        {
            // Set only by OnDeserializedMethod, to the angle as it was loaded. It stays 0 for
            // instances created with the constructor.
            get { return initialValue; }
        }
        #endregion

        #region INIT

        /// <summary>
        /// Builds every child and fills the combo options. The object option is added first, so the
        /// default selection index 0 chosen in LoadComponentData means relative to the object.
        /// </summary>
        public GAngle()
        {
            _angle = new GPropEditTag();
            _relativeTo = new GPropCombo();
            displayAngle = new GPropEditDouble();
            m_dAngle = new GValidatedPropEditDouble();
            m_oRenderTransform = new TransformGroup();
            m_oTranslateTransform = new TranslateTransform();
            m_oRotateTransform = new RotateTransform();
            m_oRotateTransform = new RotateTransform();
            m_dAngle = new GValidatedPropEditDouble();
            displayAngle = new GPropEditDouble();
            _angle = new GPropEditTag();
            _angle.PropertyName = "Angle";
            _relativeTo = new GPropCombo();
            _relativeTo.Options = new List<string>();
            _relativeTo.Options.Add(StringTable.RelativeToObject);
            _relativeTo.Options.Add(StringTable.RelativeToWindow);
            // With the runtime angle at 0, a numeric tag maps straight to the display angle. For
            // example, tag "30" gives 30.
            m_dAngle.Value = 0;
        }

        /// <summary>
        /// Runs after DataContract deserialization. It recreates null children, restores the combo
        /// options and resyncs the runtime and display angles from DoubleAngle. The transforms are
        /// not created here; they are left to LoadComponentData.
        /// </summary>
        [OnDeserialized()]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (m_dAngle == null)
                m_dAngle = new GValidatedPropEditDouble();

            if (_angle == null)
                _angle = new GPropEditTag();

            _angle.PropertyName = "Angle";

            if (displayAngle == null)
                displayAngle = new GPropEditDouble();

            if (_relativeTo == null)
                _relativeTo = new GPropCombo();

            // A null list is replaced first, so the Count check below cannot dereference null; an
            // empty list is then refilled with both options.
            if (_relativeTo.Options == null)
                _relativeTo.Options = new List<string>();

            if (_relativeTo.Options.Count == 0)
            {
                _relativeTo.Options = new List<string>();
                _relativeTo.Options.Add(StringTable.RelativeToObject);
                _relativeTo.Options.Add(StringTable.RelativeToWindow);
            }

            // Brings both non-persisted editors in line with the stored angle. For example, a
            // saved DoubleAngle of 90 sets both Values to 90.
            if (m_dAngle.Value != DoubleAngle)
            {
                m_dAngle.Value = DoubleAngle;
            }

            if (displayAngle.Value != DoubleAngle)
            {
                displayAngle.Value = DoubleAngle;
            }

            // Both editors are forced back to enabled after load, whatever state was saved.
            if (!Angle.IsEnabled)
            {
                Angle.IsEnabled = true;
            }

            if (!DisplayAngle.IsEnabled)
            {
                DisplayAngle.IsEnabled = true;
            }

            // Snapshot of the loaded angle, exposed through InitialValue.
            initialValue = DoubleAngle;
        }

        #endregion

        #region INTERFACE

        /// <summary>
        /// Together with Program.IsRuntime, this switches OnAngleChanged into runtime behaviour and
        /// stops SetNotificationChange from hooking the changing events.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsSubscribed
        {
            get { return _isSubscribed; }
            set { _isSubscribed = value; }
        }

        /// <summary>
        /// The checks run in a fixed order. IsCommonPropertyEqual is ignored, then a runtime-angle
        /// change is reported as both Angle and DoubleAngle, then any other child's "Angle"
        /// notification is forwarded, and only after that are the tag, display and combo senders
        /// handled. A tag notification named "Angle" is therefore forwarded without recomputing the
        /// display angle.
        /// </summary>
        private void OnAngleChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (sender == m_dAngle)
            {
                SetChanged("Angle");
                SetChanged("DoubleAngle");
                return;
            }

            if (e.PropertyName == "Angle")
            {
                SetChanged("Angle");
                return;
            }

            if (sender == _angle)
            {
                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    double obj1Double = 0;
                    // The tag is parsed with the current culture. A non-numeric tag leaves the
                    // display angle unchanged. For example, tag "30" with a runtime angle of 15
                    // sets the display angle to 45.
                    if (double.TryParse(((GPropEditTag)sender).Tag, out obj1Double))
                    {
                        if (!String.IsNullOrEmpty(_angle.Tag))
                        {
                            // If the display editor reports this Value change, the notification
                            // re-enters this method through the displayAngle branch, which then
                            // rotates the transform.
                            DisplayAngle.Value = obj1Double + RuntimeAngle.Value.Value;
                        }
                    }
                }
                else
                {
                    // In the designer, a tag change is only reported and the display angle is not
                    // recomputed.
                    SetChanged("Angle");
                }

                return;
            }

            if (sender == displayAngle)
            {
                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    // The rotation is applied only at runtime or when subscribed. In the designer
                    // the transform's angle is left as it is.
                    m_oRotateTransform.Angle = displayAngle.Value;
                }

                SetChanged("DisplayAngle");
                return;
            }

            if (sender == _relativeTo)
            {
                SetChanged("RelativeTo");
            }
        }
        /// <summary>
        /// Child changing notifications are forwarded under this object's names. The tag is
        /// reported as "TAngle", and runtime-angle changes have no branch, so they are not
        /// forwarded.
        /// </summary>
        void OnAngleChanging(object sender, PropertyChangingEventArgs e)
        {

            if (sender == _angle)
            {

                SetChanging("TAngle");
            }
            else if (sender == _relativeTo)
            {

                SetChanging("RelativeTo");
            }
            else if (sender == displayAngle)
            {

                SetChanging("DisplayAngle");
            }
        }

        /// <summary>
        /// Static alias of isObjectBeingCloned, read by ValidateAngle and set by Clone.
        /// </summary>
        static bool isValidateAngleBeingCalled
        {
            get { return isObjectBeingCloned; }
            set { isObjectBeingCloned = value; }
        }

        /// <summary>
        /// Sets the shared flag so the copy's DoubleAngle setter skips validation. It then copies
        /// the tag, rotate transform, angle and selected index. The translation offsets, runtime
        /// angle and registered handlers are not copied.
        /// </summary>
        public object Clone()
        {
            isValidateAngleBeingCalled = true;

            GAngle g = new GAngle();
            g.Angle = Angle.Clone() as GPropEditTag;
            g.m_oRotateTransform = m_oRotateTransform != null ? m_oRotateTransform.Clone() : new RotateTransform();
            g.DoubleAngle = DoubleAngle;
            g.RelativeTo.SelectedIndex = RelativeTo.SelectedIndex;
            isValidateAngleBeingCalled = false;

            return g;
        }

        /// <summary>
        /// Used as an equality test only. It returns 0 when the angle, the tag (by its own
        /// CompareTo) and the selected index all match, and 1 otherwise, including for null or
        /// other types. It never returns a negative number, so it cannot order values.
        /// </summary>
        public int CompareTo(object obj)
        {
            GAngle gAngle = obj as GAngle;
            if (gAngle != null)
            {
                if (gAngle.DoubleAngle == doubleAngle
                    && gAngle.Angle.CompareTo(_angle) == 0
                    && gAngle.RelativeTo.SelectedIndex == _relativeTo.SelectedIndex)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            return 1;
        }

        /// <summary>
        /// A known property name copies just that value. Any other non-empty name does nothing. A
        /// null or empty name copies both DoubleAngle and DisplayAngle. A non-GAngle argument is
        /// ignored.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GAngle gAngle = newValue as GAngle;

            if (gAngle == null)
                return;

            if (propertyName == "DoubleAngle")
            {
                // The explicit SetChanged below raises "DoubleAngle" even when the setter rejected
                // the value, and raises it a second time when the setter accepted it.
                DoubleAngle = gAngle.DoubleAngle;
                SetChanged("DoubleAngle");
                return;
            }
            else if(propertyName == "DisplayAngle")
            {
                DisplayAngle = gAngle.DisplayAngle;
                SetChanged("DisplayAngle");
                return;
            }
            else if (propertyName == "RelativeTo")
            {
                // The other object's combo is assigned itself, so both GAngle instances then share
                // one GPropCombo.
                RelativeTo = gAngle.RelativeTo;
                SetChanged("RelativeTo");
                return;
            }

            if (propertyName != null && propertyName.Length > 0)
            {
                return;
            }

            DoubleAngle = gAngle.DoubleAngle;
            DisplayAngle = gAngle.DisplayAngle;

            SetChanged("DoubleAngle");
            SetChanged("DisplayAngle");
        }
        [System.ComponentModel.Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return _isCommonPropertyEqual; }
            set
            {
                if (_isCommonPropertyEqual != value)
                {
                    _isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set
            {
                if (inUndoRedo != value)
                {
                    inUndoRedo = value;
                }
            }
        }

        /// <summary>
        /// Empty in this class. Subclasses may override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        [System.ComponentModel.Browsable(false)]
        public bool HasError
        {
            get
            {
                // The tag editor's error is checked first. Otherwise the result is the runtime
                // angle editor's error state.
                if (_angle.HasError)
                    return true;

                return m_dAngle.HasError;
            }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool isValid = true;
            // The tag's own Expression is validated. The runtime angle is validated only when the
            // whole application is not being validated, and the two results are combined with &=.
            isValid = _angle.Validate(_angle.Expression, ref errors, propertyName, objectName, fileName);
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                isValid &= m_dAngle.Validate(m_dAngle.Value.Value.ToString(), ref errors, propertyName, objectName, fileName);
            }

            return isValid;
        }

        /// <summary>
        /// The changed handlers are hooked only outside application validation. The changing
        /// handlers are additionally hooked only in the designer, when neither subscribed nor
        /// runtime. The display-angle callback is registered in every case. It returns true
        /// unconditionally.
        /// </summary>
        public bool SetNotificationChange()
        {
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                _angle.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));
                m_dAngle.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));
                displayAngle.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));
                _relativeTo.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));

                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    _angle.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                    m_dAngle.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                    displayAngle.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                    _relativeTo.RegisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                }
            }

            // The callback stores the raw input in doubleAngle without validation or notification,
            // then returns it normalized into (-180, 180]. For example, 370 becomes 10, 190
            // becomes -170, and -540 becomes -180 and then 180.
            displayAngle.RegisterGAngleDouble((a) =>
            {
                double value = a;
                doubleAngle = value;
                value %= 360;
                if (value > 180)
                {
                    value -= 360;
                }
                else if (value <= -180)
                {
                    value += 360;
                }

                return value;
            });

            return true;
        }

        /// <summary>
        /// When the tag's container is a rotatable action object, that object decides whether the
        /// angle is valid. Otherwise any angle is accepted. While Clone runs, the result is forced
        /// to true.
        /// </summary>
        public bool ValidateAngle(double angle)
        {
            bool isValid = true;
            
            if(Angle.Container != null)
            {
                if(Angle.Container is AbstractGObjectWithActionRotatable)
                {
                    isValid = ((AbstractGObjectWithActionRotatable)Angle.Container).ValidateAngleValue(angle);
                }
            }

            if (isValidateAngleBeingCalled)
                isValid = true;

            return isValid;
        }
        #endregion        

        #region EDITOR SUPPORT
        public void LoadComponentData()
        {
            try
            {
                // Reading the thread name and configuration is wrapped in a try block, and any
                // exception there also returns without building the transforms. The HTML save
                // thread, project migration and the application-validation thread all skip the
                // build.
                if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread")
                    return;

                if (ConfigSuite.Configuration.Version.MigratingProject)
                    return;

                if (Kernel.Logic.LogicalCompiler.ValidatingApplication && System.Threading.Thread.CurrentThread.Name == StringTable.ValidateApp_Caption)
                    return;
            }
            catch
            {
                return;
            }

            // The rotate transform is recreated with angle 0, so the display angle is applied to
            // it only on the display editor's next runtime change. The translate transform takes
            // the stored offsets.
            m_oRotateTransform = new RotateTransform();
            m_oTranslateTransform = new TranslateTransform();
            m_oTranslateTransform.X = TranslateOffsetX;
            m_oTranslateTransform.Y = TranslateOffsetY;
            m_oRenderTransform = new TransformGroup();
            // The rotate transform is added before the translate transform, so the object turns
            // first and is then shifted.
            m_oRenderTransform.Children.Add(AngleRotateTransform);
            m_oRenderTransform.Children.Add(AngleTranslateTransform);

            // An unset selection defaults to index 0, the object option.
            if (_relativeTo.SelectedIndex < 0)
            {
                _relativeTo.SelectedIndex = 0;
            }

            if (_relativeTo.Options == null || _relativeTo.Options.Count == 0)
            {
                _relativeTo.Options = new List<string>();
                _relativeTo.Options.Add(StringTable.RelativeToObject);
                _relativeTo.Options.Add(StringTable.RelativeToWindow);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: the combined delegate is published with CompareExchange, and the loop
            // retries if another thread changed the field between the read and the exchange.
            add
            {
                PropertyChangedEventHandler _oldEvent, _newEvent, _currentEvent;
                _currentEvent = _propertyChanged;
                do
                {
                    _oldEvent = _currentEvent;
                    _newEvent = (PropertyChangedEventHandler)Delegate.Combine(_oldEvent, value);
                    _currentEvent = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChanged, _newEvent, _oldEvent);
                } while (_oldEvent != _currentEvent);
            }

            remove
            {
                PropertyChangedEventHandler _oldEvent, _newEvent, _currentEvent;
                _currentEvent = _propertyChanged;
                do
                {
                    _oldEvent = _currentEvent;
                    _newEvent = (PropertyChangedEventHandler)Delegate.Remove(_oldEvent, value);
                    _currentEvent = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChanged, _newEvent, _oldEvent);
                } while (_oldEvent != _currentEvent);
            }
        }

        public void SetChanged(string propertyName)
        {
            // The field is read twice without a local copy, so the invoke relies on no handler
            // being removed between the null check and the call.
            if (_propertyChanged != null)
                _propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Ignored during application validation. Otherwise, any handler with the same target
            // method is removed first, so at most one handler per method remains, even if it came
            // from a different instance.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (_propertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_propertyChanged != null)
            {
                // Handlers are matched by Method alone and not by Target, so a handler for the
                // same method on any instance is removed.
                Delegate[] delegates = _propertyChanged.GetInvocationList();
                foreach (PropertyChangedEventHandler d in delegates)
                {
                    if (d.Method == handler.Method)
                    {
                        PropertyChanged -= d;
                    }
                }
            }

        }
        public bool IsPropertyChangedRegistered(PropertyChangedEventHandler handler)
        {
            bool hasSameHandler = false;
            if (_propertyChanged != null)
            {
                Delegate[] delegates = _propertyChanged.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    // Matching is by method name only, so same-named methods on different types
                    // count as registered.
                    if (((PropertyChangedEventHandler)delegates[i]).Method.Name == handler.Method.Name)
                    {
                        hasSameHandler = true;
                    }

                }
            }
            return hasSameHandler;
        }
        /// <summary>
        /// Mirrors PropertyChanged: the same lock-free add and remove loops over the
        /// _propertyChanging field.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler _oldEvent, _newEvent, _currentEvent;
                _currentEvent = _propertyChanging;
                do
                {
                    _oldEvent = _currentEvent;
                    _newEvent = (PropertyChangingEventHandler)Delegate.Combine(_oldEvent, value);
                    _currentEvent = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref _propertyChanging, _newEvent, _oldEvent);
                } while (_oldEvent != _currentEvent);
            }

            remove
            {
                PropertyChangingEventHandler _oldEvent, _newEvent, _currentEvent;
                _currentEvent = _propertyChanging;
                do
                {
                    _oldEvent = _currentEvent;
                    _newEvent = (PropertyChangingEventHandler)Delegate.Remove(_oldEvent, value);
                    _currentEvent = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref _propertyChanging, _newEvent, _oldEvent);
                } while (_oldEvent != _currentEvent);
            }
        }

        public void SetChanging(string propertyName)
        {
            if (_propertyChanging != null)
                _propertyChanging.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Follows the same rules as RegisterOnPropertyChanged: skipped during application
            // validation, and same-method handlers are removed before the new one is added.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (_propertyChanging != null)
                UnregisterOnPropertyChanging(handler);

            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging != null)
            {
                Delegate[] delegates = _propertyChanging.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if (((PropertyChangingEventHandler)delegates[i]).Method == handler.Method)
                    {
                        PropertyChanging -= ((PropertyChangingEventHandler)delegates[i]);
                    }

                }
            }

        }
        public bool IsPropertyChangingRegistered(PropertyChangingEventHandler handler)
        {
            bool hasSameHandler = false;
            if (_propertyChanging != null)
            {
                Delegate[] delegates = _propertyChanging.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    // As with the changed check, only the method name is compared.
                    if (((PropertyChangingEventHandler)delegates[i]).Method.Name == handler.Method.Name)
                    {
                        hasSameHandler = true;
                    }

                }
            }
            return hasSameHandler;
        }

        /// <summary>
        /// Standard dispose pattern: releases the children and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once.
            if (isDisposed)
                return;

            if (disposing)
            {
                // For each child, the handlers are detached before the child is disposed and the
                // field set to null. After this, members that dereference the children, such as
                // HasError, Validate or CompareTo, throw NullReferenceException.
                if (_angle != null)
                {
                    _angle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                    _angle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));
                    _angle.Dispose();
                    _angle = null;
                }

                if (m_dAngle != null)
                {
                    m_dAngle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));
                    m_dAngle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                    m_dAngle.Dispose();
                    m_dAngle = null;
                }

                if (displayAngle != null)
                {
                    displayAngle.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));
                    displayAngle.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                    displayAngle.Dispose();
                    displayAngle = null;
                }

                if (_relativeTo != null)
                {
                    _relativeTo.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnAngleChanged));
                    _relativeTo.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(OnAngleChanging));
                    _relativeTo.Dispose();
                    _relativeTo = null;
                }

                // The transforms are only dropped from this object. Any element still using them
                // keeps its own reference.
                m_oRenderTransform = null;
                m_oTranslateTransform = null;
                m_oRotateTransform = null;
            }

            isDisposed = true;
        }
        #endregion
    }
}
