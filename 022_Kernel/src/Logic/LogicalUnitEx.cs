/*
 * LogicalUnit subclass that adds nothing except a parameterless constructor.
 */
namespace Kernel.Logic
{
	public class LogicalUnitEx : LogicalUnit
	{   
        public LogicalUnitEx()
        { }
		
    }
}
