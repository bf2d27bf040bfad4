/*
 * Lets the editor framework create empty SDocument instances and report that they are its document
 * type.
 */
using System.Xml.Serialization;
using System.IO;
using System;
using Editors;

namespace ScriptEditor
{ public class SDocumentFactory : IDocumentFactory
  { IDocument IDocumentFactory.Create()
    { return new SDocument();
    }

    public Type DocumentType => typeof(SDocument);
  }
}
