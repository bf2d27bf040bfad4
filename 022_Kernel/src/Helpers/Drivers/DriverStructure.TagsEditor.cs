namespace Kernel.Helpers.Drivers
{
    public partial class DriverStructure
    {
        /// <summary>
        /// The fixed size of the structure in bytes, when the device gives one; null when the size
        /// is the sum of its items' lengths and each member's offset follows the one before.
        /// </summary>
        public int? ByteSize { get; set; }
    }

    public partial class DriverStructureItem
    {
        public DriverStructureItem()
        {
        }

        /// <summary>
        /// The item of a structure member: its name, its tag type and its number of elements (1 for
        /// a single tag); the PLC type, and with it the length, is chosen afterwards.
        /// </summary>
        public DriverStructureItem(string member, string type, int arraySize)
        {
            _member = member;
            _type = type;
            _arraySize = arraySize;
        }
    }
}
