/*
 * Declares an empty internal class that has no members.
 */
namespace Startup
{
	internal class Loader
	{
	}
}
