namespace AlarmsEditor
{
    public partial class ADocument
    {
        /// <summary>
        /// Handler of FillViewEvent: the view refills itself from the document.
        /// </summary>
        public delegate void FillView(ADocument document);
    }
}
