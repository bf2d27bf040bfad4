using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    /// <summary>
    /// Represents the configuration for a matrix grid in the tag system.
    /// </summary>
    [DataContract(Name = "MatrixGridConfig", Namespace = "ServiceCommonTypes.Tags")]
    public class MatrixGridConfig
    {
        // Dimension of the matrix
        [DataMember(Name = "Dimension", Order = 0)]
        public int Dimension;

        // Size of the first dimension
        [DataMember(Name = "Size1", Order = 1)]
        public int Size1;

        // Size of the second dimension
        [DataMember(Name = "Size2", Order = 2)]
        public int Size2;

        // Size of the third dimension
        [DataMember(Name = "Size3", Order = 3)]
        public int Size3;

        /// <summary>
        /// Default constructor initializing all dimensions to 0.
        /// </summary>
        public MatrixGridConfig() { }

        /// <summary>
        /// Constructor with specific dimension and sizes.
        /// </summary>
        /// <param name="_dimension">Number of dimensions</param>
        /// <param name="_size1">Size of the first dimension</param>
        /// <param name="_size2">Size of the second dimension</param>
        /// <param name="_size3">Size of the third dimension</param>
        public MatrixGridConfig(int _dimension, int _size1, int _size2, int _size3)
        {
            // Values are stored as given with no range check, so a Dimension of 2 with a nonzero
            // Size3 is kept as is.
            Dimension = _dimension;
            Size1 = _size1;
            Size2 = _size2;
            Size3 = _size3;
        }
    }
}
