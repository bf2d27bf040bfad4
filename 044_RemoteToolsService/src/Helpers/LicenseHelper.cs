/*
 * Bridges the service's license requests to two license back ends, LicenseApi on Windows and
 * LicenseManager elsewhere. Both paths report their result through LicenseApi.LicenseStatus, which
 * is read back after each check. The public methods return license fields as a string map, give a
 * hardware or dongle identifier, report or validate the status, test whether a license file
 * exists, and block the license. Validation writes received bytes to one of three places, chosen
 * by the dongle flag and the current status: a ticket file in the shared location, a dongle
 * folder, or an unblock call when the bytes hold an encrypted unblock code. Copying to a dongle
 * opens folder permissions for the write, then narrows them to read access again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using Google.Protobuf.Collections;
using Kernel.License;
using LicenseControl;

namespace RemoteToolsService.Helpers
{
    public class LicenseHelper
    {
        /// <summary>
        /// Builds a string map of license details after running a fresh check. On Windows the keys
        /// are status, every pair from LicenseApi.ReadFields, and an optional ExpirationDate. On
        /// other platforms a fixed set of keys is filled from LicenseManager._licenseInfo.
        /// MapField.Add throws on a repeated key, so ReadFields must not return a key named status
        /// or ExpirationDate.
        /// </summary>
        public static MapField<string, string> GetLicenseInfo()
        {
            MapField<string, string> result = new();

            LicenseApi.Status status = LicenseApi.Status.Ok;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Status is set to Ok before the check, so the value read back afterwards starts
                // from Ok rather than from whatever an earlier call left.
                LicenseApi.LicenseStatus = LicenseApi.Status.Ok;
                LicenseApi.CheckLicense();
                Dictionary<string, string> fields = LicenseApi.ReadFields();
                status = LicenseApi.LicenseStatus;
                result.Add("status", status.ToString());

                foreach (KeyValuePair<string, string> pair in fields)
                    result.Add(pair.Key, pair.Value);

                // The expiration is sent as UTC ticks, the count of 100-nanosecond intervals, as a
                // decimal string; a moment one second later gives a value larger by 10,000,000.
                if (LicenseApi.ExpirationDate != null)
                {
                    DateTime dt = (DateTime)LicenseApi.ExpirationDate;
                    dt = dt.ToUniversalTime();
                    string date = dt.Ticks.ToString();
                    result.Add("ExpirationDate", date);
                }
            }
            else
            {
                // This branch runs LicenseManager's check but still reads the result from
                // LicenseApi.LicenseStatus, as the Windows branch does.
                LicenseApi.LicenseStatus = LicenseApi.Status.Ok;
                LicenseManager.CanRunSmartViewRuntime();
                status = LicenseApi.LicenseStatus;
                result.Add("status", status.ToString());
                // Counts and flags go through ToString, so booleans arrive as True or False.
                result.Add("tags", LicenseManager._licenseInfo.NumberOfTags.ToString());
                result.Add("clients", LicenseManager._licenseInfo.NumberOfClients.ToString());
                result.Add("type", LicenseManager._licenseInfo.LicenseType.ToString());
                result.Add("serialnumber", LicenseManager._licenseInfo.LicenseSerialNumber);
                result.Add("version", LicenseManager._licenseInfo.LicenseVersion);
                result.Add("educational", LicenseManager._licenseInfo.IsEducational.ToString());
                result.Add("trial", LicenseManager._licenseInfo.IsTrial.ToString());
                if (LicenseManager._licenseInfo.ExpirationDate != null)
                {
                    DateTime dt = (DateTime)LicenseManager._licenseInfo.ExpirationDate;
                    dt = dt.ToUniversalTime();
                    string date = dt.Ticks.ToString();
                    result.Add("ExpirationDate", date);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the dongle identifier when a hardware key is in use, otherwise the machine
        /// request number; encrypted passes either one through LicenseApi.Encrypt.
        /// </summary>
        public static string GetHardwareId(bool encrypted)
        {
            if (LicenseApi.IsHardkey)
                return GetDongleInfo(encrypted);
            else
                return GetRequestNumber(encrypted);
        }

        private static string GetRequestNumber(bool encrypted)
        {
            string requestNumber = string.Empty;
            // Linux takes the identifier from LicenseControl; every other platform asks LicenseApi
            // for it.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                requestNumber = LicenseControl.LicenseControl.GetMachineIdentifier();
            }
            else
            {
                requestNumber = LicenseApi.GetRequestNumber();
            }

            if (encrypted)
                return LicenseApi.Encrypt(requestNumber);
            return requestNumber;
        }

        /// <summary>
        /// On both platforms a missing dongle yields the plain text DongleNotFound, returned
        /// unencrypted even when encrypted is true, so callers can compare it directly.
        /// </summary>
        private static string GetDongleInfo(bool encrypted)
        {
            string info;
            info = string.Empty;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // Element 0 of the removable-disk result is taken as the serial, while ReadCode
                // uses element 1 of the same call as the dongle folder; a null or empty serial
                // counts as no dongle.
                info = Dongle.GetSerialNumberFromRemovableDisks()[0];

                if (string.IsNullOrEmpty(info))
                    return "DongleNotFound";
            }
            else
            {
                // The signature gets a ;hk suffix, so a signature ABC becomes ABC;hk; the
                // not-found test uses Contains because the suffix is already attached.
                info = LicenseApi.GetDongleSignature() + ";hk";

                if (info.Contains("DongleNotFound"))
                {
                    return "DongleNotFound";
                }
            }

            if (encrypted)
                return LicenseApi.Encrypt(info);

            return info;

        }

        /// <summary>
        /// Runs the platform's check and returns LicenseApi.LicenseStatus as its integer enum
        /// value. Unlike GetLicenseInfo, the status is not reset to Ok first, so the check starts
        /// from the status the previous call left.
        /// </summary>
        public static int GetLicenseStatus()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                LicenseManager.CanRunSmartViewRuntime();
            }
            else
            {
                LicenseApi.CheckLicense();
            }

            return (int)(LicenseApi.LicenseStatus);
        }

        /// <summary>
        /// On Windows, looks for the ticket file in a folder that depends on the license type: the
        /// dongle signature is used as the folder path for hardware keys, the shared location
        /// otherwise. Other platforms defer entirely to LicenseManager.CheckLicenseLicExists.
        /// </summary>
        public static bool HasLicense()
        {
            string licenseLocation;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                if (LicenseApi.IsHardkey)
                    licenseLocation = LicenseApi.GetDongleSignature();
                else
                    licenseLocation = LicenseApi.GetSharedLocation();
            }
            else
            {
                return LicenseManager.CheckLicenseLicExists();
            }

            string fullPath = Path.Combine(licenseLocation, "QuamelinSmartViewLicense.Ticket");
            // A missing folder returns false before the file test; Path.Combine above only builds
            // a string and does not touch the disk.
            if (!Directory.Exists(licenseLocation))
                return false;
            return File.Exists(fullPath);
        }

        /// <summary>
        /// Applies license bytes from a client and returns -1 when LicenseApi.LicenseStatus ends as
        /// Ok, 1 when a hardware key is in use but no dongle is found, and 0 in every other case,
        /// since status keeps its start value.
        /// </summary>
        public static int ValidateLicense(byte[] bytes)
        {
            int status = 0;
            // The cache reset and product name come before any branch, so every LicenseApi call
            // that follows works against that product.
            LicenseApi.ResetCache();
            LicenseApi.Product = "QuamelinSmartViewLicense";
            // The handler is picked from state read before anything is written: a hardware key
            // copies the bytes to the dongle, a Wrong_expiration_code status treats them as an
            // encrypted unblock code, and any other status stores them as the license file.
            if (LicenseApi.IsHardkey)
            {
                string code = ReadCode(bytes);
                if (code == "DongleNotFound")
                {
                    return 1;
                }
            }
            else if (LicenseApi.LicenseStatus == LicenseApi.Status.Wrong_expiration_code)
            {
                ModifyLicenseLic(bytes);
            }
            else
                SaveFiles(bytes);

            // The status read here is whatever the chosen handler left in
            // LicenseApi.LicenseStatus.
            if (LicenseApi.LicenseStatus == LicenseApi.Status.Ok)
                return -1;
            return status;
        }

        /// <summary>
        /// Writes the bytes as the license file, then loads it. A null argument does nothing; any
        /// other object must be a byte array, or the cast throws InvalidCastException.
        /// </summary>
        private static void SaveFiles(Object o)
        {
            if (o != null)
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // If the shared folder does not exist, the FileStream constructor below throws
                    // DirectoryNotFoundException, and the exception reaches the caller.
                    string commonAppDataPath = LicenseApi.GetSharedLocation();
                    string _licensePath = "QuamelinSmartViewLicense.Ticket";
                    string path = Path.Combine(commonAppDataPath, _licensePath);
                    if (Directory.Exists(commonAppDataPath))
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }

                    using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        fileStream.Write((byte[])o, 0, ((byte[])o).Length);
                    }

                    // Activation only proceeds when ReadFields yields a non-empty ActivationCode;
                    // otherwise the method returns with the file saved and Activate not called.
                    Dictionary<string, string> fields = LicenseApi.ReadFields();
                    if (!fields.TryGetValue("ActivationCode", out var code))
                        return;

                    if (string.IsNullOrEmpty(code))
                        return;

                    LicenseApi.ActivationCode = code;
                    LicenseApi.Activate(LicenseApi.ActivationCode);

                    // The expiration code is looked up under ExpirtationCode first and under
                    // ExpirationCode only when that key is absent; if neither holds a non-empty
                    // value, no expiration code is applied.
                    if (!fields.TryGetValue("ExpirtationCode", out var expirationCode))
                    {
                        fields.TryGetValue("ExpirationCode", out expirationCode);
                    }

                    if (!string.IsNullOrEmpty(expirationCode))
                    {
                        LicenseApi.ApplyExpirationCode(expirationCode);
                        LicenseApi.ExpirationCode = null;
                    }
                }
                else
                {
                    // On other platforms the bytes replace the file at
                    // LicenseManager.licenseLicPath, and LicenseManager's runtime check runs right
                    // after the write.
                    string licensePath = LicenseManager.licenseLicPath;
                    if (File.Exists(licensePath))
                    {
                        File.Delete(licensePath);
                    }

                    using (FileStream fileStream = new FileStream(licensePath, FileMode.Create, FileAccess.Write))
                    {
                        fileStream.Write((byte[])o, 0, ((byte[])o).Length);
                    }

                    LicenseManager.CanRunSmartViewRuntime();
                }
            }
        }

        /// <summary>
        /// Replaces a folder's permissions with a single grant and returns true once the rules are
        /// saved or chmod exits with 0. On Windows every rule is removed, inheritance is cut, and
        /// Everyone gets Read, plus Write when write is set and delete rights when delete is set.
        /// On Linux the mode becomes 777 if either flag is set, otherwise 555. A missing folder,
        /// any exception, or another platform gives false.
        /// </summary>
        private static bool AddOrSetDirAccessRule(object path, bool write = false, bool delete = false)
        {
            if (!Directory.Exists((string)path))
                return false;

            try
            {
                //windows
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo((string)path);
                    System.Security.AccessControl.DirectorySecurity directorySecurity = System.IO.FileSystemAclExtensions.GetAccessControl(directoryInfo);
                    // GetAccessRules returns a separate collection, so removing rules from
                    // directorySecurity during the loop does not disturb the enumeration; a rule
                    // that cannot be removed is skipped.
                    System.Collections.IEnumerator enumerator = directorySecurity.GetAccessRules(includeExplicit: true, includeInherited: true, typeof(System.Security.Principal.NTAccount)).GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Security.AccessControl.FileSystemAccessRule fileSystemAccessRule = (System.Security.AccessControl.FileSystemAccessRule)enumerator.Current;
                            try
                            {
                                directorySecurity.RemoveAccessRule(fileSystemAccessRule);
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator is System.IDisposable disposable)
                        {
                            disposable.Dispose();
                        }
                    }

                    // Inheritance is cut without copying inherited rules and saved before the
                    // grant is added, so only the Everyone rule added below remains.
                    directorySecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
                    System.IO.FileSystemAclExtensions.SetAccessControl(directoryInfo, directorySecurity);
                    // Example: write true and delete false gives Read | Write; both false leaves
                    // Read only, which is how CopyLicense locks a folder again.
                    System.Security.AccessControl.FileSystemRights fileSystemRights = System.Security.AccessControl.FileSystemRights.Read;
                    if (write)
                    {
                        fileSystemRights |= System.Security.AccessControl.FileSystemRights.Write;
                    }

                    if (delete)
                    {
                        fileSystemRights |= System.Security.AccessControl.FileSystemRights.DeleteSubdirectoriesAndFiles | System.Security.AccessControl.FileSystemRights.Delete;
                    }

                    System.Security.Principal.SecurityIdentifier identity = new(System.Security.Principal.WellKnownSidType.WorldSid, null);
                    directorySecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(identity, fileSystemRights, System.Security.AccessControl.AccessControlType.Allow));
                    System.IO.FileSystemAclExtensions.SetAccessControl(directoryInfo, directorySecurity);
                    return true;
                }
                else
                {
                    // linux
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        string arg;
                        // Either flag makes the folder writable for all users; with neither, 555
                        // leaves read and traverse rights for all.
                        if (write || delete)
                        {
                            arg = "777";
                        }
                        else
                        {
                            arg = "555";
                        }

                        System.Diagnostics.Process process = new();
                        process.StartInfo.FileName = "chmod";
                        process.StartInfo.ArgumentList.Add(arg);
                        process.StartInfo.ArgumentList.Add((string)path);
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();
                        process.WaitForExit();
                        return process.ExitCode == 0;

                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// File counterpart of AddOrSetDirAccessRule with a fixed grant. On Windows all rules are
        /// removed, inheritance is cut, and Everyone gets read, write, append, attribute and
        /// read-permission rights but no delete right. On Linux the mode becomes 666. A missing
        /// file, an exception or another platform gives false.
        /// </summary>
        private static bool AddOrSetFileAccessRule(object path)
        {
            if (!File.Exists((string)path))
                return false;

            try
            {
                //windows
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo((string)path);
                    System.Security.AccessControl.FileSecurity fileSecurity = System.IO.FileSystemAclExtensions.GetAccessControl(fileInfo);
                    System.Collections.IEnumerator enumerator = fileSecurity.GetAccessRules(includeExplicit: true, includeInherited: true, typeof(System.Security.Principal.NTAccount)).GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            System.Security.AccessControl.FileSystemAccessRule fileSystemAccessRule = (System.Security.AccessControl.FileSystemAccessRule)enumerator.Current;
                            try
                            {
                                fileSecurity.RemoveAccessRule(fileSystemAccessRule);
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator is System.IDisposable disposable)
                        {
                            disposable.Dispose();
                        }
                    }

                    fileSecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
                    System.IO.FileSystemAclExtensions.SetAccessControl(fileInfo, fileSecurity);
                    System.Security.Principal.SecurityIdentifier identity = new(System.Security.Principal.WellKnownSidType.WorldSid, null);
                    fileSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(identity, System.Security.AccessControl.FileSystemRights.ReadData | System.Security.AccessControl.FileSystemRights.WriteData | System.Security.AccessControl.FileSystemRights.AppendData | System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes | System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes | System.Security.AccessControl.FileSystemRights.ReadAttributes | System.Security.AccessControl.FileSystemRights.WriteAttributes | System.Security.AccessControl.FileSystemRights.ReadPermissions, System.Security.AccessControl.AccessControlType.Allow));
                    System.IO.FileSystemAclExtensions.SetAccessControl(fileInfo, fileSecurity);
                    return true;
                }
                else
                {
                    // linux
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        System.Diagnostics.Process process = new();
                        process.StartInfo.FileName = "chmod";
                        process.StartInfo.ArgumentList.Add("666");
                        process.StartInfo.ArgumentList.Add((string)path);
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();
                        process.WaitForExit();
                        return process.ExitCode == 0;

                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Finds the dongle folder and copies the license bytes into it. Returns DongleNotFound
        /// when the lookup reports it, and an empty string after a copy, which ValidateLicense
        /// treats as success.
        /// </summary>
        private static string ReadCode(Object o)
        {
            string response;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                response = Dongle.GetSerialNumberFromRemovableDisks()[1];
            else
                response = LicenseApi.GetDongleTicketFolder();

            if (response == "DongleNotFound")
                return response;

            CopyLicense(o, response);
            return string.Empty;
        }

        /// <summary>
        /// Writes the license bytes onto the dongle, then narrows permissions. On Linux the file is
        /// Ticket/license.lic under the given folder, and the key folder is usb under that folder.
        /// On Windows the ticket file sits directly in the folder, and the key folder is usb at the
        /// drive root. A null o does nothing.
        /// </summary>
        private static void CopyLicense(Object o, object code)
        {
            if (o != null)
            {
                string ticketFolder = string.Empty;
                string userCodeFolderPath = string.Empty;
                string licenseCodePath;

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    userCodeFolderPath = Path.Combine((string)code, "usb");
                    ticketFolder = Path.Combine((string)code, "Ticket");
                    licenseCodePath = Path.Combine(ticketFolder, "license.lic");

                    // A missing Ticket folder is created; an existing one is first opened for
                    // write and delete so that the old license.lic can be removed.
                    if (!Directory.Exists(ticketFolder))
                    {
                        Directory.CreateDirectory(ticketFolder);
                    }
                    else
                    {
                        AddOrSetDirAccessRule(ticketFolder, true, true);

                        if (File.Exists(licenseCodePath))
                        {
                            File.Delete(licenseCodePath);
                        }
                    }
                }
                else
                {
                    string root = Path.GetPathRoot((string)code);
                    if (!string.IsNullOrEmpty(root))
                        userCodeFolderPath = Path.Combine(root, "usb");

                    string licensePath = "QuamelinSmartViewLicense.Ticket";
                    licenseCodePath = Path.Combine((string)code, licensePath);
                    // If the folder does not exist, it is neither opened nor cleared, and the
                    // FileStream below throws.
                    if (Directory.Exists((string)code))
                    {
                        AddOrSetDirAccessRule((string)code, true, true);

                        if (File.Exists(licenseCodePath))
                        {
                            File.Delete(licenseCodePath);
                        }
                    }
                }

                // The permission changes run inside the using block after the bytes are written,
                // while the new file is still open.
                using (FileStream fileStream = new FileStream(licenseCodePath, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write((byte[])o, 0, ((byte[])o).Length);

                    // Each file in the usb folder gets the fixed file grant, and then the folder
                    // itself is set to read-only access.
                    if (Directory.Exists(userCodeFolderPath))
                    {
                        string[] filesKeys = Directory.GetFiles(userCodeFolderPath);

                        for (int i = 0; i < filesKeys.Length; i++)
                        {
                            var key = filesKeys[i];
                            AddOrSetFileAccessRule(key);
                        }

                        AddOrSetDirAccessRule(userCodeFolderPath);
                    }

                    AddOrSetFileAccessRule(licenseCodePath);

                    // ticketFolder is set only on Linux, so this locks the Ticket folder there and
                    // the folder passed as code on Windows, undoing the write and delete access
                    // opened before the copy.
                    if (!string.IsNullOrEmpty(ticketFolder))
                        AddOrSetDirAccessRule(ticketFolder);
                    else
                        AddOrSetDirAccessRule(code);
                }
            }
        }

        /// <summary>
        /// Reads the bytes as UTF-8 text, decrypts it with LicenseApi into a hardware id, and
        /// unblocks that id through the platform's back end. A null argument does nothing.
        /// </summary>
        private static void ModifyLicenseLic(Object bytes)
        {
            if (bytes != null)
            {
                string str = Encoding.UTF8.GetString((byte[])bytes);
                string huid = LicenseApi.Decrypt(str);
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    LicenseManager.UnblockComputer(huid);
                else
                    LicenseApi.UnBlock(huid);
            }
        }

        /// <summary>
        /// Blocks the license and returns the code the block produced, encrypted on request. On
        /// Linux nothing is blocked when LicenseApi.LicenseStatus is already BlockedLicense, and
        /// the empty string is returned as is or passed to Encrypt. Windows always calls
        /// LicenseApi.Block.
        /// </summary>
        public static string BlockLicense(bool encrypted)
        {
            string code = string.Empty;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                if (LicenseApi.LicenseStatus != LicenseApi.Status.BlockedLicense)
                {
                    code = LicenseManager.BlockComputer();
                }
            }
            else
            {
                code = LicenseApi.Block();
            }

            if (encrypted)
                code = LicenseApi.Encrypt(code);

            return code;
        }
    }
}
