using System.ComponentModel;

namespace ConfigSuite.AttributeHelper
{
    /// <summary>
    /// Attribut pour la propriété
    /// </summary>
    public partial class AttributeDisplayName : DisplayNameAttribute { }
}
