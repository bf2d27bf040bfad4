namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// The kind of notification settings ManageNotificationsDlg manages.
    /// </summary>
    public enum NotitificationsTypes
    {
        Email,
        WhatsApp,
        Sms
    }
}
