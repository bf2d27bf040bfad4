/*
 * Decides whether the program may run by checking a hardware key, a per-machine block file, a
 * trial record or an encrypted license.lic file, and publishes the outcome through
 * LicenseApi.LicenseStatus and the kernel's static license fields. CanRunSmartViewRuntime is the
 * entry point and picks one of these paths under a shared lock. The license.lic path loads a
 * LicenseInfo into the static _licenseInfo that every Check method then reads. The trial path
 * parses a pipe-separated encrypted record that SaveLicenseInfo writes. The update methods change
 * _licenseInfo in memory and write it straight back to license.lic.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ConfigSuite;
using Configuration = ConfigSuite.Configuration;
using Kernel;
using Kernel.License;
using Kernel.ProjectInfo;
using static System.Text.RegularExpressions.Regex;

namespace LicenseControl
{
    public class LicenseManager
    {
        /// <summary>
        /// Shared license state. CheckLicenseLicExists or UnblockData replace it as a whole, so
        /// every Check method sees whichever was loaded last, and the update methods persist it to
        /// licenseLicPath.
        /// </summary>
        public static LicenseInfo _licenseInfo = new LicenseInfo();
        public const string fileLicenseInfoName = "BFCD4EF5E5AD83DC";
        public const string fileLicenseBlockedName = "3FC844A658135741";

        public static string licenseLicPath = System.IO.Path.Combine(Kernel.Helpers.Paths.InstallPath, "license.lic");

        private static string _licenseBlockedFilePath = System.IO.Path.Combine("/etc/.licenses", fileLicenseBlockedName);
        private static string _licenseInfoFilePath = System.IO.Path.Combine("/etc/.licenses", fileLicenseInfoName);

        /// <summary>
        /// Set to true once CanRunSmartViewRuntime finishes by any path, including an exception,
        /// and polled by CheckLicenseWaiting.
        /// </summary>
        private static bool _isCheckLicence = false;

        /// <summary>
        /// Guards the block file and the trial record. Monitor locks are re-entrant, so
        /// CanRunSmartViewRuntime can call CheckBlocked and WriteFirstLicenseTrial can call
        /// SaveLicenseInfo while already holding it.
        /// </summary>
        private static readonly object Lock = new();

        public static bool CanRunSmartViewLicenseLic(string version)
        {
            LicenseApi.LicenseStatus = LicenseApi.Status.InvalidLicense;

            Console.WriteLine("license: status code: 0x3A9B2C.");
            // This must come first: it loads _licenseInfo, which every later check reads.
            if (!CheckLicenseLicExists()) return false;

            Console.WriteLine("license: status code: 0x5DE1F2.");
            // Stamps the current UTC time as the last start and saves the whole record back to
            // license.lic before the date checks run.
            UpdateLastStartedRuntimeDate();

            LicenseApi.LicenseStatus = LicenseApi.Status.InvalidLicense;

            Console.WriteLine("license: status code: 0x6C4D5E.");
            if (!CheckLicenseLicGeneratedDate())
                return false;


            Console.WriteLine("license: status code: 0x2D6E7F.");

            if (!CheckLastStartedRuntimeDate())
            {
                UpdateLastStartedRuntimeDate();
                return false;
            }


            Console.WriteLine("license: status code: 0x1A3B4C.");
            // Binds the license to this machine. A mismatch is saved with a fresh start stamp
            // before failing.
            if (!CheckRequestNumberId())
            {
                UpdateLastStartedRuntimeDate();
                return false;
            }


            // trial license
            if (_licenseInfo.IsTrial)
            {
                if (CheckExpirationDate())
                {
                    LicenseApi.LicenseStatus = LicenseApi.Status.TrialValid;
                    // This must run before CheckSmartViewVersion, which reads the kernel's
                    // LicenseVersion rather than _licenseInfo.
                    InitKernelLicenseInfo();
                    if (CheckSmartViewVersion())
                        return true;

                    Console.WriteLine("license: status code: 0x4F0C8A.");
                    return false;
                }

                LicenseApi.LicenseStatus = LicenseApi.Status.TrialExpired;
                UpdateLastStartedRuntimeDate();
                return false;
            }

            if (CheckExpirationDate())
            {
                LicenseApi.LicenseStatus = LicenseApi.Status.Valid;
                InitKernelLicenseInfo();
                if (CheckSmartViewVersion())
                    return true;

                Console.WriteLine("license: status code: 0x6C4D5E.");
                return false;
            }

            LicenseApi.LicenseStatus = LicenseApi.Status.Expired;
            return false;
        }

        public static bool CheckLicenseLicExists()
        {
            // Both license.lic and the trial record under /etc/.licenses must exist. Otherwise
            // _licenseInfo is left unchanged.
            if (!System.IO.File.Exists(licenseLicPath))
                return false;

            if (!System.IO.File.Exists(_licenseInfoFilePath))
                return false;

            _licenseInfo = LicenseControl.ReadAndDecryptLicenseInfo(licenseLicPath);

            if (_licenseInfo != null)
                return true;

            return false;
        }


        /// <summary>
        /// Passes only when the generation date is set and strictly earlier than UtcNow, so a null
        /// date or a future date fails.
        /// </summary>
        public static bool CheckLicenseLicGeneratedDate()
        {
            var date = _licenseInfo.LicenseGeneratedDate;
            var now = DateTime.UtcNow;

            if (date != null && date.Value < now)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as the generation date: a null or future last-start stamp fails.
        /// </summary>
        public static bool CheckLastStartedRuntimeDate()
        {
            var date = _licenseInfo.LastRuntimeStartedTime;
            var now = DateTime.UtcNow;

            if (date != null && date.Value < now)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passes only while the expiry date is set and strictly later than UtcNow.
        /// </summary>
        public static bool CheckExpirationDate()
        {
            var date = _licenseInfo.ExpirationDate;
            var now = DateTime.UtcNow;

            if (date != null && date.Value > now)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The stored request number and the machine identifier are trimmed and compared with
        /// ordinal, case-sensitive equality. A null request number fails before the identifier is
        /// read.
        /// </summary>
        public static bool CheckRequestNumberId()
        {
            if (_licenseInfo.LicenseRequestNumber == null)
                return false;

            if (_licenseInfo.LicenseRequestNumber.Trim() != LicenseControl.GetMachineIdentifier().Trim())
                return false;

            return true;
        }

        public static void UpdateLastStartedRuntimeDate()
        {
            _licenseInfo.LastRuntimeStartedTime = DateTime.UtcNow;
            LicenseControl.SaveLicenseToFile(licenseLicPath, _licenseInfo);
        }

        /// <summary>
        /// The new expiry is the given date plus 30 days, and it is saved to license.lic at once.
        /// </summary>
        public static void SetExpirationDateTrial(DateTime date)
        {
            _licenseInfo.ExpirationDate = date.AddDays(30);
            LicenseControl.SaveLicenseToFile(licenseLicPath, _licenseInfo);
        }


        public static void UpdateLicenseRequestNumber(string requestNumber)
        {
            _licenseInfo.LicenseRequestNumber = requestNumber;
            LicenseControl.SaveLicenseToFile(licenseLicPath, _licenseInfo);
        }

        /// <summary>
        /// Sets up the trial record on first use. Any exception is swallowed, so a failed step
        /// leaves whatever already exists on disk.
        /// </summary>
        public static void WriteFirstLicenseTrial()
        {

            lock (Lock)
            {
                try
                {
                    string path = "/etc/.licenses";

                    // The directory is marked hidden and filled by CreateRandomFiles only when it
                    // is first created.
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);

                        FileAttributes attributes = System.IO.File.GetAttributes(path);

                        attributes = attributes | FileAttributes.Hidden;

                        System.IO.File.SetAttributes(path, attributes);
                        LicenseControl.CreateRandomFiles(path);
                    }

                    if (!System.IO.File.Exists(_licenseInfoFilePath))
                    {
                        // An empty file is created first because SaveLicenseInfo writes nothing
                        // when the file is missing.
                        System.IO.File.Create(_licenseInfoFilePath).Close();
                    }

                    // A record is written only when the file is empty, so later calls keep the
                    // existing trial dates. The first record holds now, now, now plus 30 days,
                    // false, 64000 and 32.
                    if (string.IsNullOrEmpty(System.IO.File.ReadAllText(_licenseInfoFilePath)))
                    {
                        var now = DateTime.UtcNow;
                        var lastStartedTime = now;
                        var expiryDate = now.AddDays(30);

                        SaveLicenseInfo(now, lastStartedTime, expiryDate, false, 64000, 32);
                    }
                }
                catch (Exception)
                {
                }                
            }
        }

        /// <summary>
        /// The order of checks sets the precedence: hardware key first, then the block file, then
        /// the trial record when license.lic is absent, then license.lic. Any exception sets
        /// InvalidLicense and returns false.
        /// </summary>
        public static bool CanRunSmartViewRuntime()
        {
            lock (Lock)
            {
                try
                {
                    // On this path neither the block file nor the license files are consulted.
                    if (Kernel.License.LicenseApi.IsHardkey)
                    {
                        var dongleResult = CheckDongle();
                        _isCheckLicence = true;
                        return dongleResult;
                    }

                    // A true result here means the block file decrypts to this machine's key, and
                    // the status is then set to Expired.
                    if (CheckBlocked())
                    {
                        LicenseApi.LicenseStatus = LicenseApi.Status.Expired;
                        _isCheckLicence = true;
                        return false;
                    }

                    if (!System.IO.File.Exists(licenseLicPath) && System.IO.File.Exists(_licenseInfoFilePath))
                    {
                        var trialResult = UnblockData();
                        _isCheckLicence = true;
                        return trialResult;
                    }


                    var result = CanRunSmartViewLicenseLic(Configuration.Version.JalleTixVersion);
                    _isCheckLicence = true;

                    return result;
                }
                catch (Exception)
                {
                    LicenseApi.LicenseStatus = Kernel.License.LicenseApi.Status.InvalidLicense;
                    return false;
                }
                finally
                {
                    _isCheckLicence = true;
                }
            }
        }

        private static bool UnblockData()
        {
            // The decrypted record is generated|lastStarted|expiry|isTrial|tags|clients, in the
            // order SaveLicenseInfo writes it. Convert parses each field in the current culture.
            var date = LicenseApi.Decrypt(System.IO.File.ReadAllText(_licenseInfoFilePath));

            if (string.IsNullOrEmpty(date))
            {
                return false;
            }

            var dates = date.Split('|');

            if (dates.Length == 0)
            {
                return false;
            }

            var generationDate = Convert.ToDateTime(dates[0]);
            var lastStartedTime = Convert.ToDateTime(dates[1]);
            var expiryDate = Convert.ToDateTime(dates[2]);
            var IsTrial = Convert.ToBoolean(dates[3]);
            var NumberOfTags = Convert.ToInt32(dates[4]);
            var NumberOfClients = Convert.ToInt32(dates[5]);

            // The in-memory info is always marked as a trial with "TRIAL" serial and version,
            // whatever the stored IsTrial field says. That version lets CheckSmartViewVersion
            // pass.
            _licenseInfo = new LicenseInfo
            {
                NumberOfTags = NumberOfTags,
                NumberOfClients = NumberOfClients,
                LicenseType = "RT",
                IsTrial = true,
                ExpirationDate = expiryDate,
                LicenseSerialNumber = "TRIAL",
                LicenseVersion = "TRIAL"
            };

            InitKernelLicenseInfo();
            LicenseApi.LicenseStatus = LicenseApi.Status.Trial;

            // An expired trial rewrites the record with fixed counts and the original dates, so
            // the expiry stays in the past on later runs.
            if (expiryDate <= DateTime.UtcNow)
            {
                SaveLicenseInfo(generationDate, lastStartedTime, expiryDate, true, 4000, 0);
                LicenseApi.LicenseStatus = LicenseApi.Status.TrialExpired;
                return false;
            }

            // All three dates must lie on the correct side of UtcNow. On success the last-start
            // field is advanced to now while the other fields are kept.
            if (generationDate < DateTime.UtcNow && lastStartedTime < DateTime.UtcNow && expiryDate > DateTime.UtcNow)
            {
                SaveLicenseInfo(generationDate, DateTime.UtcNow, expiryDate, IsTrial, NumberOfTags, NumberOfClients);
                return true;
            }

            LicenseApi.LicenseStatus = LicenseApi.Status.InvalidLicense;
            return false;
        }

        /// <summary>
        /// The loop repeats only when a check has not set the flag within the 60-second wait. In
        /// that case another check is queued while the earlier one may still hold Lock.
        /// </summary>
        public static void CheckLicenseWaiting()
        {
            _isCheckLicence = false;
            while (!_isCheckLicence)
            {
                Task.Run(() => CanRunSmartViewRuntime()).Wait(60 * 1000);
            }
        }

        public static void InitKernelLicenseInfo()
        {
            Kernel.License.LicenseApi.IsTrial = _licenseInfo.IsTrial;

            Kernel.ProjectInfo.LicenseInfo.NumberOfTags = _licenseInfo.NumberOfTags;

            var expirationDate = _licenseInfo.ExpirationDate;
            Kernel.License.LicenseApi.ExpirationDate = expirationDate;

            // A null expiry leaves the kernel's previous LicenseExpirationDate untouched, while
            // LicenseApi.ExpirationDate is set to null.
            if (expirationDate != null)
                Kernel.ProjectInfo.LicenseInfo.LicenseExpirationDate = expirationDate.Value;

            Kernel.ProjectInfo.LicenseInfo.NumberOfViewers = _licenseInfo.NumberOfClients;
            Kernel.ProjectInfo.LicenseInfo.LicenseType = _licenseInfo.LicenseType;
            Kernel.ProjectInfo.LicenseInfo.LicenseSerialNumber = _licenseInfo.LicenseSerialNumber;
            // MajorVersion is applied here, so the kernel only ever sees the part of the version
            // before any hyphen.
            Kernel.ProjectInfo.LicenseInfo.LicenseVersion = MajorVersion(_licenseInfo.LicenseVersion);
            Kernel.ProjectInfo.LicenseInfo.Educational = _licenseInfo.IsEducational;
        }

        /// <summary>
        /// Writes the six fields in the order UnblockData reads them, dates formatted as
        /// "yyyy-MM-dd HH:mm:ss" and booleans as "True"/"False", then encrypts the joined text. It
        /// does nothing if the file is missing, and errors are swallowed.
        /// </summary>
        private static void SaveLicenseInfo(DateTime licenseDate, DateTime lastStartedTime, DateTime expiryDate, bool isTrial, int tagsCount, int clientsCount)
        {
            try
            {
                lock (Lock)
                {
                    string content;
                    string[] values;

                    if (System.IO.File.Exists(_licenseInfoFilePath) == false)
                    {
                        return;
                    }

                    values = new string[6];

                    values[0] = licenseDate.ToString("yyyy-MM-dd HH:mm:ss");
                    values[1] = lastStartedTime.ToString("yyyy-MM-dd HH:mm:ss");
                    values[2] = expiryDate.ToString("yyyy-MM-dd HH:mm:ss");
                    values[3] = isTrial.ToString();
                    values[4] = tagsCount.ToString();
                    values[5] = clientsCount.ToString();

                    var contenido = string.Join("|", values);
                    content = LicenseApi.Encrypt(contenido);

                    System.IO.File.WriteAllText(_licenseInfoFilePath, content);
                }
            }
            catch (Exception)
            {
            }
        }

        public static bool CheckSmartViewVersion()
        {
            // A "TRIAL" version in any letter case skips LicenseApi.CheckLicenseVersion.
            if (Kernel.ProjectInfo.LicenseInfo.LicenseVersion.Equals("TRIAL",
                    StringComparison.InvariantCultureIgnoreCase))
                return true;

            return LicenseApi.CheckLicenseVersion();
        }

        /// <summary>
        /// Returns true whatever ValidateDongleLicense does, unless it throws, in which case
        /// CanRunSmartViewRuntime's catch turns the result into false.
        /// </summary>
        private static bool CheckDongle()
        {
            Dongle.ValidateDongleLicense();
            return true;
        }


        /// <summary>
        /// Verifica si esta bloqueada la copia de Smartview
        /// </summary>
        /// <returns></returns>
        public static bool CheckBlocked()
        {

            // Returns true only when the block file exists and its decrypted text equals
            // GetKeyLicenseBlocked, compared case-insensitively. A missing file or any exception
            // gives false.
            lock (Lock)
            {
                try
                {


                    var unblocked = false;

                    if (System.IO.File.Exists(_licenseBlockedFilePath))
                    {
                        if (Kernel.License.LicenseApi.Decrypt(System.IO.File.ReadAllText(_licenseBlockedFilePath)).Equals(GetKeyLicenseBlocked(), StringComparison.OrdinalIgnoreCase))
                        {
                            unblocked = true;
                        }
                    }

                    return unblocked;

                }
                catch (Exception)
                {
                    return false;
                }

            }

        }

        /// <summary>
        /// Obtiene la clave que identifica el equipo
        /// </summary>
        /// <returns></returns>
        private static string GetKeyLicenseBlocked()
        {
            // The key is the first 10 hex characters of the SHA-256 of the trimmed machine
            // identifier. BitConverter gives "1F-A0-…", and removing the dashes gives "1FA0…"
            // before the cut. Any failure yields an empty string.
            try
            {
                var deviceId = LicenseControl.GetMachineIdentifier().Trim();

                using var sha256 = System.Security.Cryptography.SHA256.Create();

                var bytes = Encoding.UTF8.GetBytes(deviceId);
                var blocketKey = BitConverter.ToString(sha256.ComputeHash(bytes)).Replace("-", "")[..10];

                return blocketKey;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Bloquea el equipo para que no pueda ejecutar Smartview
        /// </summary>
        /// <returns></returns>
        public static string BlockComputer()
        {
            // Writes the encrypted key for this machine into the block file and returns the plain
            // key. It returns an empty string if anything fails.
            try
            {
                var unblockCode = GetKeyLicenseBlocked();

                lock (Lock)
                {
                    if (!System.IO.File.Exists(_licenseBlockedFilePath))
                    {
                        System.IO.File.Create(_licenseBlockedFilePath).Close();
                    }

                    System.IO.File.WriteAllText(_licenseBlockedFilePath, LicenseApi.Encrypt(unblockCode));
                }

                return unblockCode;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Desbloquea el equipo para que pueda ejecutar Smartview
        /// </summary>
        /// <param name="unblockCode"></param>
        public static void UnblockComputer(string unblockCode)
        {
            try
            {
                var key = LicenseApi.Decrypt(System.IO.File.ReadAllText(_licenseBlockedFilePath));
                // The code must have the form "key;word". The key must match the stored one and
                // the word must match the fixed literal, both ignoring case. Without a ';',
                // reading options[1] throws, the exception is swallowed and the file stays.
                var options = unblockCode.Split(";");

                if (key.Equals(options[0], StringComparison.OrdinalIgnoreCase) && options[1].Equals("QUAMELIN", StringComparison.OrdinalIgnoreCase))
                {
                    System.IO.File.Delete(_licenseBlockedFilePath);
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Regex.Replace removes everything from the first hyphen to the end, so "2.1-beta" becomes
        /// "2.1" and "TRIAL" is unchanged. A null version makes Regex.Replace throw
        /// ArgumentNullException.
        /// </summary>
        private static string MajorVersion(object version)
        {
            return Replace((string)version, "-.*$", "");
        }
    }
}
