/*
 * Wraps a PHIFunctionLibraryDocument in the base GenericDocProperty behavior, adding only the
 * AttributeDisplayName attribute.
 */
using AvalonDock;
using ConfigSuite.AttributeHelper;

namespace ZentaDex.Objects.Properties;

[AttributeDisplayName("DisplayName_PHIFunctionLibDocument")]
public class PHIFunctionLibDocProperty : GenericDocProperty
{
    public PHIFunctionLibDocProperty(PHIFunctionLibraryDocument doc) : base(doc)
    {
    }
}
