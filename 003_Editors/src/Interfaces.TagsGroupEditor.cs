namespace Editors
{
    // Members of IDocument that 058_TagsGroupEditor's view calls through it (TagsGroupView.MenuCommand's
    // Save and SaveAs on its Document); AbstractDocument holds them.

    public partial interface IDocument
    {
        void Save();

        void SaveAs();
    }
}
