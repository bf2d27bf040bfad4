/*
 * Exception whose only data is the message handed to the base constructor.
 */
using System;

namespace HtmlPdfErrors;

internal sealed class ConverterException : Exception
{
	public ConverterException(string message)
		: base(message)
	{
	}
}
