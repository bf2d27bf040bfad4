using System.Runtime.Serialization;

namespace Graphics
{
    /// <summary>
    /// GExpr's fields its pieces use and declare nowhere. The serializer runs no constructor,
    /// so the flags that start on get their value before a saved expression is read as well.
    /// </summary>
    public partial class GExpr
    {
        // Whether the expression is checked when its text changes (CanValidate).
        private bool m_bCanValidate = true;

        // Whether the value is refreshed from its tags (set on by the constructor).
        private bool refreshEnabled = true;

        // Set once the expression has been read back from a saved screen.
        private bool isDeserialized;

        // The "AssignToGTextBox" data member, which GExpr.cs holds as assignToTextBox.
        private ref bool assignToGTextBox => ref assignToTextBox;

        [OnDeserializing]
        private void OnFieldsDeserializing(StreamingContext context)
        {
            m_bCanValidate = true;
            refreshEnabled = true;
        }
    }
}
