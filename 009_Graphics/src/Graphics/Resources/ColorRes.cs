/*
 * Builds the 216-entry web-safe palette as ARGB values, and every entry has alpha 0.
 */
using System.Collections.Generic;

namespace Graphics.Resources
{
    abstract public class ColorRes
    {
        public static ARGB[] SafeColors()
        {
            List<ARGB> argbs = new ();
            // Stepping by 51 gives six levels: 0, 51, 102, 153, 204 and 255. Three nested loops
            // therefore make 6 × 6 × 6 = 216 colors.
            for (int c = 0; c <= 255; c += 51)
            {
                for (int b = 0; b <= 255; b += 51)
                {
                    for (int d = 0; d <= 255; d += 51)
                    {
                        // The middle variable b becomes red, the outer variable c becomes green
                        // and the inner variable d becomes blue.
                        argbs.Add(new (
                                (byte)b, 
                                (byte)c, 
                                (byte)d, 
                                0)
                        );
                    }
                }
            }
            return argbs.ToArray();
        }
    }
}
