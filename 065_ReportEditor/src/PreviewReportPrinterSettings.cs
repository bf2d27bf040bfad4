using System;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace ReportEditor{
    /// <summary>
    /// PrinterConfig is not serialized, so after loading only the byte buffers and structures carry
    /// the printer setup.
    /// </summary>
    [DataContract(Namespace="ReportEditor",Name="ReportPrinterSettings")]
    [Serializable()]
    public partial class ReportPrinterSettings{
        /// <sumary>
        /// printer settings
        /// </sumary>
        [NonSerialized]
        public PrinterSettings PrinterConfig;
        /// <sumary>
        /// lp devMode
        /// </sumary>
        [DataMember(Name = "lpDevMode", Order = 1)]
        private IntPtr lpDevMode;
        /// <sumary>
        /// lp devNames
        /// </sumary>
        [DataMember(Name = "lpDevNames", Order = 2)]
        private IntPtr lpDevNames;
        /// <sumary>
        /// hDev node
        /// </sumary>
        [DataMember(Name = "hDevMode", Order = 3)]
        private IntPtr hDevMode;
        /// <sumary>
        /// hDev names
        /// </sumary>
        [DataMember(Name = "hDevNames", Order = 4)]
        private IntPtr hDevNames;
        /// <sumary>
        /// dev names
        /// </sumary>
        [DataMember(Name = "devNames", Order = 5)]
        private DEVNAMES_TYPE devNames;
        /// <sumary>
        /// dev node
        /// </sumary>
        [DataMember(Name = "devMode", Order = 6)]
        public DEVMODE_TYPE devMode;
        [DataMember(Name = "buffer_devMode", Order = 7)]
        public byte[] buffer_devMode;
        [DataMember(Name = "buffer_devNames", Order = 8)]
        public byte[] buffer_devNames;
        [DataMember(Name = "idevMode", Order = 9)]
        private int idevMode;
        [DataMember(Name = "idevNames", Order = 10)]
        private int idevNames;
        /// <sumary>
        /// default constructor for ReportPrinterSettings class
        /// </sumary>
        public ReportPrinterSettings() {
            // Both structures start non-null because SetPrinterSettings marshals native data
            // straight into them.
            devNames = new DEVNAMES_TYPE();
            devMode = new DEVMODE_TYPE();
        }

        [OnDeserialized]
        private void set_default_values_for_deserialized_data_coming_from_previous_version(StreamingContext context) {
            // Older saved data may lack devMode, so a fresh one is created after deserializing to
            // keep later reads from seeing null.
            while (devMode == null) {
                devMode = new DEVMODE_TYPE();
            }
        }
        
        /// <sumary>
        /// set printer settings for ReportPrinterSettings class
        /// </sumary>
        /// <param name="settings"> printer settings</param>
        
        public void SetPrinterSettings(PrinterSettings settings)
        {
            // Both native structures are read and copied to byte buffers in one pass, so the
            // buffers and their lengths always describe the same printer setup.
            PrinterConfig = settings;
            if (devNames == null)
                devNames = new DEVNAMES_TYPE();
            if (devMode == null)
                devMode = new DEVMODE_TYPE();
            hDevNames = PrinterConfig.GetHdevnames();
            lpDevNames = GlobalLock(hDevNames);
            // The DEVNAMES copy length is the size of the native global block, so all of the
            // names it holds are kept, whatever their length.
            idevNames = (int)GlobalSize(hDevNames).ToUInt64();
            buffer_devNames = new byte[idevNames];
            Marshal.Copy(lpDevNames, buffer_devNames, 0, idevNames);
            byte[] paddedDevNames = new byte[Math.Max(idevNames, Marshal.SizeOf(devNames))];
            Array.Copy(buffer_devNames, paddedDevNames, idevNames);
            GCHandle pinDevNames = GCHandle.Alloc(paddedDevNames, GCHandleType.Pinned);
            try {
                Marshal.PtrToStructure(pinDevNames.AddrOfPinnedObject(), devNames);
            } finally {
                pinDevNames.Free();
            }
            // Each handle from GetHdevnames and GetHdevmode is a fresh global block owned by this
            // method, so it is unlocked and freed here once its bytes are copied; the pointer
            // fields hold stale addresses afterwards.
            GlobalUnlock(lpDevNames);
            GlobalFree(hDevNames);
            hDevMode = PrinterConfig.GetHdevmode();
            lpDevMode = GlobalLock(hDevMode);
            Marshal.PtrToStructure(lpDevMode, devMode);
            // The saved DEVMODE length is the fixed part plus the driver-private bytes that follow
            // it, so a 220-byte dmSize with 1000 bytes of dmDriverExtra copies 1220 bytes; copying
            // only dmSize would drop the driver's own settings.
            idevMode = devMode.dmSize + devMode.dmDriverExtra;
            buffer_devMode = new byte[idevMode];
            Marshal.Copy(lpDevMode,buffer_devMode,0,idevMode);
            GlobalUnlock(lpDevMode);
            GlobalFree(hDevMode);
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll",EntryPoint="GlobalAlloc")]
		public static extern IntPtr GlobalAlloc(int wFlags,int dwBytes);

        /// <sumary>
		/// unlock global variant
		/// </sumary>
		/// <param name="hMem">the ponter</param>
		/// <returns>true if successful, false otherwise</returns>
		
        [DllImport("kernel32.dll")]
		public static extern bool GlobalUnlock(IntPtr hMem);
        /// <sumary>
		/// free global memory
		/// </sumary>
		/// <param name="hMem">the ponter</param>
		/// <returns>zero if successful, the handle otherwise</returns>
		
        [DllImport("kernel32.dll")]
		public static extern IntPtr GlobalFree(IntPtr hMem);
        /// <sumary>
		/// lock global memory
		/// </sumary>
		/// <param name="hMem">the ponter</param>
		/// <returns>pointer to the first byte of the memory block, zero otherwise</returns>
		
        [DllImport("kernel32.dll")]
		public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
		private static extern UIntPtr GlobalSize(IntPtr hMem);

    }

    /// <summary>
    /// Sequential Unicode layout with Pack 4 lets Marshal.PtrToStructure fill this class directly
    /// from the native DEVNAMES block.
    /// </summary>
    [DataContract(Namespace = "ReportEditor", Name = "DEVNAMES_TYPE")]
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
    public class DEVNAMES_TYPE{
    

        /// <sumary>
        /// windows driver offset
        /// </sumary>
        public short wDriverOffset;
        /// <sumary>
        /// windows device offset
        /// </sumary>
        public short wDeviceOffset;
        /// <sumary>
        /// windows output offset
        /// </sumary>
        public short wOutputOffset;
       /// <sumary>
       /// windows default
       /// </sumary>
        public short wDefault;
       /// <sumary>
       /// extras
       /// </sumary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public string extra;

        /// <summary>
        /// All offsets start at zero and extra starts null until native data is copied in.
        /// </summary>
        public DEVNAMES_TYPE() {
            wDriverOffset = 0;
            wDeviceOffset = 0;
            wOutputOffset = 0;
            wDefault = 0;
            extra = null;
        }


    }

}
