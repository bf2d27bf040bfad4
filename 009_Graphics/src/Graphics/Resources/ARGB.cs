/*
 * Stores one color as four bytes for data-contract serialization. Only the properties are
 * serialized, under the short names R, G, B and A, and the private fields behind them are not.
 */
using System.Runtime.Serialization;

namespace Graphics.Resources
{
    [DataContract(Name = "ARGB", Namespace = "Graphics.Resources")]
    public partial class ARGB
    {
        private byte red;
        private byte green;
        private byte blue;
        private byte alpha;

        /// <summary>
        /// Arguments come in red, green, blue, alpha order, so a call such as new ARGB(255, 0, 0,
        /// 0) sets red to 255 and alpha to 0.
        /// </summary>
        public ARGB(byte r, byte g, byte b, byte a)
        {
            red = r;
            green = g;
            blue = b;
            alpha = a;
        }
        [DataMember(Name = "R")]
        public byte R
        {
            get => red;
            set => red = value;
        }
        [DataMember(Name = "G")]
        public byte G
        {
            get => green;
            set { green = value;}
        }
        [DataMember(Name = "B")]
        public byte B
        {
            get => blue;
            set => blue = value;
        }
        [DataMember(Name = "A")]
        public byte A
        {
            get => alpha;
            set { alpha = value;}
        }
    }
}
