/*
 * Presents positions 1 to 3 of the inherited Item string as typed properties, each read and
 * written through StringLine with the 0xa8 argument. Each setter compares with its own getter and,
 * only on a difference, rewrites its position and raises SetChanged with the property name. A
 * named PropertyIndex is parsed against an enum picked by the current ObjectIndex.
 */
using Kernel.Helpers;
using System;
using System.Linq;

namespace Kernel.Helpers
{
    public class DriverBacnetURI : CommURI, Kernel.Helpers.IDriverBacnetURI
    {
        /// <summary>
        /// Held only in memory: it is not stored in Item, and setting it raises no SetChanged.
        /// </summary>
        object propertySource;

        public DriverBacnetURI(string uri) : base(uri)
        {

        }

        public int ObjectIndex
        {
            get
            {
                string sURI = StringLine.GetElement(this.Item, 1, 0xa8);
                int iIndex = Enum.GetNames(typeof(eDriverBacnetTypes)).ToList().IndexOf(sURI);

                // Text that is not a member name of eDriverBacnetTypes reads as 0, the same as the
                // first member.
                if (iIndex < 0)
                    return 0;
                else
                    return iIndex;
            }

            set
            {

                // Since unknown text reads as 0, setting 0 over it writes nothing; a value outside
                // the name array throws IndexOutOfRangeException.
                if (ObjectIndex != value)
                {
                    // Writes the eDriverBacnetTypes name at that position, the form the getter
                    // matches.
                    this.Item = StringLine.SetElement(this.Item, 1, Enum.GetNames(typeof(eDriverBacnetTypes))[value], 0xa8);
                    SetChanged("ObjectIndex");
                }
            }
        }
        public string Instance
        {
            get
            {
                return StringLine.GetElement(this.Item, 2, 0xa8);
            }

            set
            {
                if (Instance != value)
                {
                    this.Item = StringLine.SetElement(this.Item, 2, value, 0xa8);
                    SetChanged("Instance");
                }
            }
        }

        public int PropertyIndex
        {
            get
            {
                int iRet = 0;
                string sPropertyIndexValue = StringLine.GetElement(this.Item, 3, 0xa8);

                // Position 3 may hold a number or a name: "7" returns 7 directly, and a name falls
                // through to the enum parse.
                if (int.TryParse(sPropertyIndexValue, out iRet))
                    return iRet;
                else
                {
                    // The enum type comes from the first element of what BacnetHelper returns for
                    // ObjectIndex; Enum.Parse throws ArgumentException if no member matches.
                    var iEnum = Enum.Parse((BacnetHelper.getObjectProperties(ObjectIndex) as Array).GetValue(0).GetType(), sPropertyIndexValue);
                    return (int)iEnum;
                }
            }

            set
            {
                if (PropertyIndex != value)
                {
                    // Stores the number, so later reads take the TryParse branch and no longer
                    // depend on ObjectIndex.
                    this.Item = StringLine.SetElementInt(this.Item, 3, value, 0xa8);
                    SetChanged("PropertyIndex");
                }
            }
        }

        public object PropertySource
        {
            get
            {
                return this.propertySource;
            }

            set
            {
                this.propertySource = value;
            }
        }
    }
}
