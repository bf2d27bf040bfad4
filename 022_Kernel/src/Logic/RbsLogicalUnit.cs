using System.Runtime.Serialization;

namespace Kernel.Logic
{
    /// <summary>
    /// Data contract name and namespace fix the serialized identity, so renaming the class keeps
    /// stored data readable only while these stay unchanged.
    /// </summary>
    [DataContract(Name = "RbsLogicalUnit", Namespace = "Kernel.Logic")]
    public class RbsLogicalUnit : LogicalUnit
    {
        /// <summary>
        /// Конструктор для создания экземпляра класса элемент логики 
        /// </summary>
        public RbsLogicalUnit(string serviceName, bool isGuid)
            : base(serviceName, isGuid)
        { }
    }
}
