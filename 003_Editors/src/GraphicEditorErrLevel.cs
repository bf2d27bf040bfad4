namespace Editors
{
    /// <summary>
    /// What a graphics editor message points at, given as the line of its GraphicEditorReference
    /// (the other pieces of AbstractGObject pass the same 1 for an object).
    /// </summary>
    public static class GraphicEditorErrLevel
    {
        public const int OBJECT = 1;
    }
}
