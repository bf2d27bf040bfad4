using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Kernel.Tag
{
    /// <summary>
    /// A tags document's engineering password and its hash (EPHC), as the documents of the editors keep theirs
    /// (AbstractDocument): the studio (005 Main.8.xaml.cs, StudioTreeView) protects tags documents with them.
    /// </summary>
    public partial class TagManager
    {
        [DataMember(Name = "EngineeringPassword", Order = 5, EmitDefaultValue = false)]
        private string engineeringPassword;

        [DataMember(Name = "EPHC", Order = 6, EmitDefaultValue = false)]
        private string ephc;

        public string EngineeringPassword
        {
            get { return engineeringPassword ?? ""; }
            set { engineeringPassword = value; }
        }

        /// <summary>The stored hash matches the password given (or the document's own); a document never hashed passes.</summary>
        public bool ValidateEPHC(string encryptedPassword = null)
        {
            if (ephc == null)
                return true;
            return ephc == EncryptMD5(encryptedPassword ?? EngineeringPassword);
        }

        public void UpdateEPHC()
        {
            ephc = EncryptMD5(EngineeringPassword);
        }

        private static string EncryptMD5(string text)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder builder = new StringBuilder();
            foreach (byte b in hash)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}
