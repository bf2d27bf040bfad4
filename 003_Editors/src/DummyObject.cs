using System.ComponentModel;
using System.Runtime.Serialization;

namespace Editors
{
    /// <summary>
    /// This class can be used as a dummy object for testing object browsers
    /// Several controls need to reference an IProperty or IPropertyContainer but this can be cumbersome for testing of the network editor
    /// </summary>
    [DisplayName("DisplayName_DummyObject")]
    [DataContract(Name = "DummyObject", Namespace = "Editors")]
    public class DummyObject : AbstractPropertyContainer
    {
        /// <summary>
        /// Needs no setup; the base constructor already marks resources as initialized.
        /// </summary>
        public DummyObject()
        {
        }
    }
}
