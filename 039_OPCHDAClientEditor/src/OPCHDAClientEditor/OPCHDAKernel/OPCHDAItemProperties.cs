/*
 * Builds an OPC HDA item for property use, either empty or filled from a communication URI plus a
 * tag name.
 */
namespace OPCHDAClientEditor.OPCHDAKernel
{
    using Kernel.Helpers;

    using Kernel.Tag;

    /// <summary>
    /// Contains definitions for an OPC HDA item specifically to use with an OPC HDA property.
    /// </summary>
    public class OPCHDAItemProperties : AbstractOPCHDAItem, IOPCHDAItem, IReferencedObject
    {
        public OPCHDAItemProperties()
        {
        }

        /// <summary>
        /// HdaURI parses the URI once, and each parsed field is copied onto an inherited property;
        /// Sync and Bounds are kept as strings.
        /// </summary>
        public OPCHDAItemProperties(string commURI, string tagName)
        {
            IHdaURI hdaURI = new HdaURI(commURI);
            this.Item = hdaURI.Item;
            // StartTime takes the start date's tag name, while StartTimeDate takes the parsed
            // time; the end fields split the same way.
            this.StartTime = hdaURI.StartDateTagName;
            this.StartTimeDate = hdaURI.StartTime;
            this.EndTime = hdaURI.EndDateTagName;
            this.EndTimeDate = hdaURI.EndTime;
            this.ItemType = hdaURI.ItemType;
            this.NumValues = hdaURI.NumberOfValues;
            this.StartTimeIndex = hdaURI.IndexStartDate;
            this.EndTimeIndex = hdaURI.IndexEndDate;
            this.Sync = hdaURI.Sync.ToString();
            this.Bounds = hdaURI.Bounds.ToString();
            this.Tag = tagName;
        }
    }
}
