using System;

namespace HtmlToPdf.WkHtmlToPdf.WkHtmlToX;

/// <summary>
/// One use of wkhtmltopdf's library: it is initialised on Create with a global and an object
/// settings block to fill, and deinitialised on Dispose. The converter, once created, owns both
/// blocks and is destroyed on Dispose.
/// </summary>
internal sealed class WkHtmlToPdfContext : IDisposable
{
	private WkHtmlToPdfContext(IntPtr globalSettingsPointer, IntPtr objectSettingsPointer)
	{
		GlobalSettingsPointer = globalSettingsPointer;
		ObjectSettingsPointer = objectSettingsPointer;
	}

	public IntPtr GlobalSettingsPointer { get; }

	public IntPtr ObjectSettingsPointer { get; }

	public IntPtr ConverterPointer { get; private set; }

	public static WkHtmlToPdfContext Create()
	{
		WkHtmlInterop.wkhtmltopdf_init(0);
		return new WkHtmlToPdfContext(WkHtmlInterop.wkhtmltopdf_create_global_settings(), WkHtmlInterop.wkhtmltopdf_create_object_settings());
	}

	public IntPtr CreateConverter()
	{
		ConverterPointer = WkHtmlInterop.wkhtmltopdf_create_converter(GlobalSettingsPointer);
		return ConverterPointer;
	}

	public void Dispose()
	{
		if (ConverterPointer != IntPtr.Zero)
		{
			WkHtmlInterop.wkhtmltopdf_destroy_converter(ConverterPointer);
			ConverterPointer = IntPtr.Zero;
		}
		WkHtmlInterop.wkhtmltopdf_deinit();
	}
}
