namespace Graphics.Objects
{
    /// <summary>
    /// The edit/action permission AbstractGObject.UpdateEditDoActionComponents works out for the current
    /// profile, applied to the object's control on the control's dispatcher. Declared nowhere in the first
    /// commit; written from that caller.
    /// </summary>
    internal class EditDoActionState
    {
        /// <summary>
        /// The object whose control the permission is applied to.
        /// </summary>
        public AbstractGObject Owner { get; set; }

        /// <summary>
        /// Whether the current profile may edit the object and run its actions.
        /// </summary>
        public bool CanEdit { get; set; }

        public void Apply()
        {
            if (Owner == null || Owner.Component == null)
                return;
            Owner.Component.IsEnabled = CanEdit;
        }
    }
}
