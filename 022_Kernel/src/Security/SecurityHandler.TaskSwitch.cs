using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Kernel.Security
{
    public abstract partial class SecurityHandler
    {
        /// <summary>
        /// Allows or blocks switching away from the program. Blocking installs the low-level
        /// keyboard hook (windowsHookDelegate), which swallows the task-switch keys; allowing
        /// removes it. Windows only: elsewhere there is nothing to hook.
        /// </summary>
        /// <param name="enable">true to allow task switching, false to block it</param>
        public static void EnableTaskSwitch(bool enable)
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return;

            if (enable)
            {
                if (windowsHookHandle != IntPtr.Zero)
                {
                    NativeMethods.UnhookWindowsHookEx(windowsHookHandle);
                    windowsHookHandle = IntPtr.Zero;
                }
                return;
            }

            if (windowsHookHandle == IntPtr.Zero)
            {
                using (ProcessModule module = Process.GetCurrentProcess().MainModule)
                {
                    windowsHookHandle = NativeMethods.SetWindowsHookEx(NativeMethods.WH_KEYBOARD_LL, windowsHookDeleg, NativeMethods.GetModuleHandle(module.ModuleName), 0);
                }
            }
        }
    }
}
