/*
 * Builds the 216-entry web-safe palette as an array of ARGB values.
 */
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Resources
{
    public abstract class ColorRes
    {
        public static ARGB[] SafeColors()
        {
            List<ARGB> colors = new List<ARGB>();
            // Steps of 51 give six levels per channel (0, 51, 102, 153, 204, 255), so 6 × 6 × 6 =
            // 216 colours, with blue changing fastest.
            for (int red = 0; red <= 255; red += 51)
                for (int green = 0; green <= 255; green += 51)
                    for (int blue = 0; blue <= 255; blue += 51)
                        colors.Add(new ARGB((byte)red, (byte)green, (byte)blue, 0));
            return colors.ToArray();
        }
    }
}
