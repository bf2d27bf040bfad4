namespace Graphics.Objects.Properties
{
    public partial class GPropBrush
    {
        /// <summary>
        /// Undoes SetItemsExprNotificationChanges: the handler no longer checks the values given to the
        /// brush's expression (the matrix grid calls it when it is disposed). Written from that caller.
        /// </summary>
        public void UnregisterOnAcceptExpressionValueEvent(AcceptExpressionValueHandler handler)
        {
            _expression?.UnregisterOnAcceptExpressionValueEvent(handler);
        }
    }
}
