namespace OPCHDAClientEditor.OPCHDAKernel
{
    using System.Runtime.Serialization;

    using Kernel.Tag;

    /// <summary>
    /// A specific object instance of the OPC HDA for use with the OPC HDA Client Editor.
    /// </summary>
    [DataContract(Name = "OPCHDAProperties", Namespace = "OPCHDAClientEditor.OPCHDAKernel")]
    public class OPCHDAProperties : AbstractOPCHDA, IOPCHDA, IReferencedObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OPCHDAProperties" /> class.
        /// </summary>
        public OPCHDAProperties()
        {
        }
    }
}
