/*
 * Ties a licence to one removable USB drive by storing an encrypted copy of the drive's hardware
 * serial in a hidden ".usb" folder on that drive. GenerateDongleKey provisions a drive.
 * GetSerialNumberFromRemovableDisks scans attached drives for one whose stored key decrypts to its
 * live serial. On Windows the serial comes from WMI disk associations; on Linux, /dev/sd* devices
 * are filtered with udevadm and mapped to mount points through /etc/mtab. ValidateDongleLicense
 * then reads license.lic from the matched drive, checks it against the serial and the version
 * check, and records the outcome in LicenseApi.LicenseStatus.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Kernel.License;
using System.Management;
using System.Text.RegularExpressions;
using System.Diagnostics;
namespace LicenseControl
{
    public class Dongle
    {
        /// <summary>
        /// Folder under the drive root where ValidateDongleLicense expects license.lic.
        /// </summary>
        public const string licenselicFolder = "Ticket";
        /// <summary>
        /// Name of the encrypted key file inside ".usb"; WriteDongleKeyFile and IsDongleAttached
        /// both build the path from this constant, so they must agree.
        /// </summary>
        public const string dongleKeyFileName = "9872726E944DD37B";
        public Dongle()
        {
        }
        /// <summary>
        /// Returns the root names of removable drives, such as "E:\", in DriveInfo order, skipping
        /// fixed, network and optical drives. The collection is empty when none are present.
        /// </summary>
        public static ObservableCollection<string> ListRemovableDisks()
        {
            // Get all drives
            DriveInfo[] drives = DriveInfo.GetDrives();
            ObservableCollection<string> USBDisks = new ObservableCollection<string>();
            foreach (DriveInfo drive in drives)
            {
                if (drive.DriveType == DriveType.Removable)
                {
                    USBDisks.Add(drive.Name);
                }
            }
            return USBDisks;
        }

        /// <summary>
        /// .usb/9872726E944DD37B dosyasını oluşturur.
        /// </summary>
        public static void GenerateDongleKey(string definedUSB)
        {
            // Only an existing root path is provisioned; otherwise a message is printed and
            // nothing is written.
            if (Directory.Exists(definedUSB))
            {

                // The folder must exist before WriteDongleKeyFile writes into it, and the random
                // files are added to the same folder afterwards.
                CreateHiddenFolder(definedUSB);
                WriteDongleKeyFile(definedUSB);
                LicenseControl.CreateRandomFiles(Path.Combine(definedUSB, ".usb"));
                
                return;
            }
            else
            {
                Console.WriteLine($"Error: {definedUSB} USB Device not connected. Please check the name and if it is plugged.");
                return;
            }
        }
        /// <summary>
        /// Escapes backslashes and single quotes so the argument fits inside the WQL string literal
        /// compared with DeviceID, and DriveType='2' limits the query to removable disks. It walks
        /// logical disk, then partition, then physical drive, takes PNPDeviceID, keeps the text
        /// after its last backslash and drops the final two characters. For example, a segment
        /// "ABC123&amp;0" gives "ABC123". Any WMI exception yields an empty string, which callers
        /// treat as no serial.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        public static string GetUsbDeviceSerialNumber(string driveLetter)
        {
            string? deviceId = driveLetter?.Replace("\\", "\\\\").Replace("'", "\\'");
            string queryString = $"select * from Win32_LogicalDisk where DriveType='2' and DeviceID='{deviceId}'";

            try
            {
                using var moEnum = new ManagementObjectSearcher(queryString).Get().GetEnumerator();
                // Only the first logical disk that yields a PNPDeviceID decides the result; if the
                // regex then fails, "" is returned without trying more disks.
                while (moEnum.MoveNext())
                {
                    ManagementObject mo = (ManagementObject)moEnum.Current;

                    var partition = new ManagementObjectSearcher($"associators of {{{mo.Path}}} where ResultClass=Win32_DiskPartition").Get()
                        .OfType<ManagementObject>()
                        .FirstOrDefault();

                    var drive = new ManagementObjectSearcher($"associators of {{{partition?.Path}}} where ResultClass=Win32_DiskDrive").Get()
                        .OfType<ManagementObject>()
                        .FirstOrDefault();
                    // A missing drive makes diskId null, so the loop moves on to the next logical
                    // disk.
                    string? diskId = drive?["PNPDeviceID"].ToString();
                    if (string.IsNullOrEmpty(diskId))
                        continue;
                    var match = Regex.Match(diskId, @"(?<=\\)[^\\]+$");
                    if (match.Success)
                    {
                        // "..$" removes exactly two trailing characters; a one-character segment
                        // does not match and is returned unchanged.
                        string filePrefix = Regex.Replace(match.Value, @"..$", "");
                        return filePrefix;
                    }
                    return "";
                }
                return string.Empty;

            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Runs "udevadm info --query=property --name=&lt;device&gt;" and returns the value of the
        /// first line starting with "ID_BUS=", so "ID_BUS=usb" gives "usb". ArgumentList with
        /// UseShellExecute false passes the device path as a single argument without shell parsing.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("linux")]
        static string GetUsbDeviceBusLinux(object usbDevice)
        {
            try
            {
                // usbDevice: device path
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "udevadm";
                psi.ArgumentList.Add("info");
                psi.ArgumentList.Add("--query=property");
                psi.ArgumentList.Add("--name=" + (string)usbDevice);
                psi.RedirectStandardOutput = true;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;

                using Process? process = Process.Start(psi);
                if (process != null)
                {
                    using (StreamReader reader = process.StandardOutput)
                    {
                        // Splitting only on '\n' can leave a '\r' on a line, which Trim on the
                        // extracted value removes.
                        string[] propertyLines = reader.ReadToEnd().Split('\n');

                        for (int i = 0; i < propertyLines.Length; i++)
                        {
                            string line = propertyLines[i];
                            if (line.StartsWith("ID_BUS="))
                            {
                                string serialNumber = line.Substring("ID_BUS=".Length).Trim();
                                return serialNumber;
                            }
                        }
                    }
                }
                return string.Empty;
            }
              catch 
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Same udevadm query, but it returns ID_SERIAL_SHORT, so "ID_SERIAL_SHORT=XYZ" gives
        /// "XYZ". It returns empty if the property is absent, the process does not start, or
        /// anything throws.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("linux")]
        static string getUsbDeviceSerialNumberLinuxWithOutputRead(object usbDevice)
        {
            try
            {
                // usbDevice: device path
                using Process? process = Process.Start(new ProcessStartInfo
                {
                    FileName = "udevadm",
                    ArgumentList = { "info", "--query=property", "--name=" + (string)usbDevice },
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                });

                if (process != null)
                {
                    using (StreamReader reader = process.StandardOutput)
                    {
                        string[] propertyLines = reader.ReadToEnd().Split('\n');

                        for (int i = 0; i < propertyLines.Length; i++)
                        {
                            string line = propertyLines[i];
                            if (line.StartsWith("ID_SERIAL_SHORT="))
                            {
                                string serialNumber = line.Substring("ID_SERIAL_SHORT=".Length).Trim();
                                return serialNumber;
                            }
                        }
                    }
                }
                return string.Empty;
            }
            catch
            {

                return string.Empty;
            }
        }
        /// <summary>
        /// Each mtab line holds space-separated fields: source device first, mount path second. The
        /// first line whose device field equals the argument exactly supplies the result, so
        /// "/dev/sdb1 /media/usb vfat ..." maps "/dev/sdb1" to "/media/usb".
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("linux")]
        static string GetMountPoint(object usbDevice)
        {
            string[] mountInfo;
            try
            {
                // An unreadable mtab gives an empty mount point, and the key-file lookup under it
                // then fails.
                mountInfo = File.ReadAllLines("/etc/mtab");
            }
            catch
            {
                return string.Empty;
            }


            foreach (string line in mountInfo)
            {
                string[] tokens = line.Split(' ');
                if (tokens.Length >= 2)
                {
                    if (tokens[0] == (string)usbDevice)
                    {
                        return tokens[1];

                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Reads &lt;root&gt;/.usb/&lt;key file&gt;, decrypts it with LicenseApi.Decrypt, and
        /// compares the trimmed result with the trimmed live serial. A missing file, a decryption
        /// error or a null argument all end in false.
        /// </summary>
        private static bool IsDongleAttached(object definedUSB, object serialNumber)
        {
            try
            {
                if (Kernel.License.LicenseApi.Decrypt(File.ReadAllText(Path.Combine((string)definedUSB, ".usb", dongleKeyFileName))).Trim() == ((string)serialNumber).Trim())
                    return true;
                else
                    return false;
            }
            catch
            {
                // If there is no file.
                return false;
            }
        }
        public static bool ValidateDongleLicense()
        {
            string licenseFile = string.Empty;
            string? serialNumberFromLicenseFile = string.Empty;
            while (true)
            {

                // Slot 0 is the serial and slot 1 the drive root or mount point; both stay null
                // when no dongle matched, which the IsNullOrEmpty test catches.
                string[] serialNumbers = GetSerialNumberFromRemovableDisks();
                serialNumberFromLicenseFile = serialNumbers[0];
                if (string.IsNullOrEmpty(serialNumberFromLicenseFile))
                {
                    LicenseApi.LicenseStatus = LicenseApi.Status.NoDongleDetected;
                    return false;
                }
                var definedUSBDrive = serialNumbers[1];
                // Resetting before the read means a missing license.lic leaves an empty
                // LicenseInfo rather than one from an earlier call.
                LicenseManager._licenseInfo = new LicenseInfo();
                licenseFile = Path.Combine(definedUSBDrive, licenselicFolder, "license.lic");

                if (File.Exists(licenseFile))
                {
                    LicenseManager._licenseInfo = LicenseControl.ReadAndDecryptLicenseInfo(licenseFile);
                    // The licence must name the same serial that the dongle key just confirmed,
                    // binding license.lic to that physical drive.
                    if (LicenseManager._licenseInfo.LicenseRequestNumber.Trim() == serialNumberFromLicenseFile.Trim())
                    {


                        // Only a passing version check sets Valid and initialises the kernel
                        // licence info; a failure reports OutOfDateRange.
                        if (LicenseManager.CheckSmartViewVersion())
                        {
                            LicenseApi.LicenseStatus = LicenseApi.Status.Valid;
                            LicenseManager.InitKernelLicenseInfo();
                            return true;
                        }
                        else
                            LicenseApi.LicenseStatus = LicenseApi.Status.OutOfDateRange;
                        return false;

                    }
                    else
                    {
                        // A serial mismatch, like a missing license.lic below, also reports
                        // OutOfDateRange; only the absence of any matching dongle reports
                        // NoDongleDetected.
                        LicenseApi.LicenseStatus = LicenseApi.Status.OutOfDateRange;
                        return false;
                    }

                }

                LicenseApi.LicenseStatus = LicenseApi.Status.OutOfDateRange;
                return false;
            }

        }




        /// <summary>
        /// Removable disk listesindeki disklerden, .usb/9872726E944DD37B icine yazılan key'i okuyup, USB Serial Number'ı döner.
        /// </summary>
        public static string[] GetSerialNumberFromRemovableDisks()
        {


            // Two-slot result: the serial and its drive root or mount point, left as nulls when no
            // drive matches.
            string[] cikti = new string[2];

            // The Linux branch is chosen by the OSVersion text containing "Unix"; otherwise only
            // Windows is scanned, and any other platform returns the empty result.
            if (Environment.OSVersion.ToString().Contains("Unix"))
            {
                try
                {
                    // "sd*" returns both whole disks and partitions, such as sdb and sdb1, and
                    // each is checked in turn; the first that passes the bus, serial and key
                    // checks wins.
                    string[] devices = Directory.GetFiles("/dev/", "sd*");
                    for (int i = 0; i < devices.Length; i++)
                    {
                        string device = devices[i];

                        if (GetUsbDeviceBusLinux(device) == "usb")
                        {
                            string serialNumber = getUsbDeviceSerialNumberLinuxWithOutputRead(device);
                            if (!string.IsNullOrEmpty(serialNumber))
                            {
                                string mountPoint = GetMountPoint(device);
                                if (IsDongleAttached(mountPoint, serialNumber))
                                {
                                    cikti[0] = serialNumber;
                                    cikti[1] = mountPoint;
                                    return cikti;

                                }
                            }
                            else
                            {
                                // A device on the usb bus with no readable serial is reported and
                                // skipped.
                                Console.WriteLine($"Unable to retrieve USB serial number for {device}.");
                                continue;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            else if (OperatingSystem.IsWindows())
            {
                // The first removable drive whose key file decrypts to its own serial wins; drives
                // without a serial are skipped silently.
                ObservableCollection<string> usbDrives = ListRemovableDisks();
                foreach (string usbDrive in usbDrives)
                {
                    string serialNumber = GetUsbDeviceSerialNumber(usbDrive);
                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        if (IsDongleAttached(usbDrive, serialNumber))
                        {
                            cikti[0] = serialNumber;
                            cikti[1] = usbDrive;
                            return cikti;


                        }
                    }
                }

            }
            return cikti;
        }
        /// <summary>
        /// Encrypts the serial from GetUsbDeviceSerialNumber and writes it, replacing any existing
        /// key file.
        /// </summary>
        static string WriteDongleKeyFile(object m)
        {
            string path = System.IO.Path.Combine((string)m, ".usb", dongleKeyFileName);
            string x4 = GetUsbDeviceSerialNumber((string)m);
            File.WriteAllText(path, LicenseApi.Encrypt(x4));
            return path;
        }
        /// <summary>
        /// Creates ".usb" only when it is absent and adds Hidden while keeping its other
        /// attributes; an existing folder is left untouched.
        /// </summary>
        static void CreateHiddenFolder(object m)
        {


            string path = System.IO.Path.Combine((string)m, ".usb");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
                System.IO.File.SetAttributes(path, System.IO.File.GetAttributes(path) | System.IO.FileAttributes.Hidden);
            }
        }
    }
}
