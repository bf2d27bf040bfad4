namespace Editors
{
    public partial interface IPropertyContainer
    {
        /// <summary>
        /// Set when the object's properties changed; the studio's property grid (005 PropertyGrid.RefreshSelection.cs) shows them again
        /// and clears it. AbstractPropertyContainer and Graphics' GViewSelectedItems hold it.
        /// </summary>
        bool Changed { get; set; }
    }
}
