/*
 * Supplies a fresh OPCDADocument on each Create call and reports that document type.
 */
namespace OPCDAClientEditor;

using Editors;
using System;

public class OPCDADocumentFactory : IDocumentFactory
{
	IDocument IDocumentFactory.Create() => new OPCDADocument();

	public Type DocumentType => typeof(OPCDADocument);
}
