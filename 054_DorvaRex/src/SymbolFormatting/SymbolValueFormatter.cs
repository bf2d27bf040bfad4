/*
 * Builds display strings for a symbolic type layout handle through the AGL4 symbolic calls: one
 * method lists the layout's index values, the other its per-dimension bounds. The two methods are
 * static and share no state.
 */
using System;

namespace SymbolFormatting
{
    internal abstract class SymbolValueFormatter
    {
        /// <summary>
        /// Outputs the indices of the type layout as a string value
        /// </summary>
        public static string FormatArrayIndices(IntPtr layout)
        {
            uint vectorSize = 0;
            // The count comes back through the ref argument, so if the call leaves it at zero the
            // result is just "[]".
            Accon.AGLink.AGL4.Symbolic_GetIndexSize(layout, ref vectorSize);

            string layoutString = "[";
            for (int j = 0; j < vectorSize; j++)
            {
                int vectorIndex = 0;
                Accon.AGLink.AGL4.Symbolic_GetIndex(layout, j, ref vectorIndex);
                layoutString += vectorIndex.ToString();
                // Commas go only between entries, so indices 2 and 5 give "[2,5]".
                if (j < vectorSize - 1) layoutString += ",";
            }
            layoutString += "]";
            return layoutString;
        }

        /// <summary>
        /// Outputs the array dimensions of the type layout as a string value
        /// </summary>
        public static string FormatArrayBounds(IntPtr layout)
        {
            string layoutString = "";
            Int32 dimensionCount = 0;
            Accon.AGLink.AGL4.Symbolic_GetArrayDimensionCount(layout, ref dimensionCount);
            layoutString += "{";
            for (int dim = 0; dim < dimensionCount; dim++)
            {
                Int32 from = 0, to = 0;
                Accon.AGLink.AGL4.Symbolic_GetArrayDimension(layout, dim, ref from, ref to);
                // Each dimension gets its own braces inside the outer pair, so bounds 0..3 and
                // 1..2 give "{{0..3},{1..2}}".
                layoutString += "{" + from + ".." + to + "}";
                if (dim < dimensionCount - 1) layoutString += ",";
            }
            layoutString += "}";
            return layoutString;
        }
    }
}
