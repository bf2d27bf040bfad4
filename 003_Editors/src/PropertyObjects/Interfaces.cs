namespace Editors.PropertyObjects
{
    /// <summary>
    /// A property that can be switched on and off.
    /// </summary>
    public partial interface IPropertyEnabled
    {
    }

    /// <summary>
    /// An object whose properties can be switched on and off.
    /// </summary>
    public partial interface IEnabledProperties
    {
    }

    /// <summary>
    /// A property of a tag that several tags may share.
    /// </summary>
    public partial interface ICommonTagProperty
    {
    }

    /// <summary>
    /// A property that may be hidden in the property grid.
    /// </summary>
    public interface IPGVisibility
    {
    }
}
