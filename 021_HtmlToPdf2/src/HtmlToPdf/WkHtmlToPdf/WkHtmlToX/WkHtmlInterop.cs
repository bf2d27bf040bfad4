/*
 * Declares the wkhtmltox entry points as P/Invoke calls, all cdecl and all passing strings as
 * UTF-8. The first call to any of them runs the static constructor. On Windows that constructor
 * creates a loader over the DLL held in the embedded zip; elsewhere Loader stays null and the
 * runtime's usual library search resolves the name wkhtmltox. The settings and converter handles
 * these calls return are passed back into the later calls, up to wkhtmltopdf_destroy_converter.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using App.Archives;
using App.NativeLoading;

namespace HtmlToPdf.WkHtmlToPdf.WkHtmlToX;

/// <summary>
/// The calls into wkhtmltopdf's C library (wkhtmltox). On Windows the library is first extracted
/// from the embedded archive and loaded, so the imports below find it loaded; on Linux they find
/// the stand-in libwkhtmltox.so beside the program.
/// </summary>
internal static class WkHtmlInterop
{
	private const string LibraryName = "wkhtmltox";

	/// <summary>
	/// Native code calls this delegate back. The delegate given to wkhtmltopdf_set_error_callback
	/// must therefore stay referenced from managed code for as long as the converter can call it;
	/// otherwise it can be collected while still in use.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void StringCallback(IntPtr converter, [MarshalAs(UnmanagedType.LPUTF8Str)] string text);

	private static readonly NativeLibraryLoader Loader;

	static WkHtmlInterop()
	{
		if (OperatingSystem.IsWindows())
		{
			Loader = NativeLibraryLoader.Create("wkhtmltox.dll", ReadLibrary);
		}
	}

	private static byte[] ReadLibrary()
	{
		using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HtmlPdfConsole.Assets.wkhtmltox.zip");
		using ZipArchive archive = new ZipArchive(stream);
		// The entry matches the process bitness: a 64-bit process gets x64/wkhtmltox.dll, a 32-bit
		// one x86/, because a DLL of the other bitness cannot load. The stream and archive are
		// disposed after the bytes are extracted.
		return archive.ExtractEntry(Environment.Is64BitProcess ? "x64/wkhtmltox.dll" : "x86/wkhtmltox.dll");
	}

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern int wkhtmltopdf_init(int useGraphics);

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern int wkhtmltopdf_deinit();

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr wkhtmltopdf_create_global_settings();

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr wkhtmltopdf_create_object_settings();

	[DllImport(LibraryName, EntryPoint = "wkhtmltopdf_set_global_setting", CallingConvention = CallingConvention.Cdecl)]
	public static extern int wkhtmltopdf_set_global_setting(IntPtr settings, [MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

	[DllImport(LibraryName, EntryPoint = "wkhtmltopdf_set_object_setting", CallingConvention = CallingConvention.Cdecl)]
	public static extern int wkhtmltopdf_set_object_setting(IntPtr settings, [MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr wkhtmltopdf_create_converter(IntPtr globalSettings);

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern void wkhtmltopdf_set_error_callback(IntPtr converter, StringCallback callback);

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern void wkhtmltopdf_add_object(IntPtr converter, IntPtr objectSettings, [MarshalAs(UnmanagedType.LPUTF8Str)] string data);

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern int wkhtmltopdf_convert(IntPtr converter);

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern CLong wkhtmltopdf_get_output(IntPtr converter, out IntPtr data);

	[DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
	public static extern void wkhtmltopdf_destroy_converter(IntPtr converter);
}
