/*
 * Reads a machine identifier by running cat on a Linux system file, and reads and writes license
 * data stored as text passed through Kernel.License.LicenseApi Encrypt and Decrypt.
 * GenerateLicenseLic decrypts a license code file, stores the result as the LicenseRequestNumber
 * of a LicenseInfo and saves that object as encrypted JSON. ReadAndDecryptLicenseInfo reverses
 * this and returns null on failure. CreateRandomFiles fills a directory with files named by random
 * hex tokens, each holding an encrypted timestamp and salt. All members are static and share no
 * state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Kernel.License;
using Newtonsoft.Json;

namespace LicenseControl
{
    public class LicenseControl
    {
        /// <summary>
        /// Returns the contents of /etc/machine-id and falls back to the DMI product UUID only when
        /// that first read yields an empty string; if both reads fail, the result is empty.
        /// </summary>
        public static string GetMachineIdentifier()
        {
            string id = GetIdentifierSource("/etc/machine-id");
            if (string.IsNullOrEmpty(id))
            {
                id = GetIdentifierSource("/sys/class/dmi/id/product_uuid");
            }

            return id;
        }

        /// <summary>
        /// Gets the trimmed standard output of cat on the path; any exception from starting or
        /// reading the process is printed and swallowed, so the caller receives an empty string
        /// instead.
        /// </summary>
        public static string GetIdentifierSource(string path)
        {
            string text = string.Empty;
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "cat";
                    process.StartInfo.ArgumentList.Add(path);
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.Start();
                    using (StreamReader streamReader = process.StandardOutput)
                    {
                        text = streamReader.ReadToEnd().Trim();
                    }

                    // Output is read to the end before waiting, so the child cannot block on a
                    // full output pipe while this thread waits for it to exit.
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading ID from '" + path + "': " + ex.Message);
            }

            return text;
        }

        /// <summary>
        /// Returns empty for a null or empty path or a missing file, otherwise the decrypted file
        /// text; exceptions from reading or decrypting are not caught here.
        /// </summary>
        public static string DecryptAndReadLicenseCode(string sFilePath)
        {
            if (string.IsNullOrEmpty(sFilePath))
            {
                return string.Empty;
            }

            if (File.Exists(sFilePath))
            {
                return Kernel.License.LicenseApi.Decrypt(File.ReadAllText(sFilePath));
            }

            return string.Empty;
        }

        public static void GenerateLicenseLic(LicenseInfo oLicenseInfo, string sLicenselicPath, string sLicensecodePath)
        {
            string text = DecryptAndReadLicenseCode(sLicensecodePath);
            // The decrypted code overwrites LicenseRequestNumber on the caller's own object, so
            // that instance changes as well as the file.
            oLicenseInfo.LicenseRequestNumber = text;
            SaveLicenseToFile(sLicenselicPath, oLicenseInfo);
        }

        public static void SaveLicenseToFile(string sFilePath, LicenseInfo licenseInfo)
        {
            // Any exception is discarded silently; if the write fails after the delete, the path
            // holds no file.
            try
            {
                string text = Kernel.License.LicenseApi.Encrypt(System.Text.Json.JsonSerializer.Serialize(licenseInfo));
                if (File.Exists(sFilePath))
                {
                    File.Delete(sFilePath);
                }

                File.WriteAllText(sFilePath, text);
            }
            catch
            {
            }
        }

        public static LicenseInfo ReadAndDecryptLicenseInfo(string sLicenseLicPath)
        {
            LicenseInfo licenseInfo;
            try
            {
                if (!File.Exists(sLicenseLicPath))
                {
                    return null;
                }

                // Empty decrypted text returns null before deserialization, and a read, decrypt or
                // JSON error is caught and also yields null.
                string text = Kernel.License.LicenseApi.Decrypt(File.ReadAllText(sLicenseLicPath));
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }

                licenseInfo = JsonConvert.DeserializeObject<LicenseInfo>(text);
            }
            catch
            {
                licenseInfo = null;
            }

            return licenseInfo;
        }

        public static void CreateRandomFiles(string directory)
        {
            // Makes 12 files; each name is a 16-character hex token, redrawn while it equals one
            // of three fixed tokens or names a file already in the directory.
            for (int num = 0; num < 12; num++)
            {
                string text = RandomToken();
                while (text == "BFCD4EF5E5AD83DC" || text == "3FC844A658135741" || text == "9872726E944DD37B")
                {
                    text = RandomToken();
                }

                string text2 = Path.Combine(directory, text);
                while (File.Exists(text2))
                {
                    text = RandomToken();
                    text2 = Path.Combine(directory, text);
                }

                // Closing the handle from Create lets WriteAllText open the same file again.
                File.Create(text2).Close();
                string text3 = GetRandomState();
                File.WriteAllText(text2, Kernel.License.LicenseApi.Encrypt(text3));
            }
        }

        private static string GetRandomState()
        {
            DateTime dateTime = DateTime.UtcNow;
            string text = dateTime.ToString();
            string salt = GenerateSalt();
            // The result is the timestamp in the current culture's default format, a bar, then the
            // salt, giving text like "time|12|907|3|450|77|".
            return text + "|" + salt;
        }

        private static string GenerateSalt()
        {
            Random random = new Random();
            StringBuilder stringBuilder = new StringBuilder();
            // Appends five values from 0 to 999, each followed by a bar, for example
            // "12|907|3|450|77|".
            for (int num = 0; num < 5; num++)
            {
                stringBuilder.Append(random.Next(1000));
                stringBuilder.Append("|");
            }

            return stringBuilder.ToString();
        }

        private static string RandomToken()
        {
            Random random = new Random();
            char[] array = new char[16];
            for (int num = 0; num < array.Length; num++)
            {
                // Each of the 16 characters is picked uniformly from the sixteen hex digits.
                array[num] = "0123456789ABCDEF"[random.Next("0123456789ABCDEF".Length)];
            }

            return new string(array);
        }

        public LicenseControl()
        {
        }
    }
}
