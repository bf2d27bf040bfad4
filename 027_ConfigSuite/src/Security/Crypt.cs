/*
 * Encrypts strings into Base64 text and decrypts them back with a symmetric cipher chosen at
 * construction, Rijndael by default, always in CBC mode. Encrypt and Decrypt follow the same path.
 * GetKey fits the stored key string to the cipher's first legal key size and derives that many
 * bytes from it. Those bytes and a fixed IV picked per cipher are then set on the shared algorithm
 * before a transform is created. GetKey overwrites the key field, so after the first call Key
 * returns the adjusted string.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace ConfigSuite.Security
{
    /// <summary>
    /// Esta clase hace referencia a un algoritmo para Encriptar y Desencriptar.
    /// </summary>
    public class Crypt
    {
        #region VARIABLES DE INSTANCIA
        /// <summary>
        /// Variable para mantener la clave 
        /// </summary>
        private string key;
        /// <summary>
        /// Provider usado para el cifrado y descifrado
        /// </summary>
        private CryptProvider provider;
        /// <summary>
        /// Variable para mantener el algoritmo de encriptación
        /// </summary>
        private SymmetricAlgorithm algorithm;
        #endregion
        
        #region CONSTRUCTORES
        /// <summary>
        /// Constructor con el que se indica el proveedor mediante el parámetro.
        /// </summary>
        /// <param name="cryptProvider">Métodos de encriptación que puede utilizar ésta clase</param>
        public Crypt(CryptProvider cryptProvider)
        {
			key = string.Empty;

            // Provider and algorithm are set in the same case so that SetIV can later pick the IV
            // length that matches this algorithm.
            switch (cryptProvider)
            {
                case CryptProvider.Rijndael:
                    provider = CryptProvider.Rijndael;
                    algorithm = new RijndaelManaged();
                    break;
                case CryptProvider.RC2:
                    provider = CryptProvider.RC2;
                    algorithm = new RC2CryptoServiceProvider();
                    break;
                case CryptProvider.DES:
                    provider = CryptProvider.DES;
                    algorithm = new DESCryptoServiceProvider();
                    break;
                case CryptProvider.TripleDES:
                    provider = CryptProvider.TripleDES;
                    algorithm = new TripleDESCryptoServiceProvider();
                    break;
            }

            // CBC is set after the switch so that it applies to every provider, and every call
            // reuses this one algorithm instance.
            algorithm.Mode = CipherMode.CBC;
        }

        /// <summary>
        /// Constructor por defecto. Indica que los métodos de encriptación a utilizar son Rijndael y CBC
        /// </summary>
        public Crypt()
        {
			key = string.Empty;
			provider = CryptProvider.Rijndael;
            algorithm = new RijndaelManaged();
            //Por default, el algorimo de encriptación a utilizar es Rijndael y CBC
            algorithm.Mode = CipherMode.CBC;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Propiedad donde se indica o recibe la clave a utilizar para el cifrado.
        /// </summary>
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Metodo que establece el Vector de Inicio dependiendo del método de encriptación a utilizar
        /// </summary>
        private void SetIV()
        {
            // The IV length must match the block size: 16 bytes for Rijndael's default 128-bit
            // block, and 8 bytes for the 64-bit blocks of RC2, DES and TripleDES. Encrypt and
            // Decrypt both call this, so both sides use the same IV.
            switch (provider)
            {
                case CryptProvider.Rijndael:
                    algorithm.IV = new byte[] { 0xf, 0x6f, 0x13, 0x2e, 0x35, 0xc2, 0xcd, 0xf9, 0x05, 0x46, 0x9c, 0xea, 0xa8, 0x4b, 0x73, 0xcc };
                    break;
                default:
                    algorithm.IV = new byte[] { 0xf, 0x6f, 0x13, 0x2e, 0x35, 0xc2, 0xcd, 0xf9 };
                    break;
            }
        }
        #endregion

        #region VIRTUAL METHODS
        /// <summary>
        /// Encrypt and Decrypt call this on every use. As a side effect it rewrites the key field
        /// to the fitted string, and derived classes may override it to supply their own key bytes.
        /// </summary>
        public virtual byte[] GetKey()
        {
            string salt = string.Empty;

            //Si el provider cuenta con al menos un tamaño para la clave
            if (algorithm.LegalKeySizes.Length > 0)
            {
                //Obtenemos el tamaño de la clave
                int keySize = key.Length * 8;

                //Obtenemos la longitud máxima y mínima para la clave de acuerdo al algoritmo seleccionado
                int minLength = algorithm.LegalKeySizes[0].MinSize;
                // Only the first KeySizes entry is consulted. Sizes are in bits and are compared
                // against the string length times eight, so each character counts as one byte.
                int maxLength = algorithm.LegalKeySizes[0].MaxSize;

                //Obtenemos el número para incrementar el tamaño de la clave
                int skipSize = algorithm.LegalKeySizes[0].SkipSize;

                // For example, a 40-character key gives 320 bits, above Rijndael's 256, so it is
                // cut to its first 32 characters.
                if (keySize > maxLength)
                {
                    //La clave supera la longitud máxima, se recorta
                    key = key.Substring(0, maxLength / 8);
                }
                else if (keySize < maxLength)
                {
                    // Rijndael example (min 128, skip 64): 10 characters give 80 bits, below the
                    // minimum, so 128. 20 characters give 160, and 160 - 32 + 64 = 192, so 24
                    // characters. 24 characters give 192, and 192 - 0 + 64 = 256, so 32
                    // characters.
                    int legalKeyLength = keySize > minLength ? keySize - keySize % skipSize + skipSize : minLength;

                    // This check only skips padding when the key is exactly the minimum size, such
                    // as 16 characters under Rijndael.
                    if (keySize < legalKeyLength)
                    {
                        //Se completa la clave hasta la longitud válida
                        key = key.PadRight(legalKeyLength / 8, '*');
                    }
                }
            }

            // The derived byte count equals the fitted character count, so 16 characters give 16
            // bytes, a 128-bit key. The same key string always derives the same bytes, which lets
            // Decrypt rebuild Encrypt's key.
            return new PasswordDeriveBytes(key, Encoding.UTF8.GetBytes(salt)).GetBytes(key.Length);
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Metodo que encripta el texto que recibe como parámetro en Base64.
        /// </summary>
        /// <param name="plainText">Texto plano a encriptar</param>
        /// <returns>El texto encriptado en tipo string de Base64</returns>
        public virtual string Encrypt(string plainText)
        {
            // Convert the plaintext string to a byte array.
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            byte[] key = this.GetKey();

            // Key and IV are set before CreateEncryptor because the transform takes them when it
            // is created.
            algorithm.Key = key;
            SetIV();

            //Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = algorithm.CreateEncryptor();
            byte[] encryptedBytes = null;

            CryptoStream cryptoStream = null;

            //Encrypt the data.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

                try
                {
                    //Write all Data to the Stream 
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    // FlushFinalBlock writes the last padded block; without it the ciphertext
                    // would lack its final block and could not be decrypted.
                    cryptoStream.FlushFinalBlock();

                    // The buffer is read only after the final flush so that it holds the complete
                    // ciphertext.
                    encryptedBytes = memoryStream.ToArray();
                    memoryStream.Close();
                    memoryStream.Dispose();
                }
                finally
                {
                    // The crypto stream is closed in finally so that it is released even if
                    // writing throws.
                    cryptoStream.Close();
                    cryptoStream.Dispose();
                }
            }

            //Return CryptoStream data.
            return Convert.ToBase64String(encryptedBytes, 0, encryptedBytes.GetLength(0));
        }
        
        /// <summary>
        /// Metodo que desencripta el texto de entrada
        /// </summary>
        /// <param name="cryptoText">Texto encriptado</param>
        /// <returns>Texto desencriptado</returns>
        public virtual string Decrypt(string cryptoText)
        { 
            // Convert the cryptoText from Base64 to byte array.            
            byte[] cryptoBytes = Convert.FromBase64String(cryptoText);
            byte[] key = this.GetKey();

            algorithm.Key = key;
            SetIV();

            //Create a decryptor to perform the stream transform.
            ICryptoTransform decryptor = algorithm.CreateDecryptor();
            string plainText = string.Empty;

            // Base64 parsing happens before this try, so malformed Base64 throws, while failures
            // during decryption, such as a wrong key or bad padding, are caught below.
            try
            {
                //Decrypt the data.
                plainText = new StreamReader(new CryptoStream(new MemoryStream(cryptoBytes, 0, cryptoBytes.Length), decryptor, CryptoStreamMode.Read), Encoding.UTF8).ReadToEnd();
            }
            catch
            {
                // On any decryption failure callers receive null rather than an exception, so the
                // result must be checked for null.
                plainText = null;
            }

            //Return PlainText data.
            return plainText;
        }
        #endregion
    }
}
