namespace TagsEditor.PropertyObjects
{
    public partial class TPropertyTag
    {
        /// <summary>
        /// Set once SetNotificationChanges has connected the tag's properties, so they are
        /// connected only once.
        /// </summary>
        private bool m_bNotificationsRegistered;
    }
}
