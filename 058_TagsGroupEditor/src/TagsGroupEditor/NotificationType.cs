namespace TagsGroupEditor
{
    /// <summary>
    /// The kinds of recipient a NotificationItem holds in its NotificationType: the numbers
    /// AlarmNotificationItem.AddItem stores (0 for e-mail, 1 for WhatsApp).
    /// </summary>
    public static class NotificationType
    {
        public const int Email = 0;

        public const int WhatsApp = 1;
    }
}
