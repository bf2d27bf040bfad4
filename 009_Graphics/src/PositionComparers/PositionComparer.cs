/*
 * Compares positions by exact _X and _Y equality, hashing them as the sum of both coordinates'
 * hash codes.
 */
using Graphics.Objects.Properties;
using System.Collections.Generic;

namespace PositionComparers
{
    class PositionComparer : IEqualityComparer<GPosition>
    {
        public bool Equals(GPosition a, GPosition b)
        {
            return a._X == b._X && a._Y == b._Y;
        }

        public int GetHashCode(GPosition a)
        {
            double d = a._X;
            int num2 = d.GetHashCode();
            d = a._Y;
            // Adding makes swapped coordinates, like (1,2) and (2,1), share a hash while still
            // comparing unequal.
            return num2 + d.GetHashCode();
        }
    }
}
