/*
 * Declares the user32 and kernel32 calls that install, chain and remove a low-level keyboard hook.
 * GetModuleHandle supplies the module handle that SetWindowsHookEx takes. The delegate passed in
 * must stay referenced until UnhookWindowsHookEx, because the system keeps calling it.
 */
using System;
using System.Runtime.InteropServices;

namespace Kernel.Security
{
    /// <summary>
    /// The Windows calls of SecurityHandler's low-level keyboard hook (user32, kernel32).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// WH_KEYBOARD_LL: the low-level keyboard hook.
        /// </summary>
        public const int WH_KEYBOARD_LL = 13;

        public delegate IntPtr windowHookDelegate(int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Returns IntPtr.Zero on failure, and SetLastError lets Marshal.GetLastWin32Error report
        /// the reason.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, windowHookDelegate lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
