/*
 * Wraps the Win32 keyboard-layout functions of user32.dll so a caller can capture the current
 * thread's layout or load one for a culture, then switch to it later. Both factories only store a
 * handle, which Activate hands back to Windows.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;


namespace Graphics
{
    public class KeyboardLayout
    {
        private readonly uint iHandle;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true, ThrowOnUnmappableChar = false)]
        private static extern uint LoadKeyboardLayout(System.Text.StringBuilder pwszKLID, uint Flags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true, ThrowOnUnmappableChar = false)]
        private static extern uint GetKeyboardLayout(uint idThread);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true, ThrowOnUnmappableChar = false)]
        private static extern uint ActivateKeyboardLayout(uint HKL, uint uFlags);

        private KeyboardLayout(System.Globalization.CultureInfo cultureInfo)
        {
            // The layout identifier is the culture's LCID as eight lowercase hex digits, e.g. LCID
            // 1033 gives "00000409".
            System.Text.StringBuilder languageID = new
            System.Text.StringBuilder(cultureInfo.LCID.ToString("x8"));

            // Flag 1 (KLF_ACTIVATE) also makes the loaded layout active at once.
            iHandle = LoadKeyboardLayout(languageID, 1);
        }

        private KeyboardLayout(uint hkl)
        {
            iHandle = hkl;
        }

        public uint Handle
        {
            get
            {
                return iHandle;
            }
        }

        public static KeyboardLayout GetCurrent()
        {
            // Thread id 0 means the calling thread.
            return new KeyboardLayout(GetKeyboardLayout(0));
        }

        public static KeyboardLayout Load(System.Globalization.CultureInfo culture)
        {
            return new KeyboardLayout(culture);
        }

        public void Activate()
        {
            // 0x100 is KLF_SETFORPROCESS, applying the layout to the whole process.
            ActivateKeyboardLayout(iHandle, 0x00000100);
        }
    }
}
