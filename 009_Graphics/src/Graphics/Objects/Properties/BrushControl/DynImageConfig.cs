using Editors.Controls;

namespace Graphics.Objects.Properties.BrushControl
{
    /// <summary>
    /// The dynamic image configuration, declared nowhere: only its check of the expressions typed, which the studio's
    /// main window registers (005 Main.Constructor.cs) as it does DynConfig's.
    /// </summary>
    public static class DynImageConfig
    {
        public static event ExpressionBox.ValidateExpressionHandler ExpressionBox_ValidateExpressionEvent;
    }
}
