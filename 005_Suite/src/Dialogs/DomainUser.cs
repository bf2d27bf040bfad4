/*
 * Holds one user's record: display name, login, a profile, a linked profile, a used flag and a
 * list of profile names. Every property reads and writes its backing field directly, with no
 * checks or change notification.
 */
using System.Collections.Generic;

namespace Suite.Dialogs
{
    public class DomainUser
    {
        #region Fields
        private string _name;
        private string _login;
        private string _profile;
        private string _linkedProfile;
        private bool _isUsed;
        /// <summary>
        /// Starts null. The setter stores the caller's list reference, so later changes to that
        /// list show here.
        /// </summary>
        private List<string> _profileList;
        #endregion
        #region	Props
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }
        public string Profile
        {
            get { return _profile; }
            set { _profile = value; }
        }
        public string LinkedProfile
        {
            get { return _linkedProfile; }
            set { _linkedProfile = value; }
        }
        public bool IsUsed
        {
            get { return _isUsed; }
            set { _isUsed = value; }
        }
        public List<string> ProfileList
        {
            get { return _profileList; }
            set { _profileList = value; }
        }
        #endregion
    }
}
