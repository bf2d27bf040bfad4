/*
 * Presents positions 0 to 2 of the inherited Item string as a tag name and two integer indexes,
 * all read and written through StringLine with the 0xa8 argument. The setters write only their own
 * position and raise SetChanged with the property name.
 */
namespace Kernel.Helpers
{
    public class DriverGESrtpURI : CommURI, Kernel.Helpers.IDriverGESrtpURI
    {
        

        public DriverGESrtpURI(string uri) : base(uri)
        {
            
        }

        public string TagName
        {
            get
            {
                return StringLine.GetElement(this.Item, 0, 0xa8);
            }

            set
            {
                // Comparing with the getter first means an equal value neither rewrites Item nor
                // raises SetChanged.
                if (TagName != value)
                {
                    this.Item = StringLine.SetElement(this.Item, 0, value, 0xa8);
                    SetChanged("TagName");
                }
            }
        }
        public int DataFormatIndex
        {
            get
            {
                return StringLine.GetElementInt(this.Item, 1, 0xa8);
            }

            set
            {
                // Stored as an integer, unlike the name-based indexes used elsewhere, so the index
                // itself is what is saved.
                if (DataFormatIndex != value)
                {
                    this.Item = StringLine.SetElementInt(this.Item, 1, value, 0xa8);
                    SetChanged("DataFormatIndex");
                }
            }
        }

        public int SimulationTypeIndex
        {
            get
            {
                return StringLine.GetElementInt(this.Item, 2, 0xa8);
            }
            set
            {
                if (SimulationTypeIndex != value)
                {
                    this.Item = StringLine.SetElementInt(this.Item, 2, value, 0xa8);
                    SetChanged("SimulationTypeIndex");
                }
            }
        }

    }
}
