/*
 * Describes a fill as two colours, a colour type, a gradient type, an angle and an opacity, stored
 * as a data contract. The Brush property turns these settings into a WPF brush on demand. Each
 * read builds a fresh brush.
 */
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Graphics.Resources
{
    /// <summary>
    /// These contract names form the stored format, so renaming them breaks reading existing data.
    /// </summary>
    [DataContract(Name = "GBrush", Namespace = "Graphics.Resources")]
    public class GBrush
    {
        ARGB primaryColor, secundaryColor;
        GradientType _GradientType;
        ColorType _ColorType;
        double _Angle, _Opacity;

        /// <summary>
        /// A new instance defaults to a primary of (0,0,0,0), a secundary of (255,255,255,0) and
        /// full opacity. Angle is 0, and both enums take their zero value.
        /// </summary>
        public GBrush()
        {
            primaryColor = new ARGB(0, 0, 0, 0);
            secundaryColor = new ARGB(255, 255, 255, 0);
            _Opacity = 1;
        }

        [DataMember(Name = "PrimaryColor")]
        public ARGB PrimaryColor
        {
            get => primaryColor;
            set
            {
                primaryColor = value;
            }
        }

        [DataMember(Name = "SecundaryColor")]
        public ARGB SecundaryColor
        {
            get => secundaryColor;
            set
            {
                secundaryColor = value;
            }
        }

        [DataMember(Name = "GradientType")]
        public GradientType GradientType { get => _GradientType; set { _GradientType = value; } }

        [DataMember(Name = "ColorType")]
        public ColorType ColorType { get => _ColorType; set { _ColorType = value; } }

        [DataMember(Name = "Angle")]
        public double Angle { get => _Angle; set { _Angle = value; } }

        [DataMember(Name = "Opacity")]
        public double Opacity { get => _Opacity; set { _Opacity = value; } }



        /// <summary>
        /// Not a data member, so it is never stored. It is rebuilt from the fields on each get.
        /// </summary>
        public Brush Brush
        {
            get
            {
                System.Windows.Media.Color primary;
                System.Windows.Media.Color secundary;
                Brush brush = null;

                // FromRgb makes fully opaque colours, so the alpha bytes of both ARGB values are
                // dropped. Transparency comes only from Opacity.
                primary = System.Windows.Media.Color.FromRgb(primaryColor.Red, primaryColor.Green, primaryColor.Blue);
                secundary = System.Windows.Media.Color.FromRgb(secundaryColor.Red, secundaryColor.Green, secundaryColor.Blue);

                switch (ColorType)
                {
                    // A solid brush uses the primary colour, with Opacity applied below.
                    case ColorType.SOLID_COLOR:
                        brush = new SolidColorBrush(primary);
                        break;

                    case ColorType.GRADIENT:
                        
                        switch (GradientType)
                        {
                            case GradientType.LINEAR_GRADIENT:
                                // The angle is in degrees. At 0 the gradient runs left to right,
                                // and 90 runs it top to bottom.
                                brush = new LinearGradientBrush(primary, secundary, Angle);
                                break;

                            case GradientType.RADIAL_GRADIENT:
                                // The gradient starts with primary at the centre and fades to
                                // secundary at the edge. Angle is not used here.
                                brush = new RadialGradientBrush(primary, secundary);
                                break;

                            // Any other gradient type falls back to a solid fill of the primary
                            // colour.
                            default:
                                brush = new SolidColorBrush(primary);
                                break;
                        }
                        break;

                    // Any colour type other than solid or gradient returns null before Opacity is
                    // applied, so callers can receive null.
                    default:
                        return null;
                }

                // Opacity is set on the new brush itself; for example, 0.5 makes the whole fill
                // half transparent.
                brush.Opacity = Opacity;

                return brush;
            }
        }
    }
}
