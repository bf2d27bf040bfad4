namespace Editors.Controls
{
    /// <summary>
    /// The members of the picker that TagsGrid's tag column reads and sets (also read by the
    /// driver, tags group and net control editors).
    /// </summary>
    public partial class TagPicker
    {
        /// <summary>The message of the last failed validation of the text; empty when it was accepted.</summary>
        public string ErrorMessage
        {
            get { return m_validationMessage; }
        }

        /// <summary>Set by the grid before it puts a pasted name in NameTag.</summary>
        public bool IsPasting { get; set; }
    }
}
