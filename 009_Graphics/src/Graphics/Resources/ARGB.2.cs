using System.Runtime.Serialization;

namespace Graphics.Resources
{
    /// <summary>
    /// The contract name, namespace and short member names form the stored format; changing them
    /// breaks reading existing data.
    /// </summary>
    public partial class ARGB
    {
#if false // repeat of ARGB.cs
        /// <summary>
        /// Arguments run red, green, blue, alpha, not in the order of the class name.
        /// </summary>
        public ARGB(byte r, byte g, byte b, byte a)
        {
            Red = r;
            Green = g;
            Blue = b;
            Alpha = a;
        }
#endif

#if false // repeat of ARGB.cs (the same data members R, G, B, A; ARGB.Members.cs gives these names over them)
        [DataMember(Name = "R")]
        public byte Red { get; set; }

        [DataMember(Name = "G")]
        public byte Green { get; set; }

        [DataMember(Name = "B")]
        public byte Blue { get; set; }

        [DataMember(Name = "A")]
        public byte Alpha { get; set; }
#endif
    }
}
