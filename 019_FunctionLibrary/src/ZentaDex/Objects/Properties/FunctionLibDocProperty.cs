/*
 * Wraps a function library document as a generic document property, adding no behaviour of its
 * own.
 */
using AvalonDock;
using ConfigSuite.AttributeHelper;
using Editors;
using FunctionLibrary;

namespace ZentaDex.Objects.Properties;

[AttributeDisplayName("DisplayName_FunctionLibDocument")]
public class FunctionLibDocProperty : GenericDocProperty
{
	/// <summary>
	/// Hands the document straight to the base constructor; this class stores nothing itself.
	/// </summary>
	public FunctionLibDocProperty(FunctionLibraryDocument doc)
		: base(doc)
	{
	}
}
