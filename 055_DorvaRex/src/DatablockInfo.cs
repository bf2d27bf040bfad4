namespace DorvaRex
{
    /// <summary>
    /// A memory area of the PLC by name, with its relation id: a data block, or one of the I, Q,
    /// M, T and C areas.
    /// </summary>
    public struct DatablockInfo
    {
        public string name;
        public uint id;
    }
}
