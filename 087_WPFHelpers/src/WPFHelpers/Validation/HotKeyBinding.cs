namespace WPFHelpers.Validation
{
    /// <summary>
    /// One key with its modifiers, as HotKeysValidationRules lists them.
    /// </summary>
    public class HotKeyBinding
    {
        public bool HasAltMod;

        public bool HasShiftMod;

        public bool HasCtrlMod;

        public string Key;
    }
}
