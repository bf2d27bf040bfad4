/*
 * Runs the built HtmlPdfConsole.dll with dotnet and feeds it a Base64-encoded JSON conversion
 * source on standard input. It checks the exit code, the PDF bytes on standard output and the
 * Base64 text on standard error. The pdftotext and pdfinfo tools, which must be on the path, read
 * the PDFs back as text and page information. Failures are expected to give exit code -1, no
 * output and a Base64-encoded error message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace HtmlToPdf.Tests;

/// <summary>
/// Runs the built HtmlPdfConsole program (dotnet HtmlPdfConsole.dll) with a Base64 JSON
/// ConversionSource on standard input, as the library's callers run it.
/// </summary>
public class HtmlPdfConsoleTests
{
	private const string Page = "<html><head><title>Boiler report</title></head><body><h1>Boiler report</h1>"
		+ "<table border=\"1\"><tr><th>Tag</th><th>Value</th></tr><tr><td>Pump1</td><td>42.5</td></tr></table></body></html>";

	[Fact]
	public void HtmlPageWithTableBecomesPdfWithTheGivenSettings()
	{
		(int exitCode, byte[] output, string error) = Run(Source(Page, "{\"Key\":\"orientation\",\"Value\":\"Landscape\"}", "{\"Key\":\"web.defaultEncoding\",\"Value\":\"utf-8\"}"));

		Assert.True(exitCode == 0, error);
		string pdf = WriteTemp(output);
		string text = Tool("pdftotext", $"\"{pdf}\" -");
		Assert.Contains("Boiler report", text);
		Assert.Contains("Pump1", text);
		Assert.Contains("42.5", text);
		// pdfinfo's page-size line shows that the landscape setting took effect.
		Assert.Contains("842 x 595", Tool("pdfinfo", $"\"{pdf}\""));
	}

	[Fact]
	public void OutSettingWritesThePdfToThatFile()
	{
		string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

		(int exitCode, byte[] output, string error) = Run(Source(Page, $"{{\"Key\":\"out\",\"Value\":\"{pdf}\"}}", ""));

		Assert.True(exitCode == 0, error);
		// With "out" set, the PDF goes to the file and nothing is written to standard output.
		Assert.Empty(output);
		Assert.Contains("Pump1", Tool("pdftotext", $"\"{pdf}\" -"));
	}

	[Fact]
	public void InputThatIsNotBase64GivesErrorOnStandardErrorAndMinusOne()
	{
		(int exitCode, byte[] output, string error) = Run("this is not Base64!");

		// Exit code -1 may be reported as 255. Casting to sbyte maps 255 back to -1, so the check
		// holds either way.
		Assert.Equal(-1, (sbyte)exitCode);
		Assert.Empty(output);
		// Standard error is itself Base64, so it is decoded before the .NET "Base-64" format-error
		// text is searched for.
		Assert.Contains("Base-64", Encoding.UTF8.GetString(Convert.FromBase64String(error)));
	}

	[Fact]
	public void FailedConversionGivesWkHtmlToPdfErrorAndMinusOne()
	{
		string missing = "file://" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
		// Html is null and the page is a file URL that does not exist, so the conversion fails
		// when loading the page.
		string source = "{\"Html\":null,\"GlobalSettings\":[],\"ObjectSettings\":[{\"Key\":\"page\",\"Value\":\"" + missing + "\"}]}";

		(int exitCode, byte[] output, string error) = Run(Convert.ToBase64String(Encoding.UTF8.GetBytes(source)));

		Assert.Equal(-1, (sbyte)exitCode);
		Assert.Empty(output);
		Assert.Contains("Failed loading page " + missing, Encoding.UTF8.GetString(Convert.FromBase64String(error)));
	}

	private static string Source(string html, string globalSetting, string objectSetting)
	{
		// Only double quotes are escaped, which is enough for Page: border="1" becomes
		// border=\"1\". Backslashes or newlines in the HTML would not be escaped.
		string json = "{\"Html\":\"" + html.Replace("\"", "\\\"") + "\",\"GlobalSettings\":[" + globalSetting + "],\"ObjectSettings\":[" + objectSetting + "]}";
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
	}

	private static (int ExitCode, byte[] Output, string Error) Run(string input)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "HtmlPdfConsole.dll")}\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		using Process process = Process.Start(start);
		process.StandardInput.Write(input);
		// Closing standard input marks the end of the input for the program.
		process.StandardInput.Close();
		// Standard error is read in the background while standard output is copied, so a full pipe
		// on either side cannot stall the child process.
		var error = process.StandardError.ReadToEndAsync();
		using MemoryStream output = new MemoryStream();
		process.StandardOutput.BaseStream.CopyTo(output);
		// Waits up to 120 s. If the program has not finished by then, the test fails instead of
		// hanging.
		Assert.True(process.WaitForExit(120000), "HtmlPdfConsole did not finish");
		return (process.ExitCode, output.ToArray(), error.Result);
	}

	private static string Tool(string name, string arguments)
	{
		using Process process = Process.Start(new ProcessStartInfo(name, arguments) { RedirectStandardOutput = true });
		// The output is read to its end before WaitForExit, so the tool cannot block on a full
		// pipe.
		string text = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return text;
	}

	private static string WriteTemp(byte[] bytes)
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
		File.WriteAllBytes(path, bytes);
		return path;
	}
}
