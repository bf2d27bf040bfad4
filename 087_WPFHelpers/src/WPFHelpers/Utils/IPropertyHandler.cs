namespace WPFHelpers.Utils
{
    /// <summary>
    /// Reads and writes the properties of one object by name.
    /// </summary>
    public interface IPropertyHandler
    {
        T GetPropertyValue<T>(string propertyName);

        void SetPropertyValue<T>(string propertyName, T value);
    }
}
