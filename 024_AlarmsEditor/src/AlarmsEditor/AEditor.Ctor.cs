using AlarmsEditor.ViewFactories;

namespace AlarmsEditor
{
    public partial class AEditor
    {
        /// <summary>
        /// The alarms editor with its own factories: documents are ADocument, views AlarmsDock.
        /// </summary>
        public AEditor() : base(new ADocumentFactory(), new AlarmViewFactory())
        {
        }
    }
}
