/*
 * Works out the template security limits for the current license. Without a license serial it
 * returns null. If the document's own serialNumber equals the license serial, it grants both flags
 * as true. Otherwise it scans the template licenses file one line at a time, decrypting each line
 * with DecryptField, and builds the item from the first record matching both this document's Guid
 * and the license serial.
 */
using System;
using System.IO;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using ConfigSuite.Security;
using Editors;

using ProjectInfo = Kernel.ProjectInfo;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        Graphics.Objects.Properties.GTemplateSecurityItem LoadTemplateSecurityItem()
        {
            if (String.IsNullOrEmpty(ProjectInfo.LicenseInfo.LicenseSerialNumber))
            {
                return null;
            }

            // This match returns before the file is touched, so no licenses file is needed in this
            // case.
            if (serialNumber == ProjectInfo.LicenseInfo.LicenseSerialNumber)
            {
                return new Graphics.Objects.Properties.GTemplateSecurityItem(serialNumber, true, true);
            }

            var templateLicensesPath = Paths.TemplateLicensesPath;

            if (!File.Exists(templateLicensesPath))
            {
                return null;
            }

            using (var fileStream = File.Open(templateLicensesPath, FileMode.Open))
            using (var streamReader = new StreamReader(fileStream))
            {
                try
                {
                    var message = streamReader.ReadLine();

                    while (message != null)
                    {
                        // Each decrypted line is read as id&serial&warning&require.
                        message = DecryptField(message);

                        if (!message.Contains("&"))
                        {
                            message = streamReader.ReadLine();
                            continue;
                        }

                        var split = message.Split('&');

                        // Lines with fewer than four '&'-separated fields are skipped, and any
                        // fields after the fourth are ignored.
                        if (split.Length <= 3)
                        {
                            message = streamReader.ReadLine();
                            continue;
                        }

                        string id = split[0];
                        string licenseSerialNumber = split[1];
                        bool warningLimitation = false;
                        // If parsing fails, TryParse leaves the flag false, so "yes" or an empty
                        // field counts as false.
                        bool.TryParse(split[2], out warningLimitation);
                        bool requireLimitation = false;
                        bool.TryParse(split[3], out requireLimitation);

                        // The id is compared with the Guid in its ToString form, and the first
                        // matching line wins.
                        if (id == Guid.ToString() && licenseSerialNumber == ProjectInfo.LicenseInfo.LicenseSerialNumber)
                        {
                            var securityItem = new Objects.Properties.GTemplateSecurityItem(
                                licenseSerialNumber, warningLimitation,
                                requireLimitation);
                            return securityItem;
                        }
                        else
                        {
                            message = streamReader.ReadLine();
                        }
                    }
                }
                finally
                {
                    if (streamReader != null) streamReader.Dispose();
                }
            }

            // Reached when the file ends without a matching record.
            return null;
        }

        string DecryptField(string text)
        {
            // A new Crypt is made for each field, once per line read.
            var crypt = new Crypt();
            return crypt.Decrypt(text);
        }
    }
}
