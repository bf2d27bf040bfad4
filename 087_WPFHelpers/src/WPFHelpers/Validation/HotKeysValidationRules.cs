using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;

namespace WPFHelpers.Validation
{
    /// <summary>
    /// Class Validation Rules for Hots Keys.
    /// </summary>
    public class HotKeysValidationRules : ValidationRule
    {
        /// <summary>
        /// Flag to say if the PreeseKey has Alt.
        /// </summary>
        public bool HasAltMod;
        /// <summary>
        /// Flag to say if the PreeseKey has Shift.
        /// </summary>
        public bool HasShiftMod;
        /// <summary>
        /// Flag to say if the PreeseKey has Ctrl.
        /// </summary>
        public bool HasCtrlMod;

        /// <summary>
        /// List of HotKeyBinding.
        /// </summary>
        private readonly List<HotKeyBinding> ValidHotKeys = new List<HotKeyBinding>();
        /// <summary>
        /// Constructor of the HotKeysValidationRules.
        /// </summary>
        /// <param name="hasAltMod">Flag to say if the PreeseKey has Alt.</param>
        /// <param name="hasShiftMod">Flag to say if the PreeseKey has Shift.</param>
        /// <param name="hasCtrlMod">Flag to say if the PreeseKey has Ctrl.</param>
        public HotKeysValidationRules(bool hasAltMod, bool hasShiftMod, bool hasCtrlMod)
        {
            //Set the global flags
            HasAltMod = hasAltMod;

            // The modifier flags are fixed per rule instance, so each modifier combination needs
            // its own rule.
            HasShiftMod = hasShiftMod;

            HasCtrlMod = hasCtrlMod;

            //List of hotkeys to be considered on this validation
            AddValidKey(true, false, true, Key.Delete.ToString());
            // Ctrl+Escape is listed both with and without Shift, since the modifiers are compared
            // exactly.
            AddValidKey(false, true, true, Key.Escape.ToString());
            AddValidKey(false, false, true, Key.Escape.ToString());
            AddValidKey(true, false, false, Key.Space.ToString());

        }
        /// <summary>
        /// Method to add a new HotKeyBinding.
        /// </summary>
        /// <param name="hasAlt">Flag to say if the PreeseKey has Alt.</param>
        /// <param name="hasShift">Flag to say if the PreeseKey has Shift.</param>
        /// <param name="hasCtrl">Flag to say if the PreeseKey has Ctrl.</param>
        /// <param name="key">String representation of the key pressed.</param>
        private void AddValidKey(bool hasAlt, bool hasShift, bool hasCtrl, string key)
        {
            HotKeyBinding validHotKey = new HotKeyBinding();

            validHotKey.HasAltMod = hasAlt;
            validHotKey.HasShiftMod = hasShift;
            validHotKey.HasCtrlMod = hasCtrl;
            validHotKey.Key = key;

            ValidHotKeys.Add(validHotKey);
        }
        /// <summary>
        /// Method to Validate HotKey.
        /// </summary>
        /// <param name="value">String representation of the key pressed.</param>
        /// <param name="cultureInfo"></param>
        /// <returns>A new ValidationResult container it's value is equals to true if the value is valid, otherwise it will be false.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult valResult = null;
            // A key is rejected only when all three modifier flags equal an entry's flags and the
            // key name also matches; a partial match never rejects.
            foreach (var validHotKey in ValidHotKeys)
            {
                if (HasShiftMod != validHotKey.HasShiftMod)
                    continue;

                if (HasAltMod != validHotKey.HasAltMod)
                    continue;

                if (HasCtrlMod != validHotKey.HasCtrlMod)
                    continue;

                // Entries store Key enum names, as in "Delete", so the bound value must produce
                // that same name from ToString.
                if (value != null && value.ToString() == validHotKey.Key)
                {
                    valResult = new ValidationResult(false, StringTable.HotKey_Invalid);
                    break;
                }
            }
            // With no matching entry, including a null value, the key is accepted.
            return (valResult != null) ? valResult : new ValidationResult(true, null); ;
        }
    }
}
