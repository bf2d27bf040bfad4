/*
 * Holds the details of one license as a mutable data object. The constructor fills in defaults,
 * and every property reads or writes its backing field directly, with no checks. Any validation or
 * meaning given to the values belongs to the code that fills in or reads an instance.
 */
using System;

namespace LicenseControl
{
    public class LicenseInfo
    {
        private string licenseName;
        private string licenseCompany;
        private string licenseType;
        private string licenseRequestNumber;
        /// <summary>
        /// The three nullable dates stand for "not set" until a caller assigns them, and the
        /// constructor leaves them null.
        /// </summary>
        private DateTime? expirationDate;
        private DateTime? licenseGeneratedDate;
        private DateTime? lastRuntimeStartedTime;

        private int numberOfTags;
        private int numberOfClients;
        private string licenseSerialNumber;
        private string licenseVersion;
        private bool isEducational;

        private bool isTrial;
        private bool isDongle;

        /// <summary>
        /// String fields start as empty strings rather than null, so a fresh instance can be read
        /// without null checks. The license type defaults to "RT".
        /// </summary>
        public LicenseInfo()
        {
            LicenseName = string.Empty;
            LicenseCompany = string.Empty;
            LicenseType = "RT";
            LicenseVersion = string.Empty;
            IsEducational = false;
            IsTrial = false;
            IsDongle = false;
            
            // The default counts are 4000 tags and 2 clients.
            NumberOfTags = 4000;      
            NumberOfClients = 2;

            LicenseRequestNumber = string.Empty;
            LicenseSerialNumber = string.Empty;
                        
            ExpirationDate = null;
            LicenseGeneratedDate = null;
            LastRuntimeStartedTime = null;
        }

        /// <summary>
        /// The setters accept null, so the empty-string defaults last only until a caller assigns
        /// null.
        /// </summary>
        public string LicenseName { get => licenseName; set => licenseName = value; }

        public string LicenseCompany { get => licenseCompany; set => licenseCompany = value; }

        public string LicenseType { get => licenseType; set => licenseType = value; }

        public string LicenseRequestNumber { get => licenseRequestNumber; set => licenseRequestNumber = value; }

        public DateTime? ExpirationDate { get => expirationDate; set => expirationDate = value; }

        public DateTime? LicenseGeneratedDate { get => licenseGeneratedDate; set => licenseGeneratedDate = value; }

        public DateTime? LastRuntimeStartedTime { get => lastRuntimeStartedTime; set => lastRuntimeStartedTime = value; }

        /// <summary>
        /// The counts have no bounds, so zero or negative values are stored as given.
        /// </summary>
        public int NumberOfTags { get => numberOfTags; set => numberOfTags = value; }

        public int NumberOfClients { get => numberOfClients; set => numberOfClients = value; }

        public string LicenseSerialNumber { get => licenseSerialNumber; set => licenseSerialNumber = value; }

        public string LicenseVersion { get => licenseVersion; set => licenseVersion = value; }

        /// <summary>
        /// The three flags are independent, and nothing here stops more than one of them from being
        /// true.
        /// </summary>
        public bool IsEducational { get => isEducational; set => isEducational = value; }

        public bool IsTrial { get => isTrial; set => isTrial = value; }

        public bool IsDongle { get => isDongle; set => isDongle = value; }
    }
}
