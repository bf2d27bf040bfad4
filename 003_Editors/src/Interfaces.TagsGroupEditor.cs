namespace Editors
{
    // Members of IDocument that 058_TagsGroupEditor's view calls through it (TagsGroupView.MenuCommand's
    // SaveAs on its Document; Save is in Interfaces.HistoryEditor.cs); AbstractDocument holds them.

    public partial interface IDocument
    {
        void SaveAs();
    }
}
