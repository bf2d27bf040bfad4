/*
 * Holds a graphic object's rotation as a serializable property: a tag-driven angle, a stored
 * double angle, an editable display angle, a relative-to choice and translate offsets, plus the
 * WPF rotate and translate transforms built from them. Once SetNotificationChange has run, change
 * events from the four sub-property editors come into sender_PropertyChanged, which raises them
 * again as this object's PropertyChanged and, at runtime or when subscribed, pushes the display
 * angle into the rotate transform. The normal order is construction or deserialization, then
 * SetNotificationChange, then LoadComponentData to build the transforms, and Dispose to unhook and
 * release the editors. The static clone flag is shared by every instance and switches off angle
 * validation while Clone copies values.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Runtime.Serialization;
using System.Windows.Media;
using Graphics.Objects.ScriptObjects;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The contract and member names are the persisted format, so renaming any of them stops
    /// previously saved objects from loading these values.
    /// </summary>
    [DataContract(Namespace = "Graphics.Objects.Properties", Name = "GAngle")]
    public class GAngle : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IRotatable, IDisposable
    {
        #region Members
        [DataMember(Name = "TagAngle")]
        public GPropEditTag _angle;
        [DataMember(Name = "DoubleAngle")]
        private double m_dDoubleAngle;
        [DataMember(Name = "RelativeTo")]
        public GPropCombo _relativeTo;
        [DataMember(Name = "TranslateOffsetX")]
        private double m_dTranslateOffsetX;
        [DataMember(Name = "TranslateOffsetY")]
        private double m_dTranslateOffsetY;

        /// <summary>
        /// Not serialized; GAngle_OnDeserialized rebuilds it from DoubleAngle after loading.
        /// </summary>
        public GPropEditDouble displayAngle;

        /// <summary>
        /// Runtime offset: in the tag branch of sender_PropertyChanged the parsed tag value is
        /// added to this to give the display angle.
        /// </summary>
        public GValidatedPropEditDouble m_dAngle;
        protected TransformGroup m_oRenderTransform;
        protected TranslateTransform m_oTranslateTransform;
        public RotateTransform m_oRotateTransform;

        private double m_dInitialValue;

        private bool m_bIsSubscribed;
        /// <summary>
        /// Static, so it is shared across all GAngle instances; Clone sets it for the duration of
        /// its copy so ValidateAngle returns true for the new object.
        /// </summary>
        static bool m_bIsClone = false;

        bool m_bCommon = true;
        bool m_bUndoRedo = true;

        private bool m_bDisposed;

        #endregion

        #region Public Properties
        [AttributeTooltip("PropertyGrid_Angle_RelativeAngle(TAG)")]
        [AttributeDisplayName("DisplayTag_Angle")]
        [Order(1)]
        [AttributeDescription("Description_RelativeAngle")]
        public virtual GPropEditTag Angle
        {
            get { return _angle; }
            // Only the reference is replaced; the handlers that SetNotificationChange registered
            // stay on the previous instance until it is called again.
            set
            {
                _angle = value;
            }
        }

        [Browsable(false)]
        [HideProperty]
        public double DoubleAngle
        {
            get { return m_dDoubleAngle; }
            // A rejected value leaves the stored angle and the display angle unchanged and raises
            // no notification.
            set
            {
                //Check if the angle is valid
                if (ValidateAngle(value))
                {
                    m_dDoubleAngle = value;
                    // Keeps the editor in step with the stored angle; when the display editor
                    // reports the change, the displayAngle branch of sender_PropertyChanged
                    // applies it to the rotation.
                    DisplayAngle.Value = value;

                    SetChanged("DoubleAngle");
                }
            }
        }
        [AttributeTooltip("PropertyGrid_Angle_RelativeTo")]
        [AttributeDisplayName("DisplayName_RelativeTo")]
        [Order(3)]
        [AttributeDescription("Description_RelativeTo")]
        public virtual GPropCombo RelativeTo
        {
            get { return _relativeTo; }
            set
            {
                _relativeTo = value;
            }
        }
        [HideProperty]
        [Browsable(false)]
        public double TranslateOffsetX
        {
            get { return m_dTranslateOffsetX; }
            set
            {
                // Skipping equal values avoids raising a change notification when nothing changed.
                if (m_dTranslateOffsetX == value)
                    return;

                m_dTranslateOffsetX = value;
                SetChanged("TranslateOffsetX");
            }
        }
        [Browsable(false)]
        [HideProperty]
        public double TranslateOffsetY
        {
            get { return m_dTranslateOffsetY; }
            set
            {
                if (m_dTranslateOffsetY == value)
                    return;

                m_dTranslateOffsetY = value;
                SetChanged("TranslateOffsetY");
            }
        }
        [AttributeDescription("Description_DisplayAngle")]
        [Order(2)]
        [AttributeDisplayName("DisplayName_DisplayAngle")]
        [AttributeTooltip("PropertyGrid_Angle_FixedAngle")]
        public GPropEditDouble DisplayAngle
        {
            get { return displayAngle; }
            // Only the numeric value is copied into the existing editor, so this object keeps its
            // own instance and the handlers registered on it.
            set
            {
                displayAngle.Value = value.Value;
                SetChanged("DisplayAngle");
            }
        }
        [HideProperty]
        [Browsable(false)]
        public GValidatedPropEditDouble RuntimeAngle
        {
            get { return m_dAngle; }
        }
        [HideProperty]
        [Browsable(false)]
        public TransformGroup AngleRenderTransform
        {
            get { return m_oRenderTransform; }
        }
        [Browsable(false)]
        [HideProperty]
        public TranslateTransform AngleTranslateTransform
        {
            get { return m_oTranslateTransform; }
        }
        [HideProperty]
        [Browsable(false)]
        public RotateTransform AngleRotateTransform
        {
            get { return m_oRotateTransform; }
            // The TransformGroup built by LoadComponentData keeps its old child, and the next
            // LoadComponentData call replaces this instance with a new one.
            set
            {
                m_oRotateTransform = value;
            }
        }
        [Browsable(false)]
        public double InitialValue
        {
            get { return m_dInitialValue; }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GAngle"/> class.
        /// </summary>
        public GAngle()
        {
            // The constructor only creates the editors and the transforms; no change events are
            // wired until SetNotificationChange runs.
            _angle = new GPropEditTag();
            _angle.PropertyName = "Angle";
            _relativeTo = new GPropCombo();
            displayAngle = new GPropEditDouble();
            m_dAngle = new GValidatedPropEditDouble();

            m_bUndoRedo = true;
            m_bCommon = true;

            m_oRenderTransform  = new TransformGroup();
            m_oTranslateTransform = new TranslateTransform();
            m_oRotateTransform = new RotateTransform();

            // Starting at 0 lets the tag branch of sender_PropertyChanged read
            // m_dAngle.Value.Value and add it to a parsed tag value.
            m_dAngle.Value = 0;

            // Optionnal Options
            RelativeTo.Options = new List<string>();
            // Index 0 is relative to the object and index 1 is relative to the window;
            // LoadComponentData falls back to index 0 when nothing is selected.
            RelativeTo.Options.Add(StringTable.RelativeToObject);
            RelativeTo.Options.Add(StringTable.RelativeToWindow);
        }

        /// <summary>
        /// The data contract serializer does not run the constructor, so members that were not
        /// persisted (displayAngle, m_dAngle) start out null and are recreated here.
        /// </summary>
        [OnDeserialized]
        private void GAngle_OnDeserialized(StreamingContext context)
        {
            if (m_dAngle == null)
                m_dAngle = new GValidatedPropEditDouble();

            if (_angle == null)
                _angle = new GPropEditTag();

            _angle.PropertyName = "Angle";

            if (displayAngle == null)
                displayAngle = new GPropEditDouble();

            if (_relativeTo == null)
            {
                _relativeTo = new GPropCombo();
            }

            // Restores the two options when they were saved empty or missing, so the combo always
            // offers the same choices as a newly constructed object.
            if (_relativeTo.Options == null || _relativeTo.Options.Count == 0)
            {
                _relativeTo.Options = new List<string>();
                _relativeTo.Options.Add(StringTable.RelativeToObject);
                _relativeTo.Options.Add(StringTable.RelativeToWindow);
            }

            // The stored DoubleAngle is the authority after loading: the runtime value and the
            // display value are both forced to it, so a loaded angle of 30 gives 30 in all three.
            double? fRuntimeAngle = m_dAngle.Value;

            if (fRuntimeAngle != DoubleAngle)
                m_dAngle.Value = DoubleAngle;

            if (displayAngle.Value != DoubleAngle)
                displayAngle.Value = DoubleAngle;

            if (Angle.IsEnabled == false)
                Angle.IsEnabled = true;

            if (DisplayAngle.IsEnabled == false)
                DisplayAngle.IsEnabled = true;

            // Records the angle as loaded; it is read back through InitialValue and nothing else
            // here changes it.
            m_dInitialValue = DoubleAngle;
        }

        #endregion

        #region Public Methods


        [Browsable(false)]
        public bool IsSubscribed
        {
            get { return m_bIsSubscribed; }
            set
            {
                m_bIsSubscribed = value;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// PropertyEditor event collector (on angle edited)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sender_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sub-properties raise this name for their own common-value state, and passing it on
            // would look like a value change of this object.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == m_dAngle)
            {
                SetChanged("Angle");
                SetChanged("DoubleAngle");
            }

            else if (e.PropertyName == "Angle")
            {
                SetChanged("Angle");
            }

            else if (sender == _angle)
            {
                // At runtime or when subscribed, a tag change moves the rotation instead of only
                // notifying; at design time the change is just raised as "Angle".
                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    double fAngle = 0;
                    if (string.IsNullOrEmpty(_angle.Tag))
                        return;
                    bool bConverted = double.TryParse(((GPropEditTag)sender).Tag.ToString(), out fAngle);
                    if (!bConverted)
                        return;

                    // Example: tag "30" with a runtime angle of 15 sets the display angle to 45;
                    // an empty or non-numeric tag returns early and leaves the display unchanged.
                    if (string.IsNullOrEmpty(_angle.Tag) == false)
                        DisplayAngle.Value = fAngle + m_dAngle.Value.Value;
                }
                else
                    SetChanged("Angle");
            }

            else if (sender == displayAngle)
            {
                // Only at runtime or when subscribed does the display angle drive the live
                // RotateTransform; at design time the rotation stays as it was.
                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    m_oRotateTransform.Angle = displayAngle.Value;

                SetChanged("DisplayAngle");
            }

            else if (sender == _relativeTo)
            {
                SetChanged("RelativeTo");
            }
        }

        /// <summary>
        /// PropertyEditor event collector (before angle is edited)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sender_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == _angle)
                SetChanging("TAngle");
            else if (sender == displayAngle)
                SetChanging("DisplayAngle");
            else if (sender == _relativeTo)
                SetChanging("RelativeTo");
        }

        /// <summary>
        /// Validate angle
        /// </summary>
        /// <param name="angle">Angle to validate</param>
        /// <returns>True if valid else false</returns>
        public bool ValidateAngle(double angle)
        {
            bool bValid = true;

            if (this.Angle.Container != null && this.Angle.Container is AbstractGObjectWithActionRotatable)
            {
                bValid = ((AbstractGObjectWithActionRotatable)this.Angle.Container).ValidateAngleValue(angle);
            }

            // During Clone the result is forced to true, so copying never rejects the source
            // angle.
            if (m_bIsClone)
                bValid = true;

            return bValid;
        }

        #endregion
        /// <summary>
        /// Notify property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set the corresponding property event with the object as sender
        /// </summary>
        /// <param name="propertyName">Corresponding property name</param>
        public void SetChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Make an event subscription to a specific behavior when this data changes
        /// </summary>
        /// <param name="handler">Property changed event handler</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication == true)
                return;

            if (PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
            else
                PropertyChanged += handler;
        }

        /// <summary>
        /// Make an event de-subscription to a specific behavior when this data changes
        /// </summary>
        /// <param name="handler">Property changed event handler</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (null == PropertyChanged)
                return;

            // The invocation list is a snapshot, so removing handlers inside the loop does not
            // change the array being walked.
            Delegate[] ListeningObjects = PropertyChanged.GetInvocationList();
            for (int iCurrentIndex = 0; iCurrentIndex < ListeningObjects.Length; iCurrentIndex++)
            {
                Delegate ListeningObject = ListeningObjects[iCurrentIndex];
                if (((PropertyChangedEventHandler)(ListeningObject)).Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)ListeningObject;
                }
            }
        }
        /// <summary>
        /// Check if the handler is already registered
        /// </summary>
        /// <param name="handler">Property changed event handler</param>
        /// <returns>True if registered else false</returns>
        public bool IsPropertyChangedRegistered(PropertyChangedEventHandler handler)
        {
            bool bIsAlreadyRegistered = false;
            if (PropertyChanged != null)
            {
                Delegate[] ListeningObjects = PropertyChanged.GetInvocationList();
                for (int iCurrentIndex = 0; iCurrentIndex < ListeningObjects.Length; iCurrentIndex++)
                {
                    Delegate ListeningObject = ListeningObjects[iCurrentIndex];
                    //Check if one of the registered ListeningObjeect is the same as the trying to be registered one
                    if (((PropertyChangedEventHandler)(ListeningObject)).Method.Name == handler.Method.Name)
                    {
                        bIsAlreadyRegistered = true;
                        return bIsAlreadyRegistered;
                    }
                }
            }

            return bIsAlreadyRegistered;
        }

        /// <summary>
        /// Notify property changing event
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Set the corresponding property event with the object as sender
        /// </summary>
        /// <param name="propertyName">Corresponding property name</param>
        public void SetChanging(string propertyName)
        {
            if (this.PropertyChanging != null)
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Make an event subscription to a specific behavior before this data changes
        /// </summary>
        /// <param name="handler">Property changing event handler</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication == true)
                return;

            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
            else
                PropertyChanging += handler;
        }
        /// <summary>
        /// Make an event de-subscription to a specific behavior before this data changes
        /// </summary>
        /// <param name="handler">Property changing event handler</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            Delegate[] ListeningObjects;
            if (PropertyChanging != null)
            {
                ListeningObjects = PropertyChanging.GetInvocationList();
                int iCurrentIndex = 0;
                while (iCurrentIndex < ListeningObjects.Length)
                {
                    Delegate ListeningObject = ListeningObjects[iCurrentIndex];
                    //Check if one of the registered ListeningObjeect is the same as the one to trying to be unregistered
                    if (((PropertyChangingEventHandler)(ListeningObject)).Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)ListeningObject;
                    }
                    iCurrentIndex = iCurrentIndex + 1;
                }
            }
        }

        /// <summary>
        /// Validate if the handler is already registered
        /// </summary>
        /// <param name="handler">Property changing event handler</param>
        /// <returns>True if it is already registered else false</returns>
        public bool IsPropertyChangingRegistered(PropertyChangingEventHandler handler)
        {
            bool bIsAlreadyRegistered = false;

            if (PropertyChanging != null)
            {
                //Gets the list of all event handlers currently registered to this event
                Delegate[] ListeningObjects = PropertyChanging.GetInvocationList();

                int i = 0;
                while (i < ListeningObjects.Length)
                {
                    //Check if one of the registered ListeningObjeect is the same as the trying to be registered one
                    if (((PropertyChangingEventHandler)(ListeningObjects[i])).Method.Name == handler.Method.Name)
                    {
                        bIsAlreadyRegistered = true;
                        return bIsAlreadyRegistered;
                    }
                    i = i + 1;
                }
            }
            return bIsAlreadyRegistered;
        }

        #region IComparable Members

        /// <summary>
        /// Clone the property
        /// </summary>
        /// <returns>Clone of the property</returns>
        public Object Clone()
        {
            // Setting the shared flag first makes DoubleAngle on the new instance skip container
            // validation.
            m_bIsClone = true;

            GAngle Clone = new GAngle();
            Clone.Angle = this.Angle.Clone() as GPropEditTag;
            // RotateTransform.Clone gives an independent, modifiable copy, so rotating the clone
            // does not rotate the source.
            Clone.m_oRotateTransform = m_oRotateTransform != null ? 
                m_oRotateTransform.Clone() : new RotateTransform();
            // Through the DoubleAngle setter this also updates the clone's display angle.
            Clone.DoubleAngle = DoubleAngle;
            Clone.RelativeTo.SelectedIndex = RelativeTo.SelectedIndex;
            //When variable assignment ends then return to false
            m_bIsClone = false;

            return Clone;
        }

        /// <summary>
        /// Validate if the angle is the same as the current angle
        /// </summary>
        /// <param name="obj">The angle to compare</param>
        /// <returns>Returns 0 if the angle is the same else 1</returns>
        public int CompareTo(Object obj)
        {
            // A null argument fails the type test first, so it returns 1 before anything is
            // dereferenced.
            if (!(obj is GAngle) || obj == null)
                return 1;

            var toCompare = obj as GAngle;

            if (toCompare.Angle.CompareTo(this._angle) == 0 &&
                toCompare.DoubleAngle == this.m_dDoubleAngle &&
                toCompare.RelativeTo.SelectedIndex == this._relativeTo.SelectedIndex)
                return 0;
            else
                return 1;
        }

        #endregion


        #region SetValue

        /// <summary>
        /// Set the property value
        /// </summary>
        /// <param name="newValue">The new angle value</param>
        /// <param name="propertyName">The property name were it should be set (Can be a empty string)</param>
        public void SetValue(Object newValue, string propertyName)
        {
            var toCopy = newValue as GAngle;

            if (toCopy == null)
                return;

            switch (propertyName)
            {
                case "DisplayAngle":
                    // The setter copies only the numeric value, so the source's editor is not
                    // shared.
                    this.DisplayAngle = toCopy.DisplayAngle;
                    SetChanged("DisplayAngle");
                    return;
                case "DoubleAngle":
                    // The setter raises DoubleAngle only when validation passes, but the explicit
                    // SetChanged below always raises it, even when the value was rejected.
                    this.DoubleAngle = toCopy.DoubleAngle;
                    SetChanged("DoubleAngle");
                    break;
                case "RelativeTo":
                    // Assigns the reference, so both GAngle objects afterwards share a single
                    // combo instance and its handlers.
                    this.RelativeTo = toCopy.RelativeTo;
                    SetChanged("RelativeTo");
                    break;
                default:
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        this.DoubleAngle = toCopy.DoubleAngle;
                        this.DisplayAngle = toCopy.DisplayAngle;
                        SetChanged("DoubleAngle");
                        SetChanged("DisplayAngle");
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the is common properties equal flag
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return m_bCommon; }
            set
            {
                // Raises a notification only on a real change; sender_PropertyChanged filters this
                // same name when it comes from sub-properties.
                if (m_bCommon == value)
                    return;

                m_bCommon = value;

                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// In undo/ redo
        /// </summary>
        [Browsable(false)]
        public bool InUndoRedo
        {
            get { return m_bUndoRedo; }
            set
            {
                // Stores the flag without raising any notification.
                if (m_bUndoRedo != value)
                    m_bUndoRedo = value;
            }
        }

        /// <summary>
        /// Clone the events
        /// </summary>
        /// <param name="oTargetObject"></param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// True if there is a error
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                // The tag is checked first; otherwise the runtime double editor's own state
                // decides.
                if (_angle.HasError == true)
                    return true;                

                return m_dAngle.HasError;
            }
        }

        /// <summary>
        /// Validate the application
        /// </summary>
        /// <param name="text">Value to validate</param>
        /// <param name="errors">Error encoutered</param>
        /// <param name="propertyName">Property name</param>
        /// <param name="objectName">Object name</param>
        /// <param name="fileName">File name</param>
        /// <param name="filePath">File path</param>
        /// <returns>True if no error else false</returns>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // The tag expression is always validated. The runtime double is checked only outside
            // application-wide validation, and the two results are combined with &=, so both must
            // pass.
            bool bOk = false;

            bOk = _angle.Validate(_angle.Expression, ref errors, propertyName, objectName, fileName, "");

            if (LogicalCompiler.ValidatingApplication == false)
            {
                bOk &= m_dAngle.Validate(m_dAngle.Value.Value.ToString(), ref errors, propertyName, objectName, fileName, "");
            }

            return bOk;
        }

        /// <summary>
        /// Set the notification change
        /// </summary>
        /// <returns>True</returns>
        public bool SetNotificationChange()
        {
            // During application validation no editor events are wired; only the display-angle
            // normalizing callback below is registered.
            if (LogicalCompiler.ValidatingApplication == false)
            {
                _angle.RegisterOnPropertyChanged(sender_PropertyChanged);
                m_dAngle.RegisterOnPropertyChanged(sender_PropertyChanged);
                displayAngle.RegisterOnPropertyChanged(sender_PropertyChanged);
                _relativeTo.RegisterOnPropertyChanged(sender_PropertyChanged);

                // Before-change handlers are registered only at design time and only when not
                // subscribed; at runtime only after-change notifications flow.
                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    _angle.RegisterOnPropertyChanging(sender_PropertyChanging);
                    m_dAngle.RegisterOnPropertyChanging(sender_PropertyChanging);
                    displayAngle.RegisterOnPropertyChanging(sender_PropertyChanging);
                    _relativeTo.RegisterOnPropertyChanging(sender_PropertyChanging);
                }
            }

            // Hands GenerateAngle to the display editor, which uses it to turn a raw angle into
            // the value it shows.
            displayAngle.RegisterGAngleDouble(new GPropEditDouble.gAngle_dValue(GenerateAngle));
            return true;
        }

        /// <summary>
        /// Validate the angle before showing it to the editor
        /// </summary>
        /// <param name="angle">Angle to set</param>
        /// <returns>New angle value</returns>
        private double GenerateAngle(double angle)
        {
            double fAngle = angle;

            this.m_dDoubleAngle = fAngle;

            // The C# remainder keeps the sign, so -190 stays -190 here and the loop below turns it
            // into 170; 540 becomes 180, 370 becomes 10 and -180 becomes 180.
            fAngle %= 360;

            while (fAngle <= -180)
            {
                fAngle = fAngle + 360;
            }

            while (fAngle > 180)
            {
                fAngle = fAngle - 360;
            }

            return fAngle;
        }

        /// <summary>
        /// Build the angle transforms and make sure the relative to options are loaded
        /// </summary>
        public void LoadComponentData()
        {
            try
            {
                // Transforms are not built on the HTML save thread, during project migration, or
                // on the validation thread while the application is being validated; any exception
                // from these checks also skips the build.
                if (Thread.CurrentThread.Name == "SaveHTMLThread"
                    || ConfigSuite.Configuration.Version.MigratingProject == true
                    || (LogicalCompiler.ValidatingApplication == true
                        && Thread.CurrentThread.Name == StringTable.ValidateApp_Caption))
                    return;
            }
            catch
            {
                return;
            }

            // Fresh transform objects are created on every call, so a rotation set earlier, for
            // example by Clone or through AngleRotateTransform, is replaced, and the live angle
            // starts again at 0.
            m_oRotateTransform = new RotateTransform();
            m_oTranslateTransform = new TranslateTransform();
            m_oTranslateTransform.X = TranslateOffsetX;
            m_oTranslateTransform.Y = TranslateOffsetY;
            m_oRenderTransform = new TransformGroup();
            // TransformGroup applies its children in order, so the shape is rotated first and then
            // moved by the saved offsets.
            m_oRenderTransform.Children.Add(AngleRotateTransform);
            m_oRenderTransform.Children.Add(AngleTranslateTransform);

            // A negative index means nothing is selected; 0 selects the first option, relative to
            // the object.
            if (_relativeTo.SelectedIndex < 0)
                _relativeTo.SelectedIndex = 0;

            if (_relativeTo.Options == null || _relativeTo.Options.Count == 0)
            {
                _relativeTo.Options = new List<string>();
                _relativeTo.Options.Add(StringTable.RelativeToObject);
                _relativeTo.Options.Add(StringTable.RelativeToWindow);
            }
        }

        /// <summary>
        /// Release the sub properties
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release the sub properties and their event subscriptions
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (m_bDisposed)
                return;

            if (disposing)
            {
                if (_angle != null)
                {
                    // Each editor is unhooked from this object's handlers before it is disposed,
                    // so the editor keeps no delegate pointing back here, and then the field is
                    // set to null.
                    _angle.UnregisterOnPropertyChanging(sender_PropertyChanging);
                    _angle.UnregisterOnPropertyChanged(sender_PropertyChanged);
                    _angle.Dispose();
                    _angle = null;
                }

                if (m_dAngle != null)
                {
                    m_dAngle.UnregisterOnPropertyChanged(sender_PropertyChanged);
                    m_dAngle.UnregisterOnPropertyChanging(sender_PropertyChanging);
                    m_dAngle.Dispose();
                    m_dAngle = null;
                }

                if (displayAngle != null)
                {
                    displayAngle.UnregisterOnPropertyChanged(sender_PropertyChanged);
                    displayAngle.UnregisterOnPropertyChanging(sender_PropertyChanging);
                    displayAngle.Dispose();
                    displayAngle = null;
                }

                if (_relativeTo != null)
                {
                    _relativeTo.UnregisterOnPropertyChanged(sender_PropertyChanged);
                    _relativeTo.UnregisterOnPropertyChanging(sender_PropertyChanging);
                    _relativeTo.Dispose();
                    _relativeTo = null;
                }

                // The transforms are only released, not disposed, because WPF transforms do not
                // implement IDisposable.
                m_oRenderTransform = null;
                m_oTranslateTransform = null;
                m_oRotateTransform = null;
            }

            m_bDisposed = true;
        }
    }
}
