namespace ColorModels
{
    /// <summary>
    /// A colour as hue, saturation and value, in the scales ColorConversion computes them in.
    /// </summary>
    internal struct HsvColor
    {
        public double Hue;

        public double Saturation;

        public double Value;

        public HsvColor(double hue, double saturation, double value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }
    }
}
