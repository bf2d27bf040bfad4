/*
 * Logic unit whose generated function is the supplied code returned unchanged, with no wrapping or
 * update calls.
 */
using Kernel.Logic;

namespace Kernel.Bridge
{
	internal class PassthroughLogicalUnit:LogicalUnit
	{
		public PassthroughLogicalUnit()
		{}
		
		public PassthroughLogicalUnit(string serviceName) : base (serviceName, true)
		{}
		
		protected override string GetFunctionFromCode(string code, bool addUpdateCode=false)
        {
			return code;
		}
	}
}
