/*
 * Holds one application user as a data-contract object that can be serialized, bound to views
 * through change notifications, and disposed to clear its strings. For local users the password is
 * kept as an uppercase hex MD5 digest from EncodePassword, and a login check encodes the candidate
 * the same way and compares the strings. Domain users are checked by SecurityHelper against Login.
 * setNewPassword runs the strength and reuse checks before storing a digest, while
 * UpdatePasswordSettings keeps a bounded history of earlier values, sized by the project security
 * settings. New objects take their Id from ProjectSettingsHandler.NextSeed, copies carry the Id
 * over, and both profile lists are read from ProjectSettingsHandler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Security.Cryptography;
using System.Configuration.Assemblies;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;


namespace ConfigSuite.Security
{
    /// <summary>
    /// This class represents a configsuite user.
    /// This object holds all information needed to store, select or login a user.
    /// </summary>
    [DataContract(Name = "User", Namespace = "ConfigSuite.Security")]
    public class User : INotifyPropertyChanged, IDisposable
    {
        #region Datamembers

        #region Name property

        /// <summary>
        /// Provides the name for this user.
        /// </summary>
        [DataMember(Name = "Name")]
        public String Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        #endregion Name property

        #region Login property

        /// <summary>
        /// Provides the login of this user.
        /// </summary>
        [DataMember(Name = "Login")]
        public String Login
        {
            get
            {
                return login;
            }

            set
            {
                login = value;
                NotifyPropertyChanged("Login");
            }
        }

        #endregion Login property

        #region Password property

        /// <summary>
        /// Provides the password for this user.
        /// </summary>
        [DataMember(Name = "Password")]
        public String Password
        {
            get
            {
                return password;
            }

            set
            {
                // Stores the value exactly as given, with no encoding; only setNewPassword and the
                // three-argument constructor encode before a value is assigned here.
                password = value;
                NotifyPropertyChanged("Password");
            }
        }

        #endregion Password property

        #region LastPasswordChanged property

        /// <summary>
        /// Provides the date of the last password changed for this user.
        /// </summary>
        [DataMember(Name = "LastPasswordChanged")]
        public DateTime LastPasswordChanged
        {
            get
            {
                return lastPasswordChanged;
            }

            set
            {
                // Unlike Name and Login, this setter raises no change notification, so bound views
                // do not refresh when the date changes; the same holds for FirstLogin and
                // OldPasswords.
                lastPasswordChanged = value;
            }
        }

        #endregion LastPasswordChanged property

        #region FirstLogin property

        /// <summary>
        /// Provides a flag if this user has logged in for the first time.
        /// </summary>
        [DataMember(Name = "FirstLogin")]
        public bool FirstLogin
        {
            get
            {
                return firstLogin;
            }

            set
            {
                firstLogin = value;
            }
        }

        #endregion FirstLogin property

        #region OldPasswords property

        /// <summary>
        /// Provides a list of old passwords used by this user.
        /// </summary>
        [DataMember(Name = "OldPasswords")]
        public List<String> OldPasswords
        {
            get
            {
                return oldPasswords;
            }

            set
            {
                // Replaces the list reference; copyData passes a fresh copy, so a copied user does
                // not share its source's history list.
                oldPasswords = value;
            }
        }

        #endregion OldPasswords property

        #region OriginalName property

        /// <summary>
        /// Provides the original name if the name was changed.
        /// </summary>
        public string OriginalName
        {
            get
            {
                return originalName;
            }

            set
            {
                // Not a data member, so it is not serialized and is null after deserialization;
                // the comparison only skips a redundant assignment and no notification is raised.
                if (originalName != value)
                {
                    originalName = value;
                }
            }
        }

        /// <summary>
        /// This method updates the password history when the password differs from the given one.
        /// </summary>
        /// <param name="newPassword"></param>
        public void UpdatePasswordSettings(string newPassword)
        {
            // An unchanged value leaves the date, flag and history untouched; the comparison is
            // against the stored value, so the argument must be in the same form as Password.
            if (Password == newPassword)
            {
                return;
            }

            this.LastPasswordChanged = DateTime.Now;
            FirstLogin = true;
            // This method never assigns Password itself; it records the value being replaced, not
            // the new one.
            OldPasswords.Add(Password);

            //Toma el tamaño de la lista de passwords anteriores y compara.
            while (this.OldPasswords.Count > 0 && this.OldPasswords.Count > ProjectSettingsHandler.SecuritySettings.RepeatPasswordLast)
            {
                this.OldPasswords.RemoveAt(0);
            }
        }

        /// <summary>
        /// This method checks a new password and, if it is valid, stores it encoded.
        /// </summary>
        /// <param name="sPassword">New password that is going to be used</param>
        /// <returns>An error message, or an empty string on success.</returns>
        public string setNewPassword(string sPassword)
        {
            // The checks run in this order and the first failure returns its localized message;
            // nothing is stored unless both pass.
            if (!SecurityHelper.CheckStrongPassword(sPassword))
            {
                return StringTable.ChangePassword_StrongPasswordError;
            }

            if (!SecurityHelper.CheckRepeatedPassword(this, sPassword))
            {
                return StringTable.ChangePassword_RepeatPasswordError;
            }

            // Only the digest is kept; the history and LastPasswordChanged are not updated here.
            Password = EncodePassword(sPassword);
            return "";
        }

        #endregion OriginalName property

        #region IsDomainUser property

        [DataMember(Name = "IsDomainUser")]
        public Boolean IsDomainUser { get { return isDomainUser; } set { isDomainUser = value; NotifyPropertyChanged("IsDomainUser"); } }

        #endregion

        #region UserProfile property

        [DataMember(Name = "UserProfile")]
        public Profile UserProfile
        {
            get
            {
                return userProfile;
            }

            set
            {
                // A null value is ignored, so the current profile is kept, yet the notification
                // below is raised on every call, including null and unchanged values.
                if (value != null && value != userProfile)
                {
                    userProfile = value;
                }

                NotifyPropertyChanged("UserProfile");
            }
        }

        #endregion UserProfile property

        #region Id property

        [DataMember(Name = "Id")]
        public long Id
        {
            get { return id; }

            // Private, so outside code must go through SetId, which raises the same notification.
            private set
            {
                id = value;
                NotifyPropertyChanged("Id");
            }
        }

        public void SetId(long id)
        {
            Id = id;
        }

        #endregion

        #region ListOfUserProfiles

        public ReadOnlyCollection<Profile> ListOfUserProfiles
        {
            get
            {
                // Built once on first read and then reused. The wrapper is a live view of the list
                // returned at that moment, so later changes to that list show through, but a
                // different list returned later by ProjectSettingsHandler does not.
                if (roListOfUserProfiles == null)
                {
                    roListOfUserProfiles = new ReadOnlyCollection<Profile>(ProjectSettingsHandler.UserProfiles);
                }
                return roListOfUserProfiles;
            }
        }

        #endregion
        #region ListOfCopyUserProfiles

        public List<Profile> ListOfCopyUserProfiles
        {
            get
            {
                // Rebuilt on every read, so each get returns a new list instance.
                lCopyUsarProfiles = new List<Profile>();
                foreach (var profile in ProjectSettingsHandler.CopyProfiles)
                {
                    // Domain profiles are left out of the result.
                    if (!profile.IsDomainProfile)
                    {
                        lCopyUsarProfiles.Add(profile);

                        // Re-points the user's profile to the listed copy with the same name, so
                        // it is reference-equal to an item in the returned list; this writes the
                        // field directly and raises no notification. With no profile set, the left
                        // side is null, so it matches only a profile whose Name is null.
                        if ((this.userProfile?.Name) == profile.Name)
                            this.userProfile = profile;
                    }
                }
                return lCopyUsarProfiles;
            }
        }

        #endregion

        public void UpdateProfileList()
        {
            // Tells bound views to read ListOfCopyUserProfiles again, which rebuilds it from
            // ProjectSettingsHandler.CopyProfiles.
            NotifyPropertyChanged("ListOfCopyUserProfiles");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method checks if it has changed and tells the clients.
        /// </summary>
        /// <param name="c">Name of the property that have been modified</param>
        private void NotifyPropertyChanged(String c)
        {
            // The event is null while nobody subscribes, so the check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(c));
            }
        }

        #endregion Datamembers

        #region Constructors

        /// <summary>
        /// Creates an instance of the user object using name, login and password.
        /// </summary>
        /// <param name="sName">The user name.</param>
        /// <param name="sLogin">The user login.</param>
        /// <param name="sPassword">The user password.</param>
        public User(string sName, string sLogin, string sPassword)
            : this()
        {
            Name = sName;
            Login = sLogin;
            // The clear-text argument is encoded before storing; with the two-argument constructor
            // the stored value is the digest of an empty string, not an empty field.
            Password = EncodePassword(sPassword);
        }

        /// <summary>
        /// Creates an instance of the user object using name, login.
        /// </summary>
        /// <param name="sName">The user name.</param>
        /// <param name="sLogin">The user login.</param>
        public User(string sName, string sLogin)
            : this(sName, sLogin, "")
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="oUser">The copy user.</param>
        public User(User oUser)
        {
            // This constructor does not chain to the default one, so it does not ask NextSeed for
            // an id; it sets the same defaults by hand and then takes the source's Id.
            firstLogin = true;
            oldPasswords = new List<string>();
            originalName = "";

            if (oUser == this)
            {
                return;
            }

            // A null oUser throws NullReferenceException here.
            Id = oUser.Id;
            // copyData then overwrites the date, flag and history with the source's values.
            copyData(oUser);
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public User()
        {
            firstLogin = true;
            oldPasswords = new List<string>();
            originalName = "";

            // Every object built this way asks ProjectSettingsHandler for a new seed, including
            // temporary ones.
            Id = ProjectSettingsHandler.NextSeed();
            firstLogin = true;
            lastPasswordChanged = DateTime.Now;
        }


        #endregion Constructors

        #region Public methods

        #region copyData method

        /// <summary>
        /// Copies the information from the source to this object.
        /// </summary>
        /// <param name="oUser">The source object.</param>
        public void copyData(User oUser)
        {
            Login = oUser.Login;
            Name = oUser.Name;
            // Copies the field directly, so the already-encoded digest is taken as is rather than
            // passed through EncodePassword again, and no notification is raised for it.
            password = oUser.password;
            // Goes through the setter, which ignores null, so a source without a profile leaves
            // this user's current profile in place.
            UserProfile = oUser.UserProfile;
            IsDomainUser = oUser.IsDomainUser;
            LastPasswordChanged = oUser.LastPasswordChanged;
            FirstLogin = oUser.FirstLogin;
            // Copied into a new list so later edits to either user's history do not affect the
            // other; a null source history throws here.
            OldPasswords = new List<string>(oUser.OldPasswords);
        }

        #endregion

        #region tryPassword

        /// <summary>
        /// This method verifies that the supplied password corresponds with the one stored for the user. 
        /// If the user is a windows user, it asks the user manager to verify.
        /// </summary>
        /// <param name="sPassword">The password to test.</param>
        /// <returns>A flag indicating if the password it's correct.</returns>
        public Boolean IsPasswordCorrect(String sPassword)
        {
            bool bdone = false;

            // For local users the candidate is encoded the same way as on storing, and the digest
            // strings must match exactly; password must be non-null here, which no longer holds
            // after Dispose.
            if (!IsDomainUser)
            {
                return password.CompareTo(EncodePassword(sPassword)) == 0;
            }

            try
            {
                string error = "";
                // Domain users are checked by SecurityHelper against Login with the clear-text
                // password; this overload discards the error text.
                bdone = SecurityHelper.IsValidePassword(ref error, Login, sPassword);
            }
            catch (Exception)
            {
                // Any exception from the domain check counts as a failed login rather than
                // propagating.
                bdone = false;
            }

            return bdone;
        }

        /// <summary>
        /// This method verifies that the supplied password corresponds with the one stored for the user. 
        /// If the user is a windows user, it asks the user manager to verify.
        /// </summary>
        /// <param name="sPassword">The password to test.</param>
        /// <param name="error">The error returned for the checking.</param>
        /// <returns>A flag indicating if the password it's correct.</returns>
        public Boolean IsPasswordCorrect(String sPassword, ref String error)
        {
            bool bdone = false;

            if (!IsDomainUser)
            {
                return password.CompareTo(EncodePassword(sPassword)) == 0;
            }

            try
            {
                // Same as the other overload, but the error text from SecurityHelper is returned
                // through error; after an exception, error keeps its last value.
                bdone = SecurityHelper.IsValidePassword(ref error, Login, sPassword);
            }
            catch (Exception)
            {
                bdone = false;
            }

            return bdone;
        }

        #endregion tryPassword

        #region EncodePassword

        /// <summary>
        /// This method encodes a password.
        /// </summary>
        /// <param name="sPassword">The password to encode.</param>
        /// <returns>The encoded password.</returns>
        public String EncodePassword(String sPassword)
        {
            // MD5 yields 16 bytes from sPassword encoded with Encoding.Default, which depends on
            // the platform, so digests match only when the text is encoded under the same default
            // encoding; a null sPassword throws.
            byte[] bs = MD5.Create().ComputeHash(System.Text.Encoding.Default.GetBytes(sPassword));
            StringBuilder oBuilder = new StringBuilder();

            for (int index = 0; index < bs.Length; index++)
            {
                // X2 writes each byte as two uppercase hex digits, for example 10 becomes 0A,
                // which gives a 32-character string.
                oBuilder.Append(bs[index].ToString("X2"));
            }

            return oBuilder.ToString();
        }

        #endregion EncodePassword

        public String GetPasswordToProto()
        {
            // Returns the stored digest unchanged, without encoding or notification.
            return password;
        }

        public void setPasswordFromProto(String password)
        {
            // Writes the field directly, so the value must already be in encoded form for
            // IsPasswordCorrect to match it; no notification is raised.
            this.password = password;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // The data contract serializer does not run constructors, so the defaults they set are
            // missing; an unset date, equal to DateTime's default value, is replaced by the
            // current time.
            if (LastPasswordChanged == new DateTime())
            {
                LastPasswordChanged = DateTime.Now;
            }

            // A payload without OldPasswords would leave null here and make UpdatePasswordSettings
            // and copyData throw, so an empty list is supplied.
            if (OldPasswords == null)
            {
                OldPasswords = new List<string>();
            }
        }

        #endregion Public methods

        #region IDisposable methods

        /// <summary>
        /// Releases the resources used by this user.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by this user and optionally clears its managed data.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return at once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only the string fields are cleared; the profile, history and id stay as they
                // were.
                login = null;
                name = null;
                originalName = null;
                password = null;
            }

            disposed = true;
        }

        #region IDisable Members

        private bool disposed;

        #endregion IDisable Members

        #endregion IDisposable methods

        #region Private fields
        private String name;
        private String login;
        /// <summary>
        /// Holds whatever was last assigned: a digest from EncodePassword through the constructor
        /// or setNewPassword, or a raw value from the Password setter, copyData or
        /// setPasswordFromProto.
        /// </summary>
        private String password;
        private Boolean isDomainUser;
        private Profile userProfile;
        private long id;
        private DateTime lastPasswordChanged;
        private Boolean firstLogin;
        private List<String> oldPasswords;
        private String originalName;
        /// <summary>
        /// Cached wrapper, built on the first read of ListOfUserProfiles.
        /// </summary>
        private ReadOnlyCollection<Profile> roListOfUserProfiles;
        /// <summary>
        /// Replaced with a new list on every read of ListOfCopyUserProfiles.
        /// </summary>
        private List<Profile> lCopyUsarProfiles;
        #endregion
    }
}
