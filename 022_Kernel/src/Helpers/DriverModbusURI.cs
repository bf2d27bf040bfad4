/*
 * Presents positions 1 to 4 of the inherited Item string as an address, two enum-backed indexes
 * and a length, using StringLine with the 0xa8 argument. The IO and data type indexes are stored
 * as enum member names and read back as their positions in the name arrays. Setters write only on
 * a difference and then raise SetChanged with the property name.
 */
using System;
using System.Linq;

namespace Kernel.Helpers
{
    public class DriverModbusURI : CommURI, Kernel.Helpers.IDriverModbusURI
    {
        
        public DriverModbusURI(string uri) : base(uri)
        {
            
        }

        public string Address
        {
            get
            {
                return StringLine.GetElement(this.Item, 2, 0xa8);
            }

            set
            {
                if (Address != value)
                {
                    this.Item = StringLine.SetElement(this.Item, 2, value, 0xa8);
                    SetChanged("Address");
                }
            }
        }
        
        public int IOIndex
        {
            get
            {
                string sIOValue = StringLine.GetElement(this.Item, 1, 0xa8);
                int iIndex = Enum.GetNames(typeof(ModbusHelper.IOTypes)).ToList().IndexOf(sIOValue);

                // Text that is not an IOTypes member name reads as 0, the same as the first
                // member.
                if (iIndex < 0)
                    return 0;
                else
                    return iIndex;
            }

            set
            {
                if (IOIndex != value)
                {
                    // Writes the IOTypes name at that position, the form the getter matches.
                    this.Item = StringLine.SetElement(this.Item, 1, Enum.GetNames(typeof(ModbusHelper.IOTypes))[value], 0xa8);
                    SetChanged("IOIndex");
                }
            }
        }

        public int TypeIndex
        {
            get
            {
                string sTipValue = StringLine.GetElement(this.Item, 3, 0xa8);
                int iIndex = Enum.GetNames(typeof(BitConvertHelper.DataType)).ToList().IndexOf(sTipValue);

                // Unknown data type text reads as 0, so it cannot be told apart from the first
                // DataType member.
                if (iIndex < 0)
                    return 0;
                else
                    return iIndex;
            }

            set
            {
                // Writes the DataType name, not the number; a value outside the name array throws
                // IndexOutOfRangeException.
                if (TypeIndex != value)
                {
                    this.Item = StringLine.SetElement(this.Item, 3, Enum.GetNames(typeof(BitConvertHelper.DataType))[value], 0xa8);
                    SetChanged("TypeIndex");
                }
            }
        }

        public int Length
        {
            get
            {
                int iLength = StringLine.GetElementInt(this.Item, 4, 0xa8);

                // Clamps the stored count: 0 or -3 both read as 1.
                if (iLength < 1)
                    return 1;
                else 
                    return iLength;
            }

            set
            {
                // Because of the clamp, setting 1 over a stored 0 writes nothing, and storing 0 or
                // less reads back as 1.
                if (Length != value)
                {
                    this.Item = StringLine.SetElementInt(this.Item, 4, value, 0xa8);
                    SetChanged("Length");
                }
            }
        }
    }
}
