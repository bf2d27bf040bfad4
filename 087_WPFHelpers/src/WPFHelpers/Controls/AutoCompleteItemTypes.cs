namespace WPFHelpers.Controls
{
    /// <summary>
    /// The kind of an AutoCompleteItem, from the type of what it names.
    /// </summary>
    public enum AutoCompleteItemTypes
    {
        /// <summary>A tag holding a value (TagBool, TagInteger, TagFloat, TagString, TagDateTime).</summary>
        Variable,
        /// <summary>A tag property (TagProperty).</summary>
        Property,
        /// <summary>A tag manager (TagManager).</summary>
        Manager,
        /// <summary>A vector (Vector1Dim, Vector2Dim, Vector3Dim, DynamicVector).</summary>
        List
    }
}
