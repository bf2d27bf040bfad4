
/*
 * Exposes a driver URI's settings as typed properties, each mapped to a fixed position in the Item
 * string line: address at 0, tag type at 1, simulation type at 2, legacy flag at 3 and quantity at
 * 4. Every getter parses its element out of Item on each read. Every setter writes through
 * StringLine and then reports the change by name.
 */
namespace Kernel.Helpers.Drivers
{
    public class DriverABURI : CommURI, IDriverABURI
    {
        public DriverABURI(string uri) : base(uri)
        {         
        }

        public string Address
        {
            get
            {
                return StringLine.GetElement(Item, 0);
            }
            set
            {
                // Comparing first means assigning the current value leaves Item untouched and
                // raises no change notification.
                if (Address != value)
                {
                    // SetElement returns the whole line with position 0 replaced, and it is stored
                    // back so later getters see the new value.
                    Item = StringLine.SetElement(Item, 0, value);
                    SetChanged("Address");
                }
            }
        }

        public int TagTypeIndex
        {
            get
            {
                // Position 1 is parsed as an integer by StringLine on every read rather than
                // cached.
                return StringLine.GetElementInt(Item, 1);
            }
            set
            {
                if (TagTypeIndex != value)
                {
                    Item = StringLine.SetElementInt(Item, 1, value);
                    SetChanged("DataTypeIndex");
                }
            }
        }

        public int SimulationTypeIndex
        {
            get
            {
                return StringLine.GetElementInt(Item, 2);
            }
            set
            {
                if (SimulationTypeIndex != value)
                {
                    Item = StringLine.SetElementInt(Item, 2, value);
                    SetChanged("SimulationTypeIndex");
                }
            }
        }

        public bool IsABLegacy
        {
            get
            {
                return StringLine.GetElementBool(Item, 3);
            }
            set
            {
                if (IsABLegacy != value)
                {
                    Item = StringLine.SetElementBool(Item, 3, value);
                    SetChanged("IsABLegacy");
                }
            }
        }

        public string Quantity
        {
            get
            {
                return StringLine.GetElement(Item, 4);
            }

            set
            {
                if (Quantity != value)
                {                  
                    // Quantity is kept as raw text, not parsed to a number like the two index
                    // properties.
                    Item = StringLine.SetElement(Item, 4, value);
                    SetChanged("Quantity");
                }
            }
        }
    }
}
