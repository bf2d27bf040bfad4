using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using HtmlPdfErrors;

namespace HtmlToPdf.WkHtmlToPdf.WkHtmlToX;

internal static class WkHtmlToPdfHelper
{
	/// <summary>
	/// Converts the HTML with the settings already set on the context. The PDF goes to the file
	/// that the global setting "out" names; without it the library keeps the PDF, and it is
	/// written to standard output. A failed conversion throws with the library's error texts.
	/// </summary>
	public static void Convert(WkHtmlToPdfContext context, string html)
	{
		IntPtr converter = context.CreateConverter();
		List<string> errors = new List<string>();
		WkHtmlInterop.StringCallback onError = (_, text) => errors.Add(text);
		WkHtmlInterop.wkhtmltopdf_set_error_callback(converter, onError);
		WkHtmlInterop.wkhtmltopdf_add_object(converter, context.ObjectSettingsPointer, html);
		bool converted = WkHtmlInterop.wkhtmltopdf_convert(converter) != 0;
		GC.KeepAlive(onError);
		if (!converted)
		{
			throw new ConverterException(string.Join(Environment.NewLine, errors));
		}
		WriteOutput(converter);
	}

	private static void WriteOutput(IntPtr converter)
	{
		long length = WkHtmlInterop.wkhtmltopdf_get_output(converter, out IntPtr data).Value;
		if (length == 0)
		{
			return;
		}
		byte[] pdf = new byte[length];
		Marshal.Copy(data, pdf, 0, pdf.Length);
		using Stream stream = Console.OpenStandardOutput();
		stream.Write(pdf, 0, pdf.Length);
	}
}
