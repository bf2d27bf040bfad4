/*
 * Login outcomes as integers; the alias names further down reuse these numbers, so SUCCESS, DONE
 * and NO_ERROR all equal LoginOK.
 */
namespace ConfigSuite.Security
{
    public enum LoginError
    {
        /// <summary>
        /// Cancel is fixed at -1, so implicit numbering resumes at 0 for LoginOK and runs up to
        /// ERROR at 6.
        /// </summary>
        Cancel = -1,
        LoginOK,
        UserNotFound,
        PasswordIncorrect,
        PasswordExpired,
        UserMustChangePassword,
        UserDisabled,
        // A failure none of the above names.
        ERROR,

        // Other spellings the callers use.
        NO_ERROR = LoginOK,
        SUCCESS = LoginOK,
        Success = LoginOK,
        DONE = LoginOK,
        WRONG_USER = UserNotFound,
        UserNotExists = UserNotFound,
        INVALIDUSER = UserNotFound,
        WRONG_PASSWORD = PasswordIncorrect,
        INVALIDCREDENTIALS = PasswordIncorrect,
        PASSWORD_NEWPASS_NEEDED = UserMustChangePassword,
        MUSTCHANGEPASSWORD = UserMustChangePassword,
        EXPIREDPASSWORD = PasswordExpired,
        MAX_ATTEMPTS = UserDisabled,
        CANCELLED = Cancel
    }
}
