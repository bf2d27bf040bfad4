/*
 * Secondary threads may run only while no validation is running and no graphics are opening.
 */
using Kernel.Logic;

namespace Kernel.Helpers
{
	public class ThreadHelper
	{
		public static bool IsOpeningGraphics = false;

		public static bool CanExecuteSecondaryThreads
		{
			get
			{
				if (!LogicalCompiler.ValidatingApplication)
				{
					return !IsOpeningGraphics;
				}
				return false;
			}
		}
	}
}
