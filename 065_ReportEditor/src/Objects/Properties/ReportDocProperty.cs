/*
 * Property-grid object for a report document, with all behavior inherited from GenericDocProperty.
 */
namespace ReportEditor.Objects.Properties
{
    using AvalonDock;
    using Kernel;
    using ConfigSuite.AttributeHelper;
    [AttributeDisplayName("DisplayName_ReportDocument")]
    public class ReportDocProperty : GenericDocProperty
    {
        public ReportDocProperty(ReportDocument doc) : base(doc)
        {
        }
    }
}
