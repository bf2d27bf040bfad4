using System.Collections.Generic;

namespace Kernel.Helpers
{
    /// <summary>
    /// Orders tag expressions longest first, so that when they are replaced in a script one is
    /// never replaced inside a longer one that starts the same way ("@Tank1" before "@Tank").
    /// Equal lengths keep ordinal order, so the order is the same on every run.
    /// </summary>
    public class TagLengthSort : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            int lengthX = x == null ? -1 : x.Length;
            int lengthY = y == null ? -1 : y.Length;
            if (lengthX != lengthY)
                return lengthY.CompareTo(lengthX);
            return string.CompareOrdinal(x, y);
        }
    }

    /// <summary>
    /// The order the screen expressions sort their tags in before replacing them: the same as
    /// <see cref="TagLengthSort"/>.
    /// </summary>
    public class DuringSortRegexes : TagLengthSort
    {
    }
}
