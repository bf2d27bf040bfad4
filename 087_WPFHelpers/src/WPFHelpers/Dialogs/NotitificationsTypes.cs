namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// The kind of notification settings ManageNotificationsDlg manages; Sms (the studio's name) is WhatsApp.
    /// </summary>
    public enum NotitificationsTypes
    {
        Email,
        WhatsApp,
        Sms = WhatsApp
    }
}
