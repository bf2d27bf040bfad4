/*
 * Works out which template rights apply to this document under the current license. It looks first
 * at the serial stored in the serialNumber field, then at the lines of the template licenses file,
 * and gives back null when nothing matches or no license serial is set.
 */
using System;
using System.IO;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics
{
    /// <summary>
    /// Rappresenta un documento grafico
    /// </summary>
#pragma warning disable 693
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
#pragma warning restore 693
    {
        /// <summary>
        /// Returns the first matching GTemplateSecurityItem, or null when the license serial is
        /// empty or no entry matches.
        /// </summary>
        private GTemplateSecurityItem LoadTemplateSecurityItem()
        {
            if (!string.IsNullOrEmpty(ProjectInfo.LicenseInfo.LicenseSerialNumber))
            {
                #region Verifica se il serial number corrente oppure quelli nel file corrispondono
                // A serialNumber equal to the license serial gets both rights, and the file is not
                // read.
                if (serialNumber == ProjectInfo.LicenseInfo.LicenseSerialNumber)
                {
                    return new GTemplateSecurityItem(serialNumber, true, true);
                }
                else
                {
                    string pathToFile = Paths.TemplateLicensesPath;
                    if (File.Exists(pathToFile))
                    {
                        FileStream fileStream = File.Open(pathToFile, FileMode.Open);
                        // The finally block disposes the stream even if decryption or reading
                        // throws.
                        try
                        {
                            using (StreamReader reader = new StreamReader(fileStream))
                            {
                                string line = reader.ReadLine();
                                while (line != null)
                                {
                                    // Each line is decrypted with Crypt before it is split on '&'.
                                    line = DecryptLine(line);
                                    string[] items = line.Split('&');
                                    // Lines with fewer than four fields are skipped, and any
                                    // fields past the fourth are ignored.
                                    if (items.Length > 3)
                                    {
                                        string serial = items[0];
                                        string serial2 = items[1];
                                        bool canAddObjects = true;
                                        // TryParse writes false when parsing fails, so the initial
                                        // true does not survive: "True" gives true, and "yes"
                                        // gives false.
                                        bool.TryParse(items[2], out canAddObjects);
                                        bool canLoadTemplate = false;
                                        bool.TryParse(items[3], out canLoadTemplate);
                                        // The first field must equal the Guid member's string form
                                        // and the second must equal the license serial, and the
                                        // first such line wins.
                                        if ((serial == Guid.ToString()) && serial2 == ProjectInfo.LicenseInfo.LicenseSerialNumber)
                                        {
                                            return new GTemplateSecurityItem(serial2, canAddObjects, canLoadTemplate);
                                        }
                                    }
                                    line = reader.ReadLine();
                                }
                            }
                        }
                        finally
                        {
                            if (fileStream != null)
                            {
                                fileStream.Dispose();
                            }
                        }
                    }
                }
                #endregion
            }
            return null;
        }

        /// <summary>
        /// Builds a new Crypt instance for every line it decrypts.
        /// </summary>
        private string DecryptLine(string input)
        {
            return new Crypt().Decrypt(input);
        }
    }
}
