/*
 * Holds a hotkey (a key name plus Alt, Ctrl and Shift flags) in two layers: the serialized
 * committed values behind HKKey and the Has*Mod properties, and edited display values in the mOld*
 * fields, which an editor binds to through the Display* properties. A hotkey can be built from a
 * WPF KeyEventArgs, which takes the key name and modifiers from the pressed key. Writing any
 * display property runs HotKeysValidationRules over all four display values together. Only a
 * passing combination is copied into the committed properties; a failing one keeps its error text
 * for IDataErrorInfo and logs it. InitializeDisplays must run after construction or
 * deserialization to seed the display fields, and Validate repeats the same check in batch form,
 * recording HasError, which OnSerializing re-checks before saving.
 */
namespace Graphics.Objects.Properties
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using Editors;
    using Kernel.Helpers;
    using Kernel.Messages;
    using WPFHelpers.Validation;

    /// <summary>
    /// this class contains hotkeys properties
    /// </summary>
    [DataContract(Name = "GHotKeys", Namespace = "Graphics.Objects.Properties")]
    public partial class GHotKeys : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, ITooltip
    {
        /// <summary>
        /// HotKey string
        /// </summary>
        [DataMember(Name = "HKKey")]
        private string mHotKeyString;

        /// <summary>
        /// HK Alt modifier
        /// </summary>
        [DataMember(Name = "HasAltMod")]
        private bool mHasAltModifier = false;

        /// <summary>
        /// HK Ctrl modifier
        /// </summary>
        [DataMember(Name = "HasCtrlMod")]
        private bool mHasCtrlModifier = false;

        /// <summary>
        /// HK Shift modifier
        /// </summary>
        [DataMember(Name = "HasShiftMod")]
        private bool mHasShiftModifier = false;

        /// <summary>
        /// Set only inside InitializeDisplays. While true, UpdateDisplayHotKeysValidation and
        /// Validate return early, and the Display setters raise no change notifications.
        /// </summary>
        private bool mInitializing;
        /// <summary>
        /// mOldHotKey and the three mOld*Modifier fields hold the display (edited) values. They are
        /// not data members, so after deserialization they keep their defaults until
        /// InitializeDisplays copies the committed values into them.
        /// </summary>
        private string mOldHotKey;
        private bool mOldHasShiftModifier = false;
        private bool mOldHasCtrlModifier = false;
        private bool mOldHasAltModifier = false;
        /// <summary>
        /// File name given to InitializeDisplays; it is appended to "HotKey_" to form the source of
        /// logged validation errors.
        /// </summary>
        private string mFile;
        /// <summary>
        /// Last error text from UpdateDisplayHotKeysValidation, or null once the display values
        /// pass. It is returned by Error and by the indexer for DisplayHKKey.
        /// </summary>
        private string mError = null;
        /// <summary>
        /// Starts true in both constructors and is exposed through IsCommonPropertyEqual.
        /// </summary>
        private bool mIsCommonPropertyEqual;

        /// <summary>
        /// Validation error state
        /// </summary>
        [DataMember(Name = "HasError")]
        private bool mHasPropertyError;

        /// <summary>
        /// Lets Dispose run its body only once.
        /// </summary>
        private bool mDisposed;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public GHotKeys()
        {
            mIsCommonPropertyEqual = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="e">key event args</param>
        public GHotKeys(KeyEventArgs e)
        {
            mIsCommonPropertyEqual = true;

            // For Alt combinations, WPF reports Key as Key.System and puts the real key in
            // SystemKey, so the name is taken from SystemKey in that case.
            if (e.Key == System.Windows.Input.Key.System)
            {
                mHotKeyString = e.SystemKey.ToString();
            }
            else
            {
                mHotKeyString = e.Key.ToString();
            }

            // PageDown is written as a literal because Key.PageDown shares its enum value with
            // Key.Next, so ToString may not yield "PageDown".
            if (e.Key == System.Windows.Input.Key.PageDown)
            {
                mHotKeyString = "PageDown";
            }
            else
            {
                // A fixed set of OEM key names is replaced by a one-character string, and any
                // other name keeps its enum name. These assignments go through the HKKey setter,
                // so they also sync mOldHotKey and call SetChanging and SetChanged.
                switch (HKKey)
                {
                    case "Oem3":
                        HKKey = "'";
                        break;
                    case "Oem5":
                        HKKey = "]";
                        break;
                    case "Oem6":
                        HKKey = "[";
                        break;
                    case "AbntC1":
                        HKKey = "/";
                        break;
                    case "OemPlus":
                        HKKey = "=";
                        break;
                    case "OemComma":
                        HKKey = ",";
                        break;
                    case "OemMinus":
                        HKKey = "-";
                        break;
                    case "OemPeriod":
                        HKKey = ".";
                        break;
                    case "OemQuotes":
                        HKKey = "~";
                        break;
                    case "OemQuestion":
                        HKKey = ";";
                        break;
                    case "OemOpenBrackets":
                        HKKey = "´";
                        break;
                }
            }

            // Each flag is found by masking Modifiers. For example, with Ctrl+Shift held,
            // Modifiers is Control|Shift, so Ctrl and Shift become true and Alt false. The fields
            // are written directly, so no notifications are raised.
            mHasAltModifier = (e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            mHasCtrlModifier = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            mHasShiftModifier = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }

        /// <summary>
        /// HasAltMod Automatic properties
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public bool HasAltMod
        {
            get
            {
                return mHasAltModifier;
            }
            set
            {
                // An equal value returns early, so no SetChanging or SetChanged is raised.
                if (mHasAltModifier == value)
                {
                    return;
                }
                // Outside undo/redo, SetChanging is called while the field still holds its old
                // value.
                if (!InUndoRedo)
                {
                    mOldHasAltModifier = mHasAltModifier;
                    SetChanging("HasAltMod");
                }
                mHasAltModifier = value;
                // The display copy follows the committed value, so DisplayHasAltMod reflects
                // changes made through HasAltMod, including those made during undo/redo.
                mOldHasAltModifier = mHasAltModifier;
                SetChanged("HasAltMod");
            }

        }

        /// <summary>
        /// DisplayHasAltMod Automatic Display HasAltMod
        /// </summary>
        public bool DisplayHasAltMod
        {
            get
            {
                return mOldHasAltModifier;
            }
            set
            {
                if (mOldHasAltModifier == value)
                {
                    return;
                }
                // The edited value is stored first, because validation reads all four display
                // values together. A valid combination is then pushed into the committed
                // properties.
                mOldHasAltModifier = value;

                UpdateDisplayHotKeysValidation();
                if (!mInitializing)
                {
                    SetChanged("DisplayHasAltMod");
                    // DisplayHKKey is notified too, since the indexer reports the combined error
                    // on that column even when a modifier caused it.
                    SetChanged("DisplayHKKey");
                }
            }

        }

        /// <summary>
        /// HasCtrlMod Automatic properties
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public bool HasCtrlMod
        {
            get
            {
                return mHasCtrlModifier;
            }
            set
            {
                if (mHasCtrlModifier == value)
                {
                    return;
                }
                if (!InUndoRedo)
                {
                    // Same pattern as HasAltMod: outside undo/redo, SetChanging runs before the
                    // change, and the display copy is then synced to the new value.
                    mOldHasCtrlModifier = mHasCtrlModifier;
                    SetChanging("HasCtrlMod");
                }
                mHasCtrlModifier = value;
                mOldHasCtrlModifier = mHasCtrlModifier;
                SetChanged("HasCtrlMod");
            }

        }

        /// <summary>
        /// DisplayHasCtrlMod Automatic Display HasCtrlMod
        /// </summary>
        public bool DisplayHasCtrlMod
        {
            get
            {
                return mOldHasCtrlModifier;
            }
            set
            {
                if (mOldHasCtrlModifier == value)
                {
                    return;
                }
                // Stores the edited flag, then validates the whole combination before notifying.
                mOldHasCtrlModifier = value;

                UpdateDisplayHotKeysValidation();
                if (!mInitializing)
                {
                    SetChanged("DisplayHasCtrlMod");
                    SetChanged("DisplayHKKey");
                }
            }

        }

        /// <summary>
        /// HasShiftMod Automatic properties
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public bool HasShiftMod
        {
            get
            {
                return mHasShiftModifier;
            }
            set
            {
                if (mHasShiftModifier == value)
                {
                    return;
                }
                if (!InUndoRedo)
                {
                    // Same pattern as HasAltMod, with the display copy synced after the change.
                    mOldHasShiftModifier = mHasShiftModifier;
                    SetChanging("HasShiftMod");
                }
                mHasShiftModifier = value;
                mOldHasShiftModifier = mHasShiftModifier;
                SetChanged("HasShiftMod");
            }
        }

        /// <summary>
        /// DisplayHasShiftMod Automatic Display HasShiftMod
        /// </summary>
        public bool DisplayHasShiftMod
        {
            get
            {
                return mOldHasShiftModifier;
            }
            set
            {
                if (mOldHasShiftModifier == value)
                {
                    return;
                }
                // Stores the edited flag, then validates the whole combination before notifying.
                mOldHasShiftModifier = value;

                UpdateDisplayHotKeysValidation();
                if (!mInitializing)
                {
                    SetChanged("DisplayHasShiftMod");
                    SetChanged("DisplayHKKey");
                }
            }
        }

        /// <summary>
        /// Gets or Sets the hotkey
        /// this value may be changed by error validations
        /// </summary>
        [Browsable(false)]
        [HideProperty]
        public string HKKey
        {
            get
            {
                return mHotKeyString;
            }
            set
            {
                // An equal key name returns early without notifications.
                if (mHotKeyString == value)
                {
                    return;
                }

                if (!InUndoRedo)
                {
                    mOldHotKey = mHotKeyString;
                    SetChanging("HKKey");
                }
                mHotKeyString = value;
                // Syncs the display copy, so DisplayHKKey shows the committed key after direct
                // writes and after undo/redo.
                mOldHotKey = mHotKeyString;
                SetChanged("HKKey");
            }
        }

        /// <summary>
        /// Gets or Sets the hotkey
        /// this value may remove validation errors
        /// and can't throw exception being the 
        /// viewmodel
        /// </summary>
        public string DisplayHKKey
        {
            get
            {
                return mOldHotKey;
            }
            set
            {
                if (mOldHotKey == value)
                {
                    return;
                }
                // Validation runs over this key together with the three displayed modifiers. If
                // the combination fails, HKKey keeps its previous committed value.
                mOldHotKey = value;
                UpdateDisplayHotKeysValidation();
                if (!mInitializing)
                {
                    SetChanged("DisplayHKKey");
                }
            }
        }

        /// <summary>
        /// Tooltip hotkey
        /// </summary>
        [Browsable(false)]
        public string TooltipHotKey
        {
            get
            {
                // Returns null when tooltips are switched off in project settings; otherwise it
                // returns the localized hotkey text.
                if (!ProjectSettingsHandler.ShowTooltip)
                    return null;

                return StringTable.PropertyGrid_HotKey;
            }
        }

        ///<summary>
        ///Updates all the HotKeys properties for displaying and 
        ///validate them
        ///</summary>
        private void UpdateDisplayHotKeysValidation()
        {
            // Skipped during InitializeDisplays, so copying the four values one at a time does not
            // validate a half-filled combination.
            if (mInitializing)
            {
                return;
            }

            //Error checking
            System.Windows.Controls.ValidationResult validationResult =
            new HotKeysValidationRules(DisplayHasAltMod,
                                       DisplayHasShiftMod,
                                       DisplayHasCtrlMod).Validate(DisplayHKKey,
                                       Thread.CurrentThread.CurrentCulture);
            // On failure the committed properties stay unchanged. The error text is kept for Error
            // and the indexer, and it is logged with the file name as its source.
            if (!validationResult.IsValid)
            {
                mError = validationResult.ErrorContent.ToString();
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(mError, "HotKey_" + mFile));
                return;
            }

            // On success the display values become the committed ones. Each setter only acts when
            // the value differs, so unchanged values raise no SetChanging.
            HKKey = mOldHotKey;
            HasAltMod = mOldHasAltModifier;
            HasCtrlMod = DisplayHasCtrlMod;
            HasShiftMod = mOldHasShiftModifier;

            mError = null;
        }

        /// <summary>
        /// Initializes display values
        /// </summary>
        /// <param name="file">file from which this object is initialized</param>
        public void InitializeDisplays(string file)
        {
            // With this flag set, each Display setter below only stores its value; validation and
            // notifications are skipped.
            mInitializing = true;

            mFile = file;
            // Committed values are copied to the display fields, so the editor starts from the
            // saved hotkey.
            DisplayHKKey = HKKey;
            DisplayHasAltMod = HasAltMod;
            DisplayHasCtrlMod = HasCtrlMod;
            DisplayHasShiftMod = HasShiftMod;

            // Cleared afterwards, so later edits validate normally. mError is not reset here.
            mInitializing = false;
        }
        /// <summary>
        /// Gets the error string for this Hotkey
        /// </summary>
        public string Error
        {
            get
            {
                return mError;
            }
        }


        /// <summary>
        /// Gets the error for a given column name
        /// (this is one of those wtf things that should be in WPF!)
        /// (this one if for any control column name)
        /// </summary>
        /// <param name="columnName">column name</param>
        /// <returns>Column error message</returns>
        public string this[string columnName]
        {
            get
            {
                // Only the DisplayHKKey column reports the error, so a bound editor shows it on
                // the key field for any invalid combination.
                if (columnName == "DisplayHKKey")
                {
                    return mError;
                }
                return null;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Clones the HotKey
        /// </summary>
        /// <returns>the clone</returns>
        public object Clone()
        {
            // Copies the four committed values through their setters. Because each setter syncs
            // its display copy, the clone's display values match them. mFile, mError and the error
            // flag are not copied.
            GHotKeys clone = new GHotKeys();
            clone.HKKey = HKKey;
            clone.HasAltMod = HasAltMod;
            clone.HasCtrlMod = HasCtrlMod;
            clone.HasShiftMod = HasShiftMod;
            return clone;
        }

        #endregion ICloneable Members

        #region IComparable Members

        /// <summary>
        /// Only equality carries meaning here. The result is 0 when the key name and all three
        /// modifiers match, and 1 otherwise, including for null or an object of another type.
        /// </summary>
        public int CompareTo(object obj)
        {
            GHotKeys hkOther = obj as GHotKeys;

            if (hkOther != null)
            {
                if (hkOther.HasAltMod == HasAltMod
                    && hkOther.HasCtrlMod == HasCtrlMod
                    && hkOther.HKKey == HKKey
                    && hkOther.HasShiftMod == HasShiftMod)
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

        #endregion IComparable Members

        /// <summary>
        /// Sets a value
        /// </summary>
        /// <param name="newValue">new value</param>
        /// <param name="propertyName">property name to set if any</param>
        public void SetValue(object newValue, string propertyName)
        {
            // Values that are not GHotKeys, including null, are ignored.
            GHotKeys newHotKeys = newValue as GHotKeys;

            if (newHotKeys != null)
            {
                // With no property name, every committed value and then every display value is
                // copied. A differing display value triggers validation, which may commit it
                // again. The explicit SetChanged calls notify every property, even those whose
                // values did not change.
                if (string.IsNullOrEmpty(propertyName))
                {
                    HKKey = newHotKeys.HKKey;
                    DisplayHKKey = newHotKeys.DisplayHKKey;
                    HasAltMod = newHotKeys.HasAltMod;
                    DisplayHasAltMod = newHotKeys.DisplayHasAltMod;
                    HasCtrlMod = newHotKeys.HasCtrlMod;
                    DisplayHasCtrlMod = newHotKeys.DisplayHasCtrlMod;
                    HasShiftMod = newHotKeys.HasShiftMod;
                    DisplayHasShiftMod = newHotKeys.DisplayHasShiftMod;

                    SetChanged("HKKey");
                    SetChanged("DisplayHKKey");
                    SetChanged("HasAltMod");
                    SetChanged("DisplayHasAltMod");
                    SetChanged("HasCtrlMod");
                    SetChanged("DisplayHasCtrlMod");
                    SetChanged("HasShiftMod");
                    SetChanged("DisplayHasShiftMod");
                    return;
                }

                // set all common properties

                if (propertyName == "HKKey")
                {
                    HKKey = newHotKeys.HKKey;
                    DisplayHKKey = newHotKeys.DisplayHKKey;
                    SetChanged("HKKey");
                    SetChanged("DisplayHKKey");
                    return;
                }

                if (propertyName == "HasShiftMod")
                {
                    HasShiftMod = newHotKeys.HasShiftMod;
                    DisplayHasShiftMod = newHotKeys.DisplayHasShiftMod;
                    SetChanged("HasShiftMod");
                    SetChanged("DisplayHasShiftMod");
                    return;
                }

                if (propertyName == "HasCtrlMod")
                {
                    HasCtrlMod = newHotKeys.HasCtrlMod;
                    DisplayHasCtrlMod = newHotKeys.DisplayHasCtrlMod;
                    SetChanged("HasCtrlMod");
                    SetChanged("DisplayHasCtrlMod");
                    return;
                }

                if (propertyName == "HasAltMod")
                {
                    HasAltMod = newHotKeys.HasAltMod;
                    DisplayHasAltMod = newHotKeys.DisplayHasAltMod;
                    SetChanged("HasAltMod");
                    SetChanged("DisplayHasAltMod");
                    return;
                }
            }
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return mIsCommonPropertyEqual;
            }
            set
            {
                // An equal value returns early; otherwise the new value is stored and a change
                // notification is raised.
                if (mIsCommonPropertyEqual == value)
                {
                    return;
                }
                mIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        #region ICommonProperty Members

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion ICommonProperty Members

        ///<summary>
        /// Gets the tooltip and notifies
        ///</summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        /// <summary>
        /// Gets a value that indicates whether the object has error.
        /// </summary>
        [Browsable(false)]
        public bool HasError => mHasPropertyError;

        #region Serialization

        /// <summary>
        /// This function will happen before serialization
        /// </summary>
        /// <param name="context">Streaming context</param>
        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            // If the last Validate found an error, validation is re-run before saving. If the
            // display values are now valid, they are committed and the flag is cleared before
            // HasError is written. The collected messages are discarded.
            if (mHasPropertyError)
            {
                System.Collections.Generic.List<MessageData> errors = new System.Collections.Generic.List<MessageData>();
                Validate("", ref errors, "", "", "", "");
                errors.Clear();
            }
        }

        #endregion Serialization

        #region IValidation Members

        /// <summary>
        /// Validate the HotKeys
        /// </summary>
        /// <param name="text">the hotkey text</param>
        /// <param name="errors">Validation errors (output)</param>
        /// <param name="propertyName">Name of this property</param>
        /// <param name="objectName">Name of the object being validated this property </param>
        /// <param name="fileName">file being validated</param>
        /// <param name="filePath">path of the file being validated</param>
        /// <returns>True while initializing, otherwise whether an error was found</returns>
        public bool Validate(string text,
                             ref System.Collections.Generic.List<MessageData> errors,
                             string propertyName = "",
                             string objectName = "",
                             string fileName = "",
                             string filePath = "")
        {
            //Values are not validated while initializing
            if (mInitializing)
            {
                return true;
            }

            // Checks the display values, not the committed ones, with the same rule as
            // UpdateDisplayHotKeysValidation.
            ValidationResult validationResult =
            new HotKeysValidationRules(DisplayHasAltMod,
                                       DisplayHasShiftMod,
                                       DisplayHasCtrlMod).Validate(DisplayHKKey,
                                       Thread.CurrentThread.CurrentCulture);

            if (!validationResult.IsValid)
            {
                // The message fills the localized GeneralValidation_Error format with the rule's
                // text, the object name and the property name, and is tagged with fileName.
                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, validationResult.ErrorContent.ToString(), objectName, propertyName), fileName));
                // The committed values stay unchanged, and mError is not updated here.
                mHasPropertyError = true;
            }
            else
            {
                // apply the displayed values
                HKKey = mOldHotKey;
                // Same commit step as UpdateDisplayHotKeysValidation; each setter acts only on a
                // changed value.
                HasAltMod = mOldHasAltModifier;
                HasCtrlMod = DisplayHasCtrlMod;
                HasShiftMod = mOldHasShiftModifier;

                mHasPropertyError = false;
            }

            // Returns true when the display values failed validation.
            return HasError;
        }

        #endregion IValidation Members

        #region IDisposable Members

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="disposing">Disposing from managed code or finalizer</param>
        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose call returns here without calling the base class again.
            if (mDisposed)
            {
                return;
            }

            if (disposing)
            {
                //Managed resources here

                //don't use get set, to avoid triggering errors
                mHotKeyString = null;
                // Both the committed and the display key strings are dropped; the modifier flags
                // are left as they are.
                mOldHotKey = null;
            }

            //Finally call base class
            base.Dispose(disposing);

            //Now it's disposed
            mDisposed = true;
        }
        #endregion IDisposable Members


    }
}
