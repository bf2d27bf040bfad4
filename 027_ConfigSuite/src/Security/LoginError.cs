namespace ConfigSuite.Security
{
    public enum LoginError
    {
        /// <summary>
        /// Cancel is -1 so that LoginOK takes zero and every failure reason is positive.
        /// </summary>
        Cancel = -1,
        LoginOK,
        UserNotFound,
        PasswordIncorrect,
        PasswordExpired,
        UserMustChangePassword,
        UserDisabled
    }
}
