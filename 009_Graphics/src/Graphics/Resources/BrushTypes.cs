namespace Graphics.Resources
{
    /// <summary>
    /// The kinds of brush a GBrush builds (declared nowhere; written from GBrush's Brush).
    /// </summary>
    public enum ColorType
    {
        SOLID_COLOR,
        GRADIENT,
        // The names the studio's colours dialog (005 Dialogs/Colors.cs) writes.
        Plain = SOLID_COLOR,
        Gradient = GRADIENT,
        // The names the studio's dialog style check (005 Diagnostics) writes.
        Solid = SOLID_COLOR,
        BackgroundColor = SOLID_COLOR
    }

    /// <summary>
    /// The gradients a GRADIENT GBrush draws, from its primary to its secundary colour.
    /// </summary>
    public enum GradientType
    {
        LINEAR_GRADIENT,
        RADIAL_GRADIENT,
        // The names the studio's colours dialog (005 Dialogs/Colors.cs) writes.
        Linear = LINEAR_GRADIENT,
        Radial = RADIAL_GRADIENT
    }
}
