namespace OPCHDAClientEditor
{
    public partial class OPCHDADocument
    {
        /// <summary>
        /// The view is to show the document again (OPCHDAView.FillView); saving is true when the
        /// refill follows a save.
        /// </summary>
        public delegate void FillView(OPCHDADocument document, bool saving);
    }
}
