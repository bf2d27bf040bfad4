namespace Graphics.Resources
{
    /// <summary>
    /// ARGB.2.cs's names of the four channels (GBrush.2.cs reads them), over ARGB.cs's data members
    /// R, G, B, A (the studio's colour dialog and the constructor use those): one value each.
    /// </summary>
    public partial class ARGB
    {
        public byte Red { get => R; set => R = value; }

        public byte Green { get => G; set => G = value; }

        public byte Blue { get => B; set => B = value; }

        public byte Alpha { get => A; set => A = value; }
    }
}
