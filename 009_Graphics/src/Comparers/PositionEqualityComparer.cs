/*
 * Treats two GPosition values as equal when both _X and _Y match; the hash adds both coordinate
 * hashes, so swapped coordinates collide.
 */
using Graphics.Objects.Properties;
using System.Collections.Generic;
namespace Comparers;
internal class PositionEqualityComparer: IEqualityComparer<GPosition>
{
	public bool Equals(GPosition first, GPosition second)
	{
		return first._X == second._X && first._Y == second._Y;
	}
	public int GetHashCode(GPosition position)
	{
		return position._X.GetHashCode() + position._Y.GetHashCode();
	}
}
