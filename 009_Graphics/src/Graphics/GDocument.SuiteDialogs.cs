namespace Graphics
{
    /// <summary>
    /// GDocument members that the studio's template security dialog (005 TemplatesSecurityDialog) calls and no piece
    /// declares, written from that caller.
    /// </summary>
    public partial class GDocument
    {
        /// <summary>
        /// This installation may hand out licences for the template: its licence record (LoadTemplateSecurityItem: the
        /// template was made with this installation's serial, or the template licences file grants it) allows it.
        /// </summary>
        public bool CanCreateLicenseTemplate()
        {
            Objects.Properties.GTemplateSecurityItem item = LoadTemplateSecurityItem();
            return item != null && item.CanCreateLicense;
        }
    }
}
