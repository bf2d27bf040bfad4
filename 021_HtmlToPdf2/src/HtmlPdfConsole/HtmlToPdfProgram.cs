/*
 * Reads a base64-encoded JSON request from standard input, turns it into a ConversionSource, and
 * renders its Html through a wkhtmltopdf context. Its global and object settings are applied to
 * that context first. On failure, the exception message goes base64-encoded to standard error.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using HtmlToPdf.WkHtmlToPdf;
using HtmlToPdf.WkHtmlToPdf.WkHtmlToX;
using System.Text;
using System.Collections.Generic;

namespace HtmlPdfConsole;

internal static class HtmlToPdfProgram
{
	/// <summary>
	/// Exit code is 0 on success; any exception becomes -1 after its message is written.
	/// </summary>
	private static int Main()
	{
		int num;
		try
		{
			Run();
			return 0;
		}
		catch (Exception e)
		{
			WriteError(e);
			num = -1;
		}
		return num;
	}

	private static void WriteError(Exception exception)
	{
		using (Stream stream = Console.OpenStandardError())
		{
			using StreamWriter streamWriter = new StreamWriter(stream);
			// Standard error carries base64 of the message's UTF-8 bytes, not plain text.
			streamWriter.WriteBase64(exception.Message);
		}
	}

	private static void Run()
	{
		ConvertToPdf(ReadSource());
	}

	private static ConversionSource ReadSource()
	{
		using Stream stream = Console.OpenStandardInput();
		using StreamReader streamReader = new StreamReader(stream);
		return Deserialize<ConversionSource>(streamReader.ReadToEnd());
	}

	/// <summary>
	/// Invalid base64 throws a FormatException, which ends in Main's catch.
	/// </summary>
	private static T Deserialize<T>(string base64)
	{
		using MemoryStream stream = new MemoryStream(Convert.FromBase64String(base64));
		return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
	}

	private static void ConvertToPdf(ConversionSource source)
	{
		using WkHtmlToPdfContext wkHtmlToPdfContext = WkHtmlToPdfContext.Create();
		// All settings are copied into the context before the conversion call, so they take
		// effect.
		foreach (KeyValuePair<string, string> item in source.GlobalSettings)
		{
			WkHtmlInterop.wkhtmltopdf_set_global_setting(wkHtmlToPdfContext.GlobalSettingsPointer, item.Key, item.Value);
		}
		foreach (KeyValuePair<string, string> item2 in source.ObjectSettings)
		{
			WkHtmlInterop.wkhtmltopdf_set_object_setting(wkHtmlToPdfContext.ObjectSettingsPointer, item2.Key, item2.Value);
		}
		WkHtmlToPdfHelper.Convert(wkHtmlToPdfContext, source.Html);
	}

	private static void WriteBase64(this TextWriter writer, string text)
	{
		writer.Write(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
	}
}
