namespace Editors
{
    // Members of the editor interfaces that 002_DriverEditor calls through them (DriverUtil.Create and
    // SetDriverHeaders set a property of the documents their editors give); AbstractDocument holds them.

    public partial interface IDocument
    {
        bool UpdateDocProperty(string propertyName, string propertyValue);
    }
}
