namespace Editors
{
    /// <summary>
    /// An object that prepares itself each time the property grid is about to show it (the
    /// studio's PropertyGrid calls it on its selected object; the graphic objects implement it).
    /// </summary>
    public interface IPropertyGridActions
    {
        void OnBeforeShowOnPropertyGrid();
    }
}
