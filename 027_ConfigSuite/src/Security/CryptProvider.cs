using System.Security.Cryptography;

namespace ConfigSuite.Security
{
    /// <summary>
    ///  specifies the Security Provider 
    /// </summary>
    public enum CryptProvider
    {
        /// <summary>
        /// Members take their positions from zero, so inserting one shifts any stored numeric
        /// choice.
        /// </summary>
        Rijndael,
        RC2,
        DES,
        TripleDES
    }
}
