// Stand-in for S7CommPlusDriver.ClientApi (PlcTag and its typed tags, ItemAddress, PlcTags) of the
// S7CommPlusDriver library: typed values addressed in the PLC, read and written in one request per
// list through an S7CommPlusConnection (which, in this stand-in, never has a session).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace S7CommPlusDriver.ClientApi
{
    /// <summary>
    /// The address of a variable as its access string: hexadecimal ids joined by dots.
    /// </summary>
    public class ItemAddress
    {
        private readonly string accessString;

        public ItemAddress(string accessString)
        {
            this.accessString = accessString;
        }

        public string GetAccessString()
        {
            return accessString;
        }
    }

    public abstract class PlcTag
    {
        protected PlcTag(string name, ItemAddress address, uint datatype)
        {
            Name = name;
            Address = address;
            Datatype = datatype;
        }

        public string Name { get; }

        public ItemAddress Address { get; }

        public uint Datatype { get; }

        protected abstract object BoxedValue { get; }

        /// <summary>
        /// "Tag " followed by the value: "Tag 12.5".
        /// </summary>
        public override string ToString()
        {
            return "Tag " + Convert.ToString(BoxedValue, CultureInfo.InvariantCulture);
        }
    }

    public abstract class PlcTag<T> : PlcTag
    {
        protected PlcTag(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { }

        public T Value { get; set; }

        protected override object BoxedValue => Value;
    }

    public class PlcTagBool : PlcTag<bool> { public PlcTagBool(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagByte : PlcTag<byte> { public PlcTagByte(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagUSInt : PlcTag<byte> { public PlcTagUSInt(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagSInt : PlcTag<sbyte> { public PlcTagSInt(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagInt : PlcTag<short> { public PlcTagInt(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagWord : PlcTag<ushort> { public PlcTagWord(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagUInt : PlcTag<ushort> { public PlcTagUInt(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagDInt : PlcTag<int> { public PlcTagDInt(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagDWord : PlcTag<uint> { public PlcTagDWord(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagUDInt : PlcTag<uint> { public PlcTagUDInt(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagReal : PlcTag<float> { public PlcTagReal(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }
    public class PlcTagLReal : PlcTag<double> { public PlcTagLReal(string name, ItemAddress address, uint datatype) : base(name, address, datatype) { } }

    public class PlcTagString : PlcTag<string>
    {
        public PlcTagString(string name, ItemAddress address, uint datatype, byte maxLength) : base(name, address, datatype)
        {
            MaxLength = maxLength;
        }

        public byte MaxLength { get; }
    }

    public static class PlcTags
    {
        /// <summary>
        /// Reads every tag in one request; 0 when all values came back.
        /// </summary>
        public static int ReadTags(S7CommPlusConnection connection, List<PlcTag> tags)
        {
            return connection.Exchange(tags);
        }

        /// <summary>
        /// Writes every tag in one request; 0 when the PLC took all values.
        /// </summary>
        public static int WriteTags(S7CommPlusConnection connection, List<PlcTag> tags)
        {
            return connection.Exchange(tags);
        }
    }
}
