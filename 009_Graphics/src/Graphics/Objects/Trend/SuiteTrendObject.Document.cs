using System.Collections.Generic;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// The trend control GOCreateTool draws while a trend is being placed on a screen
    /// (new SuiteTrendObject(), document share): no pens of its own, every part of its
    /// toolbar and pen table shown, running.
    /// </summary>
    public partial class SuiteTrendObject
    {
        public SuiteTrendObject()
            : this(new List<string>(), true, false, true, true, true, true, true, true, true, true, true, true, true, true, true,
                  true, true, true, true, true, true, true, true, true, true, true, true, true)
        {
        }
    }
}
