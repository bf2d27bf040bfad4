/*
 * Describes a brush in serializable form: two ARGB colors, a color type, a gradient type, an angle
 * and an opacity. Brush turns this into a WPF brush. It reads the fields again on every access and
 * returns a new solid, linear or radial brush.
 */
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Graphics.Resources
{
    [DataContract(Name = "GBrush", Namespace = "Graphics.Resources")]
    public class GBrush
    {
        private ARGB primaryColor;
        private ARGB secondaryColor;
        private GradientType gradientType;
        private ColorType colorType;
        private double angle;
        private double opacity;
        [DataMember(Name = "PrimaryColor")]
        public ARGB PrimaryColor
        {
            get => primaryColor;
            set { primaryColor = value;}
        }
        /// <summary>
        /// The serialized member name is this exact string, so changing it changes the name that
        /// data is written and read under.
        /// </summary>
        [DataMember(Name = "SecundaryColor")]
        public ARGB SecundaryColor
        {
            get => secondaryColor;
            set => secondaryColor = value;
        }
        [DataMember(Name = "GradientType")]
        public GradientType GradientType
        {
            get => gradientType;
            set { gradientType = value;}
        }
        [DataMember(Name = "ColorType")]
        public ColorType ColorType
        {
            get => colorType;
            set => colorType = value;
        }
        [DataMember(Name = "Angle")]
        public double Angle
        {
            get => angle;
            set => angle = value;
        }
        [DataMember(Name = "Opacity")]
        public double Opacity
        {
            get => opacity;
            set { opacity = value;}
        }

        /// <summary>
        /// Defaults are black and white, both with alpha 0, and opacity 1. A data-contract
        /// deserializer does not run this constructor.
        /// </summary>
        public GBrush()
        {
            primaryColor = new (0, 0, 0, 0);
            secondaryColor = new (255, 255, 255, 0);
            opacity = 1;
        }

        public System.Windows.Media.Brush Brush
        {
            get
            {
                // FromRgb drops the ARGB alpha byte and makes an opaque color, so transparency
                // comes only from Opacity.
                Color color = System.Windows.Media.Color.FromRgb(primaryColor.R, primaryColor.G, primaryColor.B);
                Brush result;
                Color color2 = System.Windows.Media.Color.FromRgb(secondaryColor.R, secondaryColor.G, secondaryColor.B);
                if (colorType == Graphics.Resources.ColorType.GRADIENT)
                {
                    if (gradientType == Graphics.Resources.GradientType.RADIAL_GRADIENT)
                    {
                        // A radial gradient ignores Angle.
                        result = (new RadialGradientBrush(color, color2));
                    }
                    else
                    {
                        // Any gradient type other than radial ends up here. Angle is in degrees: 0
                        // runs left to right and 90 runs top to bottom.
                        result = (new LinearGradientBrush(color, color2, angle));
                    }
                }
                else
                {
                    // A color type that is neither GRADIENT nor SOLID returns null, so callers
                    // must handle a null brush.
                    if (colorType != Graphics.Resources.ColorType.SOLID)
                    {
                        return null;
                    }
                    // A solid brush gets Opacity applied below, like the gradient brushes.
                    result = (new SolidColorBrush(color));
                }
                // Each read makes a new brush. Changing the opacity of a returned brush leaves
                // this object unchanged. For example, Opacity 0.5 gives a half-transparent brush.
                result.Opacity = opacity;
                return result;
            }
        }
    }
}
