// Stands in for SYROZA.SymbolFactory (the industrial symbol library GSymbol shows): the recolouring of a
// symbol. A symbol is XAML made of plain WPF shapes; recolouring rewrites the colours in its markup to the
// chosen one, either shaded (each colour takes the new hue at its own lightness, so shading, highlights and
// dark outlines stay) or solid (every fill takes the new colour, outlines stay as drawn).
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace SYROZA.SymbolFactory.API
{
    public class SymbolExtraction
    {
        /// <summary>The symbol's own colours.</summary>
        private const int ModeOriginal = 0;

        /// <summary>Every colour in the new hue at its own lightness.</summary>
        private const int ModeShaded = 1;

        /// <summary>Every fill in the new colour.</summary>
        private const int ModeSolid = 2;

        /// <summary>
        /// Recolours the symbol's markup in place with the colour (a name or #hex) in the mode (1 shaded,
        /// 2 solid). Returns the number of colours changed: 0 when the colour is not one, the mode is
        /// unknown or the symbol has no colour to change.
        /// </summary>
        public int GetRecoloredXamlElement(string fillColor, int mode, ref XElement element)
        {
            if (element == null || (mode != ModeShaded && mode != ModeSolid))
                return 0;
            Color color;
            try
            {
                color = (Color)ColorConverter.ConvertFromString(fillColor);
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (NotSupportedException)
            {
                return 0;
            }

            int changed = 0;
            foreach (XElement node in element.DescendantsAndSelf().ToList())
            {
                foreach (XAttribute attribute in node.Attributes().ToList())
                {
                    string name = attribute.Name.LocalName;
                    bool isFill = name == "Fill" || name == "Background";
                    // A brush's colour (SolidColorBrush, GradientStop) counts as a fill unless it
                    // belongs to a Stroke property.
                    bool isBrushColor = name == "Color" && !node.Ancestors().Any(a => a.Name.LocalName.EndsWith(".Stroke"));
                    bool isStroke = name == "Stroke" || (name == "Color" && !isBrushColor);
                    if (!(isFill || isBrushColor || (isStroke && mode == ModeShaded)))
                        continue;
                    Color? original = Parse(attribute.Value);
                    if (original == null)
                        continue;
                    Color recolored = mode == ModeSolid ? Color.FromArgb(original.Value.A, color.R, color.G, color.B) : Shade(color, original.Value);
                    attribute.Value = recolored.ToString();
                    changed++;
                }
            }
            return changed;
        }

        /// <summary>
        /// The colour at the lightness of the original: black for black, the colour itself for mid grey,
        /// white for white; the original's alpha stays.
        /// </summary>
        private static Color Shade(Color color, Color original)
        {
            double lightness = (0.299 * original.R + 0.587 * original.G + 0.114 * original.B) / 255;
            byte Channel(byte c) => lightness <= 0.5
                ? (byte)Math.Round(c * lightness * 2)
                : (byte)Math.Round(c + (255 - c) * (lightness - 0.5) * 2);
            return Color.FromArgb(original.A, Channel(color.R), Channel(color.G), Channel(color.B));
        }

        private static Color? Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value.StartsWith("{"))
                return null;
            try
            {
                return (Color)ColorConverter.ConvertFromString(value);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }
    }
}
