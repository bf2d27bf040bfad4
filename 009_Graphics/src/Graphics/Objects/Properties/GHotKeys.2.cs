using System;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Input;
using WPFHelpers.Validation;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace Graphics.Objects.Properties
{
    public partial class GHotKeys : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, ITooltip
    {
        #region member

#if false // repeat of GHotKeys.cs
        [DataMember(Name = "HKKey")]
        private string hkKey;

        [DataMember(Name = "HasAltMod")]
        private bool hasAltMod;

        [DataMember(Name = "HasCtrlMod")]
        private bool hasCtrlMod;

        [DataMember(Name = "HasShiftMod")]
        private bool hasShiftMod;
#endif

        /// <summary>
        /// Set while the displayed values are initialized; suppresses validation and change notifications.
        /// </summary>
        private bool isInitializingDisplays;

        /// <summary>
        /// Holds the displayed hot key name.
        /// </summary>
        private string displayHKKey;

        /// <summary>
        /// Holds the state for the display HasShiftMod-Property.
        /// </summary>
        private bool displayHasShiftMod;

        /// <summary>
        /// Holds the state for the display HasCtrlMod-Property.
        /// </summary>
        private bool displayHasCtrlMod;

        /// <summary>
        /// Holds the state for the display HasAltMod-Property.
        /// </summary>
        private bool displayHasAltMod;

        private string fileName;

        private string errorText;

        /// <summary>
        /// Flag, ob die Common-Properties der Elemente gleich sind.
        /// </summary>
        private bool isCommonPropertyEqual = true;

#if false // repeat of GHotKeys.cs
        [DataMember(Name = "HasError")]
        private bool hasError;
#endif

        /// <summary>
        /// To detect redundant calls.
        /// </summary>
        private bool disposed;

        #endregion member
        #region properties

#if false // repeat of GHotKeys.cs
        [Browsable(false)]
        public string TooltipHotKey
        {
            // When tooltips are switched off in the project settings, this returns null.
            get { return ProjectSettingsHandler.ShowTooltip ? StringTable.PropertyGrid_HotKey : null; }
        }
#endif

        #endregion properties
        #region c'tors

#if false // repeat of GHotKeys.cs
        public GHotKeys()
            : base()
        {
        }

        /// <summary>
        /// Constructs an instance of GHotKeys with the given KeyEventArgs.
        /// </summary>
        /// <param name="e">The KeyEventArgs, from which the values of this will be created.</param>
        public GHotKeys(KeyEventArgs e)
            : base()
        {
            // Alt combinations arrive in WPF as Key.System, with the key actually pressed in
            // SystemKey. Reading e.Key here would store "System" instead of the real key.
            if (Key.System == e.Key)
            {
                hkKey = e.SystemKey.ToString();
            }
            else
            {
                hkKey = e.Key.ToString();
            }

            // In WPF, Key.PageDown and Key.Next share one enum value, so ToString may return
            // "Next". Forcing the name here keeps the stored text as "PageDown".
            if (Key.PageDown == e.Key)
            {
                hkKey = "PageDown";
            }

            // The remaps below assign through the HKKey property, so they raise
            // SetChanging/SetChanged. The field writes above do not. Any key name not matched
            // below keeps its enum name, e.g. "F5" or "A".
            string szKey = HKKey;
            if (null != szKey)
            {
                int iLength = szKey.Length;
                // The switch on length only narrows the candidates. Each case still compares the
                // full name, so a name of the right length but with different text is left
                // unchanged.
                switch (iLength)
                {
                    // Among four-character names, only the last character is inspected first. For
                    // example, "Oem3" goes to case '3' and then has to match exactly.
                    case 4:
                        switch (szKey[3])
                        {
                            case '3':
                                if ("Oem3" == szKey)
                                {
                                    HKKey = "'";
                                }
                                break;

                            case '5':
                                if ("Oem5" == szKey)
                                {
                                    HKKey = "]";
                                }
                                break;

                            case '6':
                                if ("Oem6" == szKey)
                                {
                                    HKKey = "[";
                                }
                                break;
                        }
                        break;

                    case 6:
                        if ("AbntC1" == szKey)
                        {
                            HKKey = "/";
                        }
                        break;

                    case 7:
                        if ("OemPlus" == szKey)
                        {
                            HKKey = "=";
                        }
                        break;

                    case 8:
                        if ("OemComma" == szKey)
                        {
                            HKKey = ",";
                        }
                        else if ("OemMinus" == szKey)
                        {
                            HKKey = "-";
                        }
                        break;

                    case 9:
                        if ("OemPeriod" == szKey)
                        {
                            HKKey = ".";
                        }
                        else if ("OemQuotes" == szKey)
                        {
                            HKKey = "~";
                        }
                        break;

                    case 11:
                        if ("OemQuestion" == szKey)
                        {
                            HKKey = ";";
                        }
                        break;

                    case 15:
                        if ("OemOpenBrackets" == szKey)
                        {
                            HKKey = "´";
                        }
                        break;

                    default:
                        break;
                }
            }

            // Each modifier is tested on its own bit. Any combination of Alt, Ctrl and Shift is
            // kept, and other modifier bits are not stored.
            hasAltMod = (e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            hasCtrlMod = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            hasShiftMod = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }
#endif

        #endregion c'tors
        #region access methods

#if false // repeat of GHotKeys.cs
        /// <summary>
        /// Checks or sets the status of the option to count the Alt key among the hotkey options.
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public bool HasAltMod
        {
            get { return hasAltMod; }
            set
            {
                if (hasAltMod != value)
                {
                    // Outside undo/redo, the display value is reset to the old value before
                    // SetChanging, so the change snapshot sees the state from before the edit.
                    // During undo/redo, SetChanging is not raised at all.
                    if (!InUndoRedo)
                    {
                        displayHasAltMod = hasAltMod;
                        SetChanging("HasAltMod");
                    }

                    hasAltMod = value;
                    // After this setter runs, the display value always equals the stored value. An
                    // external or undo/redo change therefore overwrites any pending edit in the
                    // grid.
                    if (displayHasAltMod != hasAltMod)
                    {
                        displayHasAltMod = hasAltMod;
                    }

                    SetChanged("HasAltMod");
                }
            }
        }

        /// <summary>
        /// The displayed, editable proxy for the hot key combination's alt key status.
        /// </summary>
        public bool DisplayHasAltMod
        {
            get { return displayHasAltMod; }
            set
            {
                if (displayHasAltMod != value)
                {
                    displayHasAltMod = value;
                    // If the edited combination is valid, ValidateDisplays writes it back into
                    // HasAltMod, HasCtrlMod, HasShiftMod and HKKey. Those setters re-sync the
                    // display fields, so this runs inside a nested round of notifications.
                    ValidateDisplays();

                    if (!isInitializingDisplays)
                    {
                        SetChanged("DisplayHasAltMod");
                        // A modifier change can make the key text valid or invalid. Notifying
                        // DisplayHKKey makes the grid query the indexer again, which reports
                        // errors only for that column.
                        SetChanged("DisplayHKKey");
                    }
                }
            }
        }

        /// <summary>
        /// Checks or sets the status of the option to count the CTRL key among the hotkey options.
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public bool HasCtrlMod
        {
            get { return hasCtrlMod; }
            set
            {
                if (hasCtrlMod != value)
                {
                    if (!InUndoRedo)
                    {
                        displayHasCtrlMod = hasCtrlMod;
                        SetChanging("HasCtrlMod");
                    }

                    hasCtrlMod = value;
                    if (displayHasCtrlMod != hasCtrlMod)
                    {
                        displayHasCtrlMod = hasCtrlMod;
                    }

                    SetChanged("HasCtrlMod");
                }
            }
        }

        /// <summary>
        /// The displayed, editable proxy for the hot key combination's CTRL key status.
        /// </summary>
        public bool DisplayHasCtrlMod
        {
            get { return displayHasCtrlMod; }
            set
            {
                if (displayHasCtrlMod != value)
                {
                    displayHasCtrlMod = value;
                    ValidateDisplays();

                    if (!isInitializingDisplays)
                    {
                        SetChanged("DisplayHasCtrlMod");
                        SetChanged("DisplayHKKey");
                    }
                }
            }
        }

        /// <summary>
        /// Checks or sets the status of the option to count the shift key among the hotkey options.
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public bool HasShiftMod
        {
            get { return hasShiftMod; }
            set
            {
                if (hasShiftMod != value)
                {
                    if (!InUndoRedo)
                    {
                        displayHasShiftMod = hasShiftMod;
                        SetChanging("HasShiftMod");
                    }

                    hasShiftMod = value;
                    if (displayHasShiftMod != hasShiftMod)
                    {
                        displayHasShiftMod = hasShiftMod;
                    }

                    SetChanged("HasShiftMod");
                }
            }
        }

        /// <summary>
        /// The displayed, editable proxy for the hot key combination's shift key status.
        /// </summary>
        public bool DisplayHasShiftMod
        {
            get { return displayHasShiftMod; }
            set
            {
                if (displayHasShiftMod != value)
                {
                    displayHasShiftMod = value;
                    ValidateDisplays();

                    if (!isInitializingDisplays)
                    {
                        SetChanged("DisplayHasShiftMod");
                        SetChanged("DisplayHKKey");
                    }
                }
            }
        }

        /// <summary>
        /// The serializable, not visible hot key name.
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public string HKKey
        {
            get { return hkKey; }
            set
            {
                if (hkKey != value)
                {
                    if (!InUndoRedo)
                    {
                        displayHKKey = hkKey;
                        SetChanging("HKKey");
                    }

                    hkKey = value;
                    if (displayHKKey != hkKey)
                    {
                        displayHKKey = hkKey;
                    }

                    SetChanged("HKKey");
                }
            }
        }

        /// <summary>
        /// The displayed, editable proxy for the hot key combination's entered name.
        /// </summary>
        public string DisplayHKKey
        {
            get { return displayHKKey; }
            set
            {
                if (displayHKKey != value)
                {
                    displayHKKey = value;
                    ValidateDisplays();

                    if (!isInitializingDisplays)
                    {
                        SetChanged("DisplayHKKey");
                    }
                }
            }
        }
#endif

        #endregion access methods
        #region help methods

        /// <summary>
        /// Validate Display-HotKeys and generate HK/Mods.
        /// </summary>
        private void ValidateDisplays()
        {
            // While InitializeDisplays is filling the fields one by one, validation is skipped.
            // Otherwise a half-initialized combination, such as a new key with old modifiers,
            // could be committed or logged as an error.
            if (isInitializingDisplays)
            {
                return;
            }

            // The validation rule receives the modifiers in the order Alt, Shift, Ctrl.
            WPFHelpers.Validation.HotKeysValidationRules rule = new WPFHelpers.Validation.HotKeysValidationRules(DisplayHasAltMod, DisplayHasShiftMod, DisplayHasCtrlMod);
            System.Windows.Controls.ValidationResult result = rule.Validate(DisplayHKKey, System.Threading.Thread.CurrentThread.CurrentCulture);

            // Only a valid combination reaches the stored properties. On failure, the stored
            // values stay at the last valid state and only errorText changes.
            if (result.IsValid)
            {
                HKKey = displayHKKey;
                HasAltMod = displayHasAltMod;
                HasCtrlMod = DisplayHasCtrlMod;
                HasShiftMod = displayHasShiftMod;
                errorText = null;
            }
            else
            {
                errorText = result.ErrorContent.ToString();

                // fileName is set only by InitializeDisplays. Before that call, it is null and the
                // log key is just "HotKey_".
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Info, new MessageData(errorText, "HotKey_" + fileName));
            }
        }

        #endregion help methods
        #region IPropertyContainer

#if false // repeat of GHotKeys.cs
        /// <summary>
        /// Initializes the objects displayed of the Editors.PropertyGrid to the current values.
        /// </summary>
        public void InitializeDisplays(string file)
        {
            // The flag has to be set before the Display setters run and cleared after all four
            // have run. The display copies then match the stored values without validation or
            // change notifications.
            isInitializingDisplays = true;
            fileName = file;
            DisplayHKKey = HKKey;
            DisplayHasAltMod = HasAltMod;
            DisplayHasCtrlMod = HasCtrlMod;
            DisplayHasShiftMod = HasShiftMod;
            isInitializingDisplays = false;
        }
#endif

        #endregion IPropertyContainer
        #region IDataErrorInfo

#if false // repeat of GHotKeys.cs
        public string Error
        {
            get { return errorText; }
        }

        /// <summary>
        /// Only the "DisplayHKKey" column ever reports an error. Invalid modifier edits show up on
        /// the key field, and every other column returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                if (columnName == "DisplayHKKey")
                {
                    result = errorText;
                }

                return result;
            }
        }
#endif

        #endregion IDataErrorInfo
        #region ICloneable

#if false // repeat of GHotKeys.cs
        /// <summary>
        /// Clones this object, i.e. provides a unkown object-instance of this object with equal data
        /// this-Clone(); provides the same result as new obj=this.Cone() is done.
        /// </summary>
        /// <returns>An Object with equal data of this object.</returns>
        public object Clone()
        {
            // Only the four stored values are copied. The clone's display fields follow through
            // the setters. errorText, hasError and fileName start at their defaults.
            GHotKeys result = new GHotKeys();

            result.HKKey = HKKey;
            result.HasAltMod = HasAltMod;
            result.HasCtrlMod = HasCtrlMod;
            result.HasShiftMod = HasShiftMod;

            return result;
        }
#endif

        #endregion ICloneable
        #region IComparable

#if false // repeat of GHotKeys.cs
        /// <summary>
        /// Compares one hot key combination to another. The name is the prior result. If two HKKey names are
        /// equal then the Alt key and by it the shift, then the CTRL key are used to decide the result.
        /// </summary>
        /// <param name="obj">The object to test against.</param>
        /// <returns>0 if the hotkey combination is equal, otherwise 1.</returns>
        public int CompareTo(object obj)
        {
            // The result is only ever 0 or 1. It tells equal from not equal and gives no ordering.
            // A null or non-GHotKeys argument gives 1.
            int result;

            GHotKeys tagSource = obj as GHotKeys;

            // Key names are compared with string equality, which is case-sensitive and ordinal.
            if (null != tagSource && tagSource.HKKey == this.HKKey)
            {
                if (tagSource.HasAltMod == HasAltMod)
                {
                    if (tagSource.HasShiftMod == HasShiftMod)
                    {
                        if (tagSource.HasCtrlMod == this.HasCtrlMod)
                        {
                            result = 0;
                        }
                        else
                            result = 1;
                    }
                    else
                        result = 1;
                }
                else
                    result = 1;
            }
            else
                result = 1;

            return result;
        }
#endif

        #endregion IComparable
        #region ICommonProperty

#if false // repeat of GHotKeys.cs
        /// <summary>
        /// Values from anything that is not a GHotKeys are ignored.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GHotKeys newHotKey = newValue as GHotKeys;

            if (null == newHotKey)
            {
                return;
            }

            // For a single property, both the stored value and its display copy are taken from the
            // source. The setters already raise SetChanged on a real change, and the explicit
            // calls also notify when the value was already equal.
            switch (propertyName)
            {
                case "HKKey":
                    HKKey = newHotKey.HKKey;
                    DisplayHKKey = newHotKey.DisplayHKKey;
                    SetChanged("HKKey");
                    SetChanged("DisplayHKKey");
                    return;

                case "HasAltMod":
                    HasAltMod = newHotKey.HasAltMod;
                    DisplayHasAltMod = newHotKey.DisplayHasAltMod;
                    SetChanged("HasAltMod");
                    SetChanged("DisplayHasAltMod");
                    return;

                case "HasCtrlMod":
                    HasCtrlMod = newHotKey.HasCtrlMod;
                    DisplayHasCtrlMod = newHotKey.DisplayHasCtrlMod;
                    SetChanged("HasCtrlMod");
                    SetChanged("DisplayHasCtrlMod");
                    return;

                case "HasShiftMod":
                    HasShiftMod = newHotKey.HasShiftMod;
                    DisplayHasShiftMod = newHotKey.DisplayHasShiftMod;
                    SetChanged("HasShiftMod");
                    SetChanged("DisplayHasShiftMod");
                    return;

                // An unrecognized, non-empty property name changes nothing. A null or empty name
                // copies all eight values and notifies every one.
                default:
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        HKKey = newHotKey.HKKey;
                        DisplayHKKey = newHotKey.DisplayHKKey;
                        HasAltMod = newHotKey.HasAltMod;
                        DisplayHasAltMod = newHotKey.DisplayHasAltMod;
                        HasCtrlMod = newHotKey.HasCtrlMod;
                        DisplayHasCtrlMod = newHotKey.DisplayHasCtrlMod;
                        HasShiftMod = newHotKey.HasShiftMod;
                        DisplayHasShiftMod = newHotKey.DisplayHasShiftMod;
                        SetChanged("HKKey");
                        SetChanged("DisplayHKKey");
                        SetChanged("HasAltMod");
                        SetChanged("DisplayHasAltMod");
                        SetChanged("HasCtrlMod");
                        SetChanged("DisplayHasCtrlMod");
                        SetChanged("HasShiftMod");
                        SetChanged("DisplayHasShiftMod");
                    }
                    break;
            }
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                if (isCommonPropertyEqual != value)
                {
                    isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        public void UpdateTooltip()
        {
            // This raises "TooltipName", not the name of TooltipHotKey.
            SetChanged("TooltipName");
        }
#endif

        #endregion ICommonProperty
        #region IError

#if false // repeat of GHotKeys.cs
        [Browsable(false)]
        public bool HasError
        {
            get { return hasError; }
        }

        /// <summary>
        /// If the object was last found invalid, it is validated again before it is written out.
        /// The persisted HasError then matches the current display values. The messages collected
        /// here are discarded.
        /// </summary>
        [OnSerializing]
        void OnSerializing(StreamingContext c)
        {
            if (hasError)
            {
                List<MessageData> compileErrors = new List<MessageData>();
                Validate("", ref compileErrors);
                compileErrors.Clear();
            }
        }

        /// <summary>
        /// The rule check is the same as in ValidateDisplays. The difference is that failures go
        /// into the caller's list and set hasError instead of errorText, and nothing is logged.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // While displays are initializing, this returns true without validating or touching
            // hasError.
            if (isInitializingDisplays)
            {
                return true;
            }

            WPFHelpers.Validation.HotKeysValidationRules rule = new WPFHelpers.Validation.HotKeysValidationRules(DisplayHasAltMod, DisplayHasShiftMod, DisplayHasCtrlMod);
            System.Windows.Controls.ValidationResult result = rule.Validate(DisplayHKKey, System.Threading.Thread.CurrentThread.CurrentCulture);

            if (result.IsValid)
            {
                HKKey = displayHKKey;
                HasAltMod = displayHasAltMod;
                HasCtrlMod = DisplayHasCtrlMod;
                HasShiftMod = displayHasShiftMod;
                hasError = false;
            }
            else
            {
                // The message is built from StringTable.GeneralValidation_Error with the rule's
                // error text, objectName and propertyName, in that order. The fileName parameter
                // here is the one passed in, not the field set by InitializeDisplays.
                errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, result.ErrorContent.ToString(), objectName, propertyName), fileName));
                hasError = true;
            }

            // The return value is the HasError state: false when the combination is valid, true
            // when a message was added.
            return HasError;
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing, so base.Dispose runs only
            // once.
            if (!disposed)
            {
                if (disposing)
                {
                    // hkKey is cleared only on an explicit Dispose. displayHKKey is cleared on
                    // both the Dispose and finalizer paths.
                    hkKey = null;
                }

                displayHKKey = null;
                base.Dispose(disposing);
                disposed = true;
            }
        }
#endif

        #endregion IError
    }
}
