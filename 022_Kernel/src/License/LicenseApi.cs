// Stands in for the licensing library that the Windows build of the program links (licence
// tickets, activation and expiration codes, hardware keys, and the cipher of the licence
// files). That library is not part of this repository. This stand-in keeps the state the
// callers read and write, hands the checks on Linux to LicenseControl.LicenseManager (the
// program's own licence-file check) and otherwise refuses: it reads no ticket, activates
// nothing, knows no hardware key and can neither encrypt nor decrypt licence data.
using System;
using System.Collections.Generic;
using System.Linq;

using LicenseControl;

namespace Kernel.License
{
    public class LicenseApi
    {
        public enum Status
        {
            Ok = 0,
            OK = Ok,
            Valid = 1,
            Trial = 2,
            TrialValid = 3,
            TrialExpired = 4,
            Wrong_expiration_code = 5,
            Expired = 6,
            InvalidLicense = 7,
            OutOfDateRange = 8,
            NoDongleDetected = 9,
            Blocked = 10,
            BlockedLicense = 11,
            Unauthorized = 12,
            NetworkRequired = 13,
            ConfigRequired = 14,
            Limit = 15,
            RenewFloatingRequired = 16,
            TimerError = 17,
            NoHardkey = 18,
            InvalidHardkey = 19,
            HardkeySuccess = 20,
            Evaluation = 21,
            EvaluationVersion = 22,
            EvaluationExpired = 23,
            DemoMode = 24,
            DemoExpired = 25,
            Deactivated = 26,
            Activated = 27,
            // The states the studio's remote tools dialog (005) reads by name from a target's licence fields.
            LMSeats_DongleNotFound = 28,
            Dongle_LicenseFound = 29,
            Hardkey_DongleNotFound = 30,
            Trial_StatusAvailable = 31,
            Trial_LicenseFound = 32,
            Trial_LicenseValid = 33,
            Trial_LicenseAlreadyExpired = 34
        }

        /// <summary>
        /// Answer of the hardware-key queries when no key is attached.
        /// </summary>
        public const string DongleNotFound = "DongleNotFound";

        /// <summary>
        /// The states in which the program may run; the last four are valid licences that ask for
        /// attention.
        /// </summary>
        private static readonly Status[] RunnableStates =
        {
            Status.Valid, Status.Trial, Status.TrialValid, Status.Activated, Status.HardkeySuccess,
            Status.EvaluationVersion, Status.ConfigRequired, Status.Limit, Status.NetworkRequired,
            Status.RenewFloatingRequired
        };

        private static Dictionary<string, string> _fields;

        public static Status LicenseStatus { get; set; }

        public static DateTime? ExpirationDate { get; set; }

        public static bool IsTrial { get; set; }

        /// <summary>
        /// The licensed product that the checks ask for.
        /// </summary>
        public static string Product { get; set; }

        public static string ActivationCode { get; set; }

        public static string ExpirationCode { get; set; }

        /// <summary>
        /// True when the licence sits on an attached hardware key.
        /// </summary>
        public static bool IsHardkey => GetDongleSignature() != DongleNotFound;

        /// <summary>
        /// Checks the licence and sets LicenseStatus.
        /// </summary>
        public static void CheckLicense()
        {
            if (OperatingSystem.IsLinux())
            {
                LicenseManager.CanRunSmartViewRuntime();
                return;
            }

            // No licensing library: no ticket can be read, so nothing is licensed.
            LicenseStatus = Status.InvalidLicense;
        }

        /// <summary>
        /// Checks the licence and returns once the check has finished.
        /// </summary>
        public static void CheckLicenseWaiting()
        {
            if (OperatingSystem.IsLinux())
            {
                LicenseManager.CheckLicenseWaiting();
                return;
            }

            CheckLicense();
        }

        public static bool CanExecuteQuamelinSmartView()
        {
            return RunnableStates.Contains(LicenseStatus);
        }

        /// <summary>
        /// True when the major version of the licence covers the major version of the program;
        /// a licence "4.0.X.Y" covers program 4.1.5.0, not 5.0.
        /// </summary>
        public static bool CheckLicenseVersion()
        {
            int? licensed = MajorNumber(Kernel.ProjectInfo.LicenseInfo.LicenseVersion);
            int? program = MajorNumber(ConfigSuite.Configuration.Version.JalleTixVersion);
            return licensed.HasValue && program.HasValue && licensed.Value >= program.Value;
        }

        private static int? MajorNumber(string version)
        {
            if (string.IsNullOrEmpty(version))
                return null;

            string major = new string(version.Trim().TakeWhile(char.IsDigit).ToArray());
            return int.TryParse(major, out int n) ? n : null;
        }

        /// <summary>
        /// Forgets what was read from the licence, so the next check reads it again.
        /// </summary>
        public static void ResetCache()
        {
            _fields = null;
            ExpirationDate = null;
        }

        /// <summary>
        /// The fields of the licence ticket (ActivationCode, ExpirationCode, tags, clients, type,
        /// serialnumber, version, educational, trial). Without the licensing library no ticket
        /// can be read and the list is empty.
        /// </summary>
        public static Dictionary<string, string> ReadFields()
        {
            if (_fields == null)
                _fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            return new Dictionary<string, string>(_fields, StringComparer.OrdinalIgnoreCase);
        }

        public static void ReadLicenseActivationCode()
        {
            if (ReadFields().TryGetValue("ActivationCode", out string code) && !string.IsNullOrEmpty(code))
                ActivationCode = code;
        }

        /// <summary>
        /// Copies the licence into Kernel.ProjectInfo.LicenseInfo.
        /// </summary>
        public static void FillLicenseInformations()
        {
            if (OperatingSystem.IsLinux())
            {
                LicenseManager.InitKernelLicenseInfo();
                return;
            }

            Dictionary<string, string> fields = ReadFields();
            if (fields.TryGetValue("tags", out string tags) && int.TryParse(tags, out int numberOfTags))
                Kernel.ProjectInfo.LicenseInfo.NumberOfTags = numberOfTags;
            if (fields.TryGetValue("clients", out string clients) && int.TryParse(clients, out int numberOfClients))
                Kernel.ProjectInfo.LicenseInfo.NumberOfViewers = numberOfClients;
            if (fields.TryGetValue("type", out string type))
                Kernel.ProjectInfo.LicenseInfo.LicenseType = type;
            if (fields.TryGetValue("serialnumber", out string serialNumber))
                Kernel.ProjectInfo.LicenseInfo.LicenseSerialNumber = serialNumber;
            if (fields.TryGetValue("version", out string version))
                Kernel.ProjectInfo.LicenseInfo.LicenseVersion = version;
            if (fields.TryGetValue("educational", out string educational) && bool.TryParse(educational, out bool isEducational))
                Kernel.ProjectInfo.LicenseInfo.Educational = isEducational;
            if (ExpirationDate.HasValue)
                Kernel.ProjectInfo.LicenseInfo.LicenseExpirationDate = ExpirationDate.Value;
        }

        /// <summary>
        /// Activation goes through the licensing library; without it the code is refused.
        /// </summary>
        public static void Activate(string activationCode)
        {
            LicenseStatus = Status.InvalidLicense;
        }

        /// <summary>
        /// Expiration codes go through the licensing library; without it the code is refused.
        /// </summary>
        public static void ApplyExpirationCode(string expirationCode)
        {
            LicenseStatus = Status.Wrong_expiration_code;
        }

        /// <summary>
        /// The folder shared by all users where the licence ticket is kept.
        /// </summary>
        public static string GetSharedLocation()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// The serial of the attached hardware key: on Linux the USB key that
        /// LicenseControl.Dongle recognises, elsewhere none without the licensing library.
        /// </summary>
        public static string GetDongleSignature()
        {
            if (OperatingSystem.IsLinux())
            {
                string serial = Dongle.GetSerialNumberFromRemovableDisks()[0];
                if (!string.IsNullOrEmpty(serial))
                    return serial;
            }

            return DongleNotFound;
        }

        /// <summary>
        /// The folder of the attached hardware key that holds its licence ticket.
        /// </summary>
        public static string GetDongleTicketFolder()
        {
            if (OperatingSystem.IsLinux())
            {
                string folder = Dongle.GetSerialNumberFromRemovableDisks()[1];
                if (!string.IsNullOrEmpty(folder))
                    return folder;
            }

            return DongleNotFound;
        }

        /// <summary>
        /// The number that identifies this computer in a licence request.
        /// </summary>
        public static string GetRequestNumber()
        {
            return LicenseControl.LicenseControl.GetMachineIdentifier();
        }

        /// <summary>
        /// Blocking goes through the licensing library; without it there is no licence to block
        /// and no unblock code.
        /// </summary>
        public static string Block()
        {
            LicenseStatus = Status.BlockedLicense;
            return string.Empty;
        }

        /// <summary>
        /// Unblocking goes through the licensing library; without it nothing is unblocked.
        /// </summary>
        public static void UnBlock(string unblockCode)
        {
        }

        /// <summary>
        /// The cipher of the licence files belongs to the licensing library.
        /// </summary>
        public static string Encrypt(string text)
        {
            throw new NotSupportedException("The licence cipher is not part of this build.");
        }

        /// <summary>
        /// The cipher of the licence files belongs to the licensing library.
        /// </summary>
        public static string Decrypt(string text)
        {
            throw new NotSupportedException("The licence cipher is not part of this build.");
        }
    }
}
