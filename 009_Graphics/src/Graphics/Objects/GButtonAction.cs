/*
 * Models a button's action settings for a property grid as five child property objects (button
 * type, self-close flag, toggle tag, action target and screen-tag picker) that are serialized
 * through a data contract. The constructor and the OnDeserialized hook both fill in option lists,
 * labels and layout that are not stored, and the hook also folds button-type indices above 1 into
 * index 1 plus flags. Once SetNotificationChanges wires the children, their change events arrive
 * in ProcessPropertyChanged and ProcessPropertyChanging. Those handlers keep enablement in step
 * with the button type and re-raise the events as this object's own. Refresh rescans the graphics
 * folder while the _refreshing flag silences that relay.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Logic;
using System;
using Kernel.Messages;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    [DataContract(Name = "GButtonAction", Namespace = "Graphics.Objects.Properties")]
    public class GButtonAction : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDisposable
    {
        #region ContractDataMember

        /// <summary>
        /// Only these five fields are serialized. IsRequired = false lets data lacking any of them
        /// load, leaving that field null until Deserialized creates a default.
        /// </summary>
        [DataMember(Name = "ButtonType", IsRequired = false)] private GPropCombo _buttonType;
        [DataMember(Name = "SelfClose", IsRequired = false)] private GPropBool _selfClose;
        [DataMember(Name = "ToogleTag", IsRequired = false)] private GPropEditTag _toogleTag;
        [DataMember(Name = "ActionTarget", IsRequired = false)] private GPropCombo _actionTarget;
        [DataMember(Name = "ScreenTagsPicker", IsRequired = false)] private GScreenTagsPicker _screenTagsPicker;

        #endregion ContractDataMember

        /// <summary>
        /// Runtime-only flags, not part of the contract. After deserialization they start false
        /// because the constructor does not run, whereas a constructed instance starts with
        /// _isCommonPropertyEqual and _inUndoRedo true.
        /// </summary>
        private bool _notificationsSubscribed;
        private bool _isCommonPropertyEqual;
        private bool _inUndoRedo;
        private bool _disposed;
        /// <summary>
        /// While true, Refresh is rebuilding options and selection, and the relay handlers drop the
        /// resulting child events instead of reporting them as edits.
        /// </summary>
        private bool _refreshing;

        #region Properties

        /// <summary>
        ///     Button type.
        /// </summary>
        [ConfigSuite.AttributeHelper.Order(0)]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_ActionType")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_ButtonType")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_ButtonType")]
        public GPropCombo ButtonType
        {
            get => _buttonType;
            set
            {
                // Casting to object forces a reference comparison, so only assigning the very same
                // instance is ignored; any other instance, even an equal one, replaces the child
                // and raises ButtonType. Handlers registered on the old child are not moved, so
                // SetNotificationChanges must run again to relay the new child's events.
                if ((object)_buttonType == (object)value) return;
                _buttonType = value;
                SetChanged("ButtonType");
            }
        }

        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_SelfClose")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_SelfClose")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_Actions_SelfClose")]
        [ConfigSuite.AttributeHelper.Order(1)]
        public GPropBool SelfClose
        {
            get => _selfClose;
            set
            {
                if ((object)_selfClose == (object)value) return;
                _selfClose = value;
                SetChanged("SelfClose");
            }
        }

        /// <summary>
        ///     Toogle Tag.
        /// </summary>
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_ToogleTag")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_ToogleTag")]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_Actions_ToggleTag")]
        [ConfigSuite.AttributeHelper.Order(2)]
        public GPropEditTag ToogleTag
        {
            get => _toogleTag;
            set
            {
                if ((object)_toogleTag == (object)value) return;
                _toogleTag = value;
                SetChanged("ToogleTag");
            }
        }

        /// <summary>
        ///     Action Target
        /// </summary>
        [ConfigSuite.AttributeHelper.Order(3)]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_Actions_ActionsTarget")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_ActionTarget")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_ActionTarget")]
        public GPropCombo ActionTarget
        {
            get => _actionTarget;
            set
            {
                if ((object)_actionTarget == (object)value) return;
                _actionTarget = value;
                SetChanged("ActionTarget");
            }
        }

        /// <summary>
        ///     Screen tags picker.
        /// </summary>
        [ConfigSuite.AttributeHelper.AttributeDescription("DisplayName_SreenTagsPicker")]
        [ConfigSuite.AttributeHelper.Order(4)]
        [ConfigSuite.AttributeHelper.AttributeTooltip("PropertyGrid_Config_Actions_ScreenTagsPicker")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_SreenTagsPicker")]
        public GScreenTagsPicker ScreenTagsPicker
        {
            get => _screenTagsPicker;
            set
            {
                if ((object)_screenTagsPicker == (object)value) return;
                // Unlike the other setters, this one also raises PropertyChanging, but only
                // outside undo/redo. A freshly constructed instance has InUndoRedo true, so it
                // stays silent until that flag is cleared.
                if (!InUndoRedo) SetChanging("ScreenTagsPicker");
                _screenTagsPicker = value;
                SetChanged("ScreenTagsPicker");
            }
        }

        /// <summary>
        /// Is common property equal
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get => _isCommonPropertyEqual;
            set
            {
                if (_isCommonPropertyEqual == value) return;
                _isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// In undo redo
        /// </summary>
        [Browsable(false)]
        public bool InUndoRedo
        {
            get => _inUndoRedo;
            set
            {
                // Setting this flag raises no event; it only gates the PropertyChanging notice in
                // the ScreenTagsPicker setter.
                if (_inUndoRedo == value) return;
                _inUndoRedo = value;
            }
        }

        /// <summary>
        /// Has Error
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            // No validation state is kept, so this is always false.
            get { return false; }
        }

        public GButtonAction()
        {
            // Each child is created here; the rest of the class dereferences these fields without
            // null checks until Dispose clears them.
            this._buttonType = new GPropCombo();
            this._selfClose = new GPropBool();
            this._toogleTag = new GPropEditTag();
            this._actionTarget = new GPropCombo();
            this._screenTagsPicker = new GScreenTagsPicker();
            _isCommonPropertyEqual = true;
            // Starting in undo/redo mode means the picker assignment in Clone, made on a fresh
            // instance, raises no PropertyChanging.
            _inUndoRedo = true;

            // The type list has two entries, so index 0 is the script type and index 1 the action
            // type. ProcessPropertyChanged treats index 0 as disabling the other options.
            List<string> options = new List<string>
            {
                StringTable.ButtonTypeScript,
                StringTable.ButtonTypeAction
            };
            ButtonType.Options = options;

            List<string> files = new List<string>();
            // Paths.GetDocumentsWithSubFolders is asked to collect .gra documents under
            // Paths.GraphicsPath into files, which become the action target choices.
            Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, files, "*.gra", "");
            ActionTarget.Options = files;

            ActionTarget.MinWidth = 120;

            // The action target and screen-tag picker start enabled unless the button type's
            // initial index is 0, the same rule ProcessPropertyChanged applies later.
            ActionTarget.PropComboEnabled = ButtonType.SelectedIndex != 0;
            ScreenTagsPicker.Enabled = ActionTarget.PropComboEnabled;

            // The picker starts with no screen tags and a mapping collection holding one empty
            // pair.
            ScreenTagsPicker.ScreenTags.Clear();
            ScreenTagsPicker.ScreenTagsDictionary = new WPFHelpers.Collections.PHIObservableCollectionWpf<PairTagScreenTag>();
            ScreenTagsPicker.ScreenTagsDictionary.Add(new PairTagScreenTag());

            // Self-close is set true here and then false below, so a new action ends with
            // self-close unchecked.
            this._selfClose.Value = true;
            this._toogleTag.GroupBoxVisibility = Visibility.Visible;
            this._actionTarget.GroupBoxVisibility = Visibility.Visible;
            _selfClose.Value = false;

            // Both checkboxes start unchecked, so with self-close false, hasCode reports false for
            // a new action.
            _toogleTag.IsEnabledChecked = false;
            _actionTarget.IsEnabledChecked = false;

            _toogleTag.IsEnabledText = (StringTable.ButtonToogle);
            _actionTarget.IsEnabledText = (StringTable.ButtonTypeOpen);

            // Layout values are not serialized; Deserialized sets the same margins and sizes
            // again.
            this._selfClose.Margin = new System.Windows.Thickness(11, 0, 0, 0);
            this._toogleTag.Margin = new System.Windows.Thickness(6, 17, 6, 7);
            this._actionTarget.Margin = new System.Windows.Thickness(6, 17, 7, 7);
            _actionTarget.MinHeight = 25;
            _actionTarget.MinWidth = 120;
        }

        #endregion Properties

        /// <summary>
        /// Set notification changes
        /// </summary>
        /// <param name="subscribed">Subscribed</param>
        public void SetNotificationChanges(bool subscribed)
        {
            // The flag is stored first. Changed handlers are attached to all five children on
            // every call, but changing handlers only when subscribed is false, because of the
            // early return below.
            _notificationsSubscribed = subscribed;

            this._buttonType.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            this._selfClose.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            this._actionTarget.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            this._toogleTag.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            this._screenTagsPicker.RegisterOnPropertyChanged(this.ProcessPropertyChanged);

            // With subscribed true the method stops here, so this call does not relay the
            // children's PropertyChanging events.
            if (_notificationsSubscribed)
                return;

            this._buttonType.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            this._selfClose.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            this._actionTarget.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            this._toogleTag.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            this._screenTagsPicker.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
        }

        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Names that carry no edit are ignored, so a child reporting its own
            // IsCommonPropertyEqual or Error state does not surface as a change of this action.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;
            if (e.PropertyName == "Error")
                return;
            if (obj == _actionTarget)
            {
                // PropComboEnabled is set by the button-type branch below. Ignoring it keeps an
                // enablement toggle from being reported as an ActionTarget edit, and Refresh's own
                // selection changes are ignored while _refreshing is set.
                if (e.PropertyName == "PropComboEnabled")
                    return;
                if (_refreshing)
                    return;
                // The picker follows the chosen screen: each real target change copies the
                // selected value into its Target before ActionTarget is raised.
                _screenTagsPicker.Target = _actionTarget.SelectedValue;
                SetChanged("ActionTarget");
                return;
            }
            if (obj == _selfClose)
            {
                SetChanged("SelfClose");
                return;
            }
            if (obj == _toogleTag)
            {
                SetChanged("ToogleTag");
                return;
            }
            if (obj == _buttonType)
            {
                // Index 0 disables self-close and toggle tag, while indices 0 and 2 disable the
                // target combo and picker. For example, selecting index 1 enables all four
                // controls, and index 0 disables all four.
                _selfClose.IsEnable = _buttonType.SelectedIndex != 0;
                _toogleTag.IsEnabled = this._buttonType.SelectedIndex != 0;
                if (_buttonType.SelectedIndex == 0 || _buttonType.SelectedIndex == 2)
                {
                    _actionTarget.PropComboEnabled = false;
                    _screenTagsPicker.Enabled = false;
                }
                else
                {
                    _actionTarget.PropComboEnabled = true;
                    _screenTagsPicker.Enabled = true;
                }
                SetChanged("ButtonType");
                return;
            }
            if (obj == _screenTagsPicker)
            {
                // Picker changes are reported unless they come from Refresh, which calls
                // PopulateScreenTags with _refreshing set.
                if (!_refreshing)
                    SetChanged("ScreenTagsPicker");
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Property Changed
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set Changed
        /// </summary>
        /// <param name="name">Name</param>
        protected void SetChanged(string name)
        {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between check and call cannot cause a null invocation.
            var eventHandler = this.PropertyChanged;
            if (eventHandler == null) return;
            eventHandler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Register on property changed
        /// </summary>
        /// <param name="handler">Handler Method</param>
        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is set, no handler is attached at all.
            if (LogicalCompiler.ValidatingApplication) return;
            // Removing delegates with the same method first keeps a repeated registration from
            // adding the handler twice.
            if (PropertyChanged != null) UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        /// <summary>
        /// Unregister on property changed
        /// </summary>
        /// <param name="handler">Handler Method</param>
        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null) return;
            // Matching is by method only, not by target, so delegates of that method bound to
            // other instances are removed as well. Removing inside the foreach works because
            // GetInvocationList returns a separate array.
            foreach (var d in this.PropertyChanged.GetInvocationList()) if (d.Method == handler.Method) PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)d;
        }

        #endregion INotifyPropertyChanged

        /// <summary>
        /// Has Code
        /// </summary>
        /// <returns>Returns if object has code</returns>
        public bool hasCode()
        {
            // The action does something when self-close is on or when either the toggle-tag or
            // open-target checkbox is checked; the button type is not consulted.
            return this._selfClose.Value || this._toogleTag.IsEnabledChecked || this._actionTarget.IsEnabledChecked;
        }

        #region INotifyPropertyChanging

        /// <summary>
        /// Property Changing
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Set Changing
        /// </summary>
        /// <param name="name">Name</param>
        protected void SetChanging(string name)
        {
            // Same local-copy pattern as SetChanged, for the changing notice.
            var eventHandler = this.PropertyChanging;
            if (eventHandler == null) return;
            eventHandler(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Register on property changing
        /// </summary>
        /// <param name="handler">Handler Method</param>
        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication) return;
            // As with changed handlers, earlier delegates of the same method are removed so a
            // handler is attached once.
            if (PropertyChanging != null) UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        /// <summary>
        /// Unregister on property changing
        /// </summary>
        /// <param name="handler">Handler Method</param>
        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null) return;
            foreach (var d in this.PropertyChanging.GetInvocationList()) if (d.Method == handler.Method) PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)d;
        }

        /// <summary>
        /// Process Property Changing Event
        /// </summary>
        /// <param name="obj">Sender</param>
        /// <param name="e">Event Args</param>
        protected void ProcessPropertyChanging(object obj, System.ComponentModel.PropertyChangingEventArgs e)
        {
            // Every child change is reported under the single name "ButtonAction" rather than the
            // child's own name, and not at all while Refresh runs.
            if (obj == _buttonType || obj == _actionTarget || obj == _selfClose || obj == _toogleTag || obj == _screenTagsPicker)
            {
                if (!_refreshing)
                    SetChanging("ButtonAction");
            }
        }
        #endregion INotifyPropertyChanging

        /// <summary>
        /// Object to string
        /// </summary>
        /// <returns>Return string</returns>
        public override string ToString()
        {
            // Shows the selected button type's text, or an empty string when the type is null, as
            // it is after Dispose.
            return ButtonType != null ? ButtonType.SelectedValue : "";
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // The clone starts from constructor defaults, including a fresh .gra scan, and then
            // each child is replaced by a clone of this one's. IsCommonPropertyEqual and
            // InUndoRedo keep the constructor's values, and the clone relays nothing until
            // SetNotificationChanges is called on it.
            GButtonAction clone = new GButtonAction();
            clone.ButtonType = _buttonType.Clone() as GPropCombo;
            clone.SelfClose = _selfClose.Clone() as GPropBool;
            clone.ActionTarget = _actionTarget.Clone() as GPropCombo;
            clone.ToogleTag = _toogleTag.Clone() as GPropEditTag;
            clone.ScreenTagsPicker = _screenTagsPicker.Clone() as GScreenTagsPicker;
            return clone;
        }

        /// <summary>
        /// Compare To
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>0 if equal, otherwise 1</returns>
        public int CompareTo(object obj)
        {
            // Only equality is reported: 0 when all five children compare equal, otherwise 1, so
            // it gives no sort order. A null or non-GButtonAction argument returns 1, and the
            // first differing child ends the check.
            GButtonAction other = obj as GButtonAction;
            if (other == null) return 1;
            if (_buttonType.CompareTo(other._buttonType) != 0) return 1;
            if (_selfClose.CompareTo(other._selfClose) != 0) return 1;
            if (_actionTarget.CompareTo(other._actionTarget) != 0) return 1;
            if (_toogleTag.CompareTo(other._toogleTag) != 0) return 1;
            if (_screenTagsPicker.CompareTo(other._screenTagsPicker) != 0) return 1;
            return 0;
        }

        /// <summary>
        /// Set Value
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="propertyName">Property name</param>
        public void SetValue(object newValue, string propertyName)
        {
            // Values are copied into the existing child objects rather than replacing them, so
            // handlers already registered on the children stay attached. A source that is null or
            // not a GButtonAction is ignored.
            GButtonAction source = newValue as GButtonAction;
            if (source == null) return;

            // A known name copies just that child and passes the name on. A null or empty name
            // copies all five, and any other name changes nothing.
            if (propertyName == "ButtonType")
            {
                _buttonType.SetValue(source._buttonType, propertyName);
                return;
            }
            if (propertyName == "SelfClose")
            {
                _selfClose.SetValue(source._selfClose, propertyName);
                return;
            }
            if (propertyName == "ActionTarget")
            {
                _actionTarget.SetValue(source._actionTarget, propertyName);
                return;
            }
            if (propertyName == "ToogleTag")
            {
                _toogleTag.SetValue(source._toogleTag, propertyName);
                return;
            }
            if (propertyName == "ScreenTagsPicker")
            {
                _screenTagsPicker.SetValue(source._screenTagsPicker, propertyName);
                return;
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                _buttonType.SetValue(source._buttonType, propertyName);
                _selfClose.SetValue(source._selfClose, propertyName);
                _actionTarget.SetValue(source._actionTarget, propertyName);
                _toogleTag.SetValue(source._toogleTag, propertyName);
                _screenTagsPicker.SetValue(source._screenTagsPicker, propertyName);
            }
        }

        /// <summary>
        /// Clone Validation Events
        /// </summary>
        /// <param name="oTargetObject">Target object</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns>Always valid</returns>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // Any text and property are accepted, and errors is left untouched.
            return true;
        }

        #region IDisposable

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the children, and SuppressFinalize then tells the runtime
            // this instance needs no finalization.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose Objects
        /// </summary>
        /// <param name="disposing">If is disposing or not</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second call returns here, so the children are unsubscribed and disposed only once.
            if (_disposed)
                return;
            if (disposing)
            {
                if (this._buttonType != null)
                {
                    // Each child is unsubscribed before it is disposed and cleared. Afterwards the
                    // child fields are null, and members such as Clone, CompareTo and hasCode
                    // dereference them without checks.
                    this._buttonType.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    this._buttonType.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    this._buttonType.Dispose();
                    this._buttonType = null;
                }
                if (this._selfClose != null)
                {
                    this._selfClose.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    this._selfClose.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    this._selfClose.Dispose();
                    this._selfClose = null;
                }
                if (this._actionTarget != null)
                {
                    this._actionTarget.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    this._actionTarget.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    this._actionTarget.Dispose();
                    this._actionTarget = null;
                }
                if (this._toogleTag != null)
                {
                    this._toogleTag.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    this._toogleTag.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    this._toogleTag.Dispose();
                    this._toogleTag = null;
                }
                if (this._screenTagsPicker != null)
                {
                    this._screenTagsPicker.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    this._screenTagsPicker.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    this._screenTagsPicker.Dispose();
                    this._screenTagsPicker = null;
                }
            }
            _disposed = true;
        }
        #endregion IDisposable

        /// <summary>
        /// Function for de serialization
        /// </summary>
        /// <param name="context">The streaming.</param>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            // The serializer does not run the constructor, so any child missing from the data is
            // created here. Settings that are not serialized (type options, labels and layout) are
            // also rebuilt, and the type options are always replaced by the two current entries.
            if (_buttonType == null)
                _buttonType = new GPropCombo();
            this._buttonType.Options = new List<string>();
            this._buttonType.Options.Add(StringTable.ButtonTypeScript);
            this._buttonType.Options.Add(StringTable.ButtonTypeAction);

            if (_selfClose == null)
                _selfClose = new GPropBool();
            if (_toogleTag == null)
                _toogleTag = new GPropEditTag();
            if (_actionTarget == null)
                _actionTarget = new GPropCombo();

            // Stored target options are kept; the folder is scanned only when none came with the
            // data.
            if (this._actionTarget.Options == null || this._actionTarget.Options.Count == 0)
            {
                List<string> files = new List<string>();
                Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, files, "*.gra", "");
                ActionTarget.Options = files;
            }

            if (_screenTagsPicker == null)
                _screenTagsPicker = new GScreenTagsPicker();

            this._toogleTag.GroupBoxVisibility = Visibility.Visible;
            _actionTarget.GroupBoxVisibility = Visibility.Visible;

            // Type indices above 1 are folded into index 1 with matching flags: 2 and 3 turn
            // self-close on, 3 also checks the open-target box, and the toggle box is checked when
            // no toggle expression is set. For example, index 3 with an empty Expr ends as index 1
            // with self-close on and both boxes checked.
            if (this._buttonType.SelectedIndex > 1)
            {
                _selfClose.Value = this._buttonType.SelectedIndex == 2 || this._buttonType.SelectedIndex == 3;
                _toogleTag.IsEnabledChecked = string.IsNullOrEmpty(_toogleTag.Expr) ? true : false;
                _actionTarget.IsEnabledChecked = this._buttonType.SelectedIndex == 3;
                this._buttonType.SelectedIndex = 1;
            }

            this._toogleTag.IsEnabledText = (StringTable.ButtonToogle);
            _actionTarget.IsEnabledText = StringTable.ButtonTypeOpen;
            this._selfClose.Margin = new System.Windows.Thickness(11, 0, 0, 0);
            _toogleTag.Margin = new System.Windows.Thickness(6, 17, 6, 7);
            _actionTarget.Margin = new System.Windows.Thickness(6, 17, 7, 7);
            _actionTarget.MinHeight = 25;
            _actionTarget.MinWidth = 120;
        }

        /// <summary>
        /// Refresh Variables
        /// </summary>
        public void Refresh()
        {
            // While set, child events caused by the option and selection changes below are not
            // relayed.
            _refreshing = true;
            // The previously picked screen is captured before the options change, with null mapped
            // to an empty string.
            string act = string.IsNullOrEmpty(ScreenTagsPicker.Target) ? "" : ScreenTagsPicker.Target;
            List<string> files = new List<string>();
            Paths.GetDocumentsWithSubFolders(Paths.GraphicsPath, files, "*.gra", "");

            // The second set holds only names already in files, so the new options are exactly the
            // scanned files, each once, in scan order. Entries no longer on disk drop out.
            ActionTarget.Options = files.Union(files.Where(a => ActionTarget.Options.Contains(a))).ToList();

            // For example, scanned files [a.gra, b.gra] with target "b.gra" select index 1. With
            // no files at all, the combo and picker are disabled. If the target is gone but
            // something is selected, the selection is cleared and the picker's Target is copied
            // directly, since the relay is muted.
            if (files.Contains(act))
            {
                ActionTarget.SelectedIndex = files.IndexOf(act);
            }
            else if (files.Count <= 0)
            {
                ActionTarget.PropComboEnabled = false;
                ScreenTagsPicker.Enabled = false;
            }
            else if (!string.IsNullOrWhiteSpace(act) && ActionTarget.SelectedIndex != -1)
            {
                ActionTarget.SelectedIndex = -1;
                ScreenTagsPicker.Target = ActionTarget.SelectedValue;
            }

            // The picker's tag list is rebuilt for the current target before the flag is lowered,
            // so this update is not reported as an edit.
            ScreenTagsPicker.PopulateScreenTags();
            _refreshing = false;
        }

    }
}
