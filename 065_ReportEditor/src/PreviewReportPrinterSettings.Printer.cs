using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace ReportEditor
{
    public partial class ReportPrinterSettings
    {
        /// <summary>
        /// Gives the settings the printer and page the document keeps (the DEVNAMES and DEVMODE blocks
        /// SetPrinterSettings copied), and reads the DEVMODE back into devMode. Without kept blocks the
        /// settings stay as given (the default printer).
        /// </summary>
        public void GetPrinterSettings(ref PrinterSettings settings)
        {
            if (settings == null)
                settings = new PrinterSettings();
            if (buffer_devNames != null && buffer_devNames.Length > 0)
            {
                IntPtr hDevNames = CopyToGlobal(buffer_devNames);
                settings.SetHdevnames(hDevNames);
                GlobalFree(hDevNames);
            }
            if (buffer_devMode != null && buffer_devMode.Length > 0)
            {
                IntPtr hDevMode = CopyToGlobal(buffer_devMode);
                settings.SetHdevmode(hDevMode);
                IntPtr pointer = GlobalLock(hDevMode);
                if (devMode == null)
                    devMode = new DEVMODE_TYPE();
                Marshal.PtrToStructure(pointer, devMode);
                GlobalUnlock(hDevMode);
                GlobalFree(hDevMode);
            }
            PrinterConfig = settings;
        }

        /// <summary>
        /// A movable global block holding the bytes; SetHdevmode and SetHdevnames copy from it, and the
        /// caller frees it.
        /// </summary>
        private static IntPtr CopyToGlobal(byte[] bytes)
        {
            IntPtr handle = GlobalAlloc(0x0002, bytes.Length);
            IntPtr pointer = GlobalLock(handle);
            Marshal.Copy(bytes, 0, pointer, bytes.Length);
            GlobalUnlock(handle);
            return handle;
        }
    }
}
