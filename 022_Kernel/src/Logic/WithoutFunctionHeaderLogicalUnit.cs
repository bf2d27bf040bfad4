using System.Runtime.Serialization;

namespace Kernel.Logic
{
    /// <summary>
    /// A logical unit whose source is class members (properties, fields, methods) put into the
    /// generated class as written, with no function header around them.
    /// </summary>
    [DataContract(Name = "WithoutFunctionHeaderLogicalUnit", Namespace = "Kernel.Logic")]
    public class WithoutFunctionHeaderLogicalUnit : LogicalUnit
    {
        public WithoutFunctionHeaderLogicalUnit()
        { }

        public WithoutFunctionHeaderLogicalUnit(string serviceName)
            : base(serviceName)
        { }

        public override string ParsedCode => SourceCode;
    }
}
