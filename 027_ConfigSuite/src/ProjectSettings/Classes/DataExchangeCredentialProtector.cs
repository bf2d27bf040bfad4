using System;
using ConfigSuite.Security;

namespace ConfigSuite.ProjectSettings.Classes
{
    /// <summary>
    /// Keeps Data Exchange passwords out of the project file in plain text: they are stored
    /// encrypted with the project's own Crypt and decrypted when a connection is opened.
    /// </summary>
    public static class DataExchangeCredentialProtector
    {
        public static string Protect(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return "";
            }

            return new Crypt().Encrypt(password);
        }

        /// <summary>
        /// False, with the reason in error, when the value is blank or does not decrypt.
        /// </summary>
        public static bool TryUnprotect(string protectedPassword, out string password, out string error)
        {
            password = "";
            error = "";
            if (string.IsNullOrWhiteSpace(protectedPassword))
            {
                error = "No protected password is stored.";
                return false;
            }

            string plain;
            try
            {
                plain = new Crypt().Decrypt(protectedPassword.Trim());
            }
            catch (Exception ex)
            {
                plain = null;
                error = ex.Message;
            }

            if (plain == null)
            {
                if (error.Length == 0)
                {
                    error = "The protected password cannot be decrypted.";
                }
                return false;
            }

            password = plain;
            return true;
        }

        /// <summary>
        /// True when the value holds a password that decrypts.
        /// </summary>
        public static bool IsProtected(string protectedPassword)
        {
            return TryUnprotect(protectedPassword, out _, out _);
        }

        /// <summary>
        /// The protected password when one is stored and decrypts, else the plain one. A stored
        /// value that fails to decrypt leaves its reason in message.
        /// </summary>
        public static string ResolvePassword(string protectedPassword, string password, ref string message)
        {
            if (!string.IsNullOrWhiteSpace(protectedPassword))
            {
                if (TryUnprotect(protectedPassword, out string plain, out string error))
                {
                    return plain;
                }
                message = error;
            }

            return password ?? "";
        }

        /// <summary>
        /// Moves a plain password kept by an older project into the protected form (version 1) and
        /// clears the plain one. A connection that already holds a protected password keeps it.
        /// </summary>
        public static void MigrateLegacyPassword(DataExchangeConnection connection)
        {
            if (connection == null || string.IsNullOrEmpty(connection.Password))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(connection.ProtectedPassword))
            {
                connection.ProtectedPassword = Protect(connection.Password);
                connection.ProtectedPasswordVersion = 1;
            }
            connection.Password = "";
        }
    }
}
