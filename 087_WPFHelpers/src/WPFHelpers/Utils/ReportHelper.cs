using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace WPFHelpers.Utils
{
public static partial class ReportHelper
{
	/// <summary>
	/// Constants in use with the printing dialog and the GDI library
	/// </summary>
	public class PrintFlag
	{
		/// <summary>All pages</summary>
		public const int PD_ALLPAGES = 0;
		/// <summary>Selection</summary>
		public const int PD_SELECTION = 1;
		/// <summary>Pages</summary>
		public const int PD_PAGENUMS = 2;
		/// <summary>Disables the Selection radio button</summary>
		public const int PD_NOSELECTION = 4;
		/// <summary>Disables the Pages radio button and Pages edit-control</summary>
		public const int PD_NOPAGENUMS = 8;
		/// <summary>Print Collate</summary>
		public const int PD_COLLATE = 16;
		/// <summary>Print to File</summary>
		public const int PD_PRINTTOFILE = 32;
		/// <summary>Print SetUp</summary>
		public const int PD_PRINTSETUP = 64;
		/// <summary>No Warning</summary>
		public const int PD_NOWARNING = 128;
		/// <summary>Return Device Context</summary>
		public const int PD_RETURNDC = 256;
		/// <summary>Return Information Context</summary>
		public const int PD_RETURNIC = 512;
		/// <summary>Return Default</summary>
		public const int PD_RETURNDEFAULT = 1024;
		/// <summary>Show Help</summary>
		public const int PD_SHOWHELP = 2048;
		/// <summary>Enable Print Hook</summary>
		public const int PD_ENABLEPRINTHOOK = 4096;
		/// <summary>Enable Setup Hook</summary>
		public const int PD_ENABLESETUPHOOK = 8192;
		/// <summary>Enable Print Template</summary>
		public const int PD_ENABLEPRINTTEMPLATE = 16384;
		/// <summary>Enable Setup Template</summary>
		public const int PD_ENABLESETUPTEMPLATE = 32768;
		/// <summary>Enable Print Template Handle</summary>
		public const int PD_ENABLEPRINTTEMPLATEHANDLE = 65536;
		/// <summary>Enable Setup Template Handle</summary>
		public const int PD_ENABLESETUPTEMPLATEHANDLE = 131072;
		/// <summary>Use the copies of the device mode</summary>
		public const int PD_USEDEVMODECOPIES = 262144;
		/// <summary>Use the copies and collation of the device mode</summary>
		public const int PD_USEDEVMODECOPIESANDCOLLATE = 262144;
		/// <summary>Disables the Print to File check box</summary>
		public const int PD_DISABLEPRINTTOFILE = 524288;
		/// <summary>Hides the Print to File check box</summary>
		public const int PD_HIDEPRINTTOFILE = 1048576;
		/// <summary>Do not show the network button</summary>
		public const int PD_NONETWORKBUTTON = 2097152;
	}

	/// <summary>
	/// The Printing Dialog structure
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
	public struct PRINTDLG
	{
		/// <summary>Structure size</summary>
		public int lStructSize;
		/// <summary>HWND handle to the parent window</summary>
		public nint hwndOwner;
		/// <summary>HANDLE to a global memory block that contains a DEVMODE structure</summary>
		public nint hDevMode;
		/// <summary>HANDLE to a global memory block that contains a DEVNAMES structure</summary>
		public nint hDevNames;
		/// <summary>pd.hDC, retrieves a Device Context for the printer represented by the DEVMODE and DDNAMES structures</summary>
		public nint hDC;
		/// <summary>Various PRINTDLG flags (PrintFlag class)</summary>
		public int Flags;
		/// <summary>Starting page number that the user specifies</summary>
		public ushort nFromPage;
		/// <summary>Ending page number that the user specifies</summary>
		public ushort nToPage;
		/// <summary>Minimum page</summary>
		public ushort nMinPage;
		/// <summary>Maximum page</summary>
		public ushort nMaxPage;
		/// <summary>Number of copies that the user specifies</summary>
		public ushort nCopies;
		/// <summary>HMODULE handle to the application that contains hook </summary>
		public nint hInstance;//HMODULE handle of the application that contains the hook function identified by the lpfnPrintHook member.
		/// <summary>Specifies a pointer-sized, application-defined value that the system passes to the hook when it processes the WM_INITDIALOG message </summary>
		public nint lCustData;
		/// <summary>Points to a PRINTHOOKPROC hook procedure that can process messages intended for the dialog box.</summary>
		public PrintHookProc? lpfnPrintHook;
		/// <summary>(ref required) Points to a SETUPHOOKPROC hook procedure that can process messages intended for the Print Setup dialog box for the PrintDlg.</summary>
		public nint lpfnSetupHook;
		/// <summary>Points to a null-terminated string that names the dialog template resource in the module identified by the hInstance member. </summary>
		public string? lpPrintTemplateName;
		/// <summary>Pointer to a null-terminated string that names the dialog template name</summary>
		public string? lpSetupTemplateName;
		/// <summary>Handle to a memory object that contains a dialog box template</summary>
		public nint hPrintTemplate;//handle to a memory object containing a dialog box template.
		/// <summary>Handle to a memory object that contains a dialog box template</summary>
		public nint hSetupTemplate;
	}

	/// <summary>
	///  Specifies information about the environment of a particular, installed printer.
	///  This structure is an in/out parameter for the ExtDeviceMode function
	///  or the device-mode function for a DDI printer driver.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
	public class DevMode
	{
		/// <summary>
		/// The name of the device this driver supports; for example, "PCL/HP LaserJet" in the case of PCL/HP LaserJet.
		/// This string is unique among device drivers.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		internal string DeviceName;

		/// <summary>
		/// Every field after DeviceName has to keep its order and width, because Pack = 1 maps them
		/// byte for byte onto the native layout.
		/// </summary>
		internal short SpecVersion;

		internal short DriverVersion;

		/// <summary>
		/// Size is the number of bytes in this fixed part; DriverExtra counts the driver-private
		/// bytes that follow it.
		/// </summary>
		internal short Size;

		internal short DriverExtra;

		/// <summary>
		/// Fields is a bit mask saying which of the members below actually hold values.
		/// </summary>
		internal int Fields;

		/// <summary>
		/// Orientation through Collate share the native block used for printer settings.
		/// </summary>
		internal short Orientation;

		internal short PaperSize;

		internal short PaperLength;

		internal short PaperWidth;

		internal short Scale;

		/// <summary>
		/// Copies and Collate here are the values the PD_USEDEVMODECOPIES flags refer to.
		/// </summary>
		internal short Copies;

		internal short DefaultSource;

		internal short PrintQuality;

		internal short Color;

		internal short Duplex;

		/// <summary>
		/// Combined with PrintQuality, this gives the printer resolution.
		/// </summary>
		internal short YResolution;

		internal short TTOption;

		internal short Collate;

		/// <summary>
		/// FormName is held inline as 32 characters, just as DeviceName is.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		internal string FormName;

		/// <summary>
		/// LogPixels through DisplayFlags describe display devices and are not used by printers.
		/// </summary>
		internal ushort LogPixels;

		/// <summary>
		/// From here on the widths are 32 bits, so a change in type would shift every later offset.
		/// </summary>
		internal uint BitsPerPel;

		internal uint PelsWidth;

		internal uint PelsHeight;

		internal uint DisplayFlags;

		/// <summary>
		/// Specifies the rate at which the display is refreshed, in cycles per second (Hz). 
		/// A printer driver should set this member to zero. 
		/// Use the EnumDisplaySettings function to retrieve display refresh rates.
		/// </summary>
		internal uint DisplayFrequency;

		/// <summary>
		/// The ICM and media fields come after the display frequency in the native layout.
		/// </summary>
		internal uint ICMMethod;

		internal uint ICMIntent;

		internal uint MediaType;

		internal uint DitherType;

		/// <summary>
		/// The reserved fields must stay, because they hold space so the panning fields land at the
		/// right offsets.
		/// </summary>
		internal uint Reserved1;

		internal uint Reserved2;

		/// <summary>
		/// Panning fields end the structure; anything appended after them would change Size.
		/// </summary>
		internal uint PanningWidth;

		internal uint PanningHeight;
	}

	/// <summary>
	/// The structure specifies offsets within the structure to the driver, printer, and output-port
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DevNames
	{
		/// <summary>Driver name offset</summary>
		public short wDriverOffset;
		/// <summary>Device name offset</summary>
		public short wDeviceOffset;
		/// <summary>Port name offset</summary>
		public short wOutputOffset;
		/// <summary>Default flag</summary>
		public short wDefault;
	}

	/// <summary>
	/// A window rectangle
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
	private struct WindowRect
	{
		/// <summary>Left edge</summary>
		public int Left;
		/// <summary>Top edge</summary>
		public int Top;
		/// <summary>Right edge</summary>
		public int Right;
		/// <summary>Bottom edge</summary>
		public int Bottom;

		/// <summary>
		/// Gets the width
		/// </summary>
		public int Width => Right - Left;

		/// <summary>
		/// Gets the height
		/// </summary>
		public int Height => Bottom - Top;
	}

	/// <summary>
	/// A point in window coordinates
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
	private struct NativePoint
	{
		/// <summary>
		/// The X coordinate
		/// </summary>
		public int X;
		/// <summary>
		/// The Y coordinate
		/// </summary>
		public int Y;
	}

	/// <summary>
	/// Gets the device caps
	/// </summary>
	/// <param name="hdc"></param>
	/// <param name="nIndex"></param>
	/// <returns></returns>
	[DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
	public static extern int GetDeviceCaps(
		nint hdc, // handle to DC
		int nIndex); // index of capability

	/// <summary>
	/// WM User Flag
	/// </summary>
	public const int WM_USER = 0x0400;
	/// <summary>
	/// EM_SETTARGETDEVICE
	/// </summary>
	public const int EM_SETTARGETDEVICE = WM_USER + 72;

	/// <summary>
	/// the logical pixels/inch in X
	/// </summary>
	public const int WU_LOGPIXELSX = 88;

	/// <summary>
	/// The physical Page OffsetX 
	/// </summary>
	public const int PHYSICALOFFSETX = 112;

	/// <summary>
	/// Sends a message
	/// </summary>
	/// <param name="hWnd"></param>
	/// <param name="msg"></param>
	/// <param name="wParam"></param>
	/// <param name="lParam"></param>
	/// <returns></returns>
	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	public static extern int SendMessage(
		nint hWnd,       // handle to destination window 
		int msg,        // message 
		int wParam,     // first message parameter 
		int lParam      // second message parameter
		);

	/// <summary>
	/// Alters the parent window of a child window.
	/// </summary>
	/// <param name="hWndChild"></param>
	/// <param name="hWndNewParent"></param>
	/// <returns></returns>
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern nint SetParent(nint hWndChild, nint hWndNewParent);

	/// <summary>
	/// Gets dialog item
	/// </summary>
	/// <param name="hDlg"></param>
	/// <param name="nIDDlgItem"></param>
	/// <returns></returns>
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern nint GetDlgItem(nint hDlg, int nIDDlgItem);

	/// <summary>
	/// Gets window rect
	/// </summary>
	/// <param name="hWnd"></param>
	/// <param name="lpRect"></param>
	/// <returns></returns>
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern bool GetWindowRect(nint hWnd, ref WindowRect lpRect);

	/// <summary>
	/// Screen to client
	/// </summary>
	/// <param name="hWnd"></param>
	/// <param name="lpPoint"></param>
	/// <returns></returns>
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern bool ScreenToClient(nint hWnd, ref NativePoint lpPoint);

	/// <summary>
	/// Sets the window pos
	/// </summary>
	/// <param name="hWnd"></param>
	/// <param name="hWndInsertAfter"></param>
	/// <param name="X"></param>
	/// <param name="Y"></param>
	/// <param name="cx"></param>
	/// <param name="cy"></param>
	/// <param name="uFlags"></param>
	/// <returns></returns>
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

	/// <summary>
	/// GlobalLock turns an hDevMode or hDevNames handle into a pointer; every lock needs a matching
	/// GlobalUnlock.
	/// </summary>
	[SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
	[DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
	public static extern nint GlobalLock(nint hMem);

	/// <summary>
	/// Unlocking decrements the lock count; the pointer from GlobalLock must not be used after this
	/// call.
	/// </summary>
	[SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
	[DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
	public static extern bool GlobalUnlock(nint hMem);

	/// <summary>
	/// Prints
	/// </summary>
	/// <param name="pdlg"></param>
	/// <returns></returns>
	[DllImport("comdlg32.dll", CharSet = CharSet.Auto)]
	public static extern bool PrintDlg(ref PRINTDLG pdlg);

	/// <summary>
	/// Commons the dialog extended error
	/// </summary>
	/// <returns></returns>
	[DllImport("comdlg32.dll", CharSet = CharSet.Auto)]
	private static extern int CommDlgExtendedError();
}
}
