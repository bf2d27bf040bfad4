/*
 * Bundles a pen, its line graph and a flag into one argument object.
 */
using Microsoft.Research.DynamicDataDisplay;

namespace Graphics.Objects.Trend
{
    public class DataSourceChangedArgs
    {
        /// <summary>
        /// Nullable; handlers must check before use.
        /// </summary>
        public IPena? pen;
        public LineGraph? graph;
        public bool isStarting;
    }
}
