/*
 * Wraps a TDocument as a generic dock document property by passing it straight to the base class;
 * its display name attribute is keyed DisplayName_DTDocument.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects;

[AttributeDisplayName("DisplayName_DTDocument")]
public class DTDocProperty : AvalonDock.GenericDocProperty
{
    public DTDocProperty(TDocument doc) : base(doc)
    {
    }
}
