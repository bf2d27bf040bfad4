// Written from AppPlugin's calls (062): the item, browse and result types of the OPC DA server host that loads
// AppPlugin (not in this repository). Plain data; GenericServer keeps the items it is given.
using System;
using System.Collections.Generic;

namespace _Kernel.Misc
{
    /// <summary>The COM result codes the plugin returns.</summary>
    public static class HRESULTS
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_FAIL = unchecked((int)0x80004005);

        public static bool Failed(int hr)
        {
            return hr < 0;
        }
    }

    /// <summary>An item's access rights (OPC DA's readable/writeable bits).</summary>
    public enum OPCAccess : short
    {
        READABLE = 1,
        WRITEABLE = 2,
        READWRITEABLE = 3
    }

    /// <summary>An item's quality (OPC DA quality codes).</summary>
    public enum OPCQuality : short
    {
        BAD = 0,
        GOOD = 192
    }

    public class ItemProperty
    {
        public int id;
        public string name;
        public string descr;
        public object val;
    }

    public class ItemDef
    {
        public OPCAccess accRight;
        public List<ItemProperty> properties = new List<ItemProperty>();
    }

    public class ItemData
    {
        public string name;
        public int handle;
        public ItemDef itemDefs = new ItemDef();
        public object Value;
        public OPCQuality Quality;
        public DateTime Timestamp;
    }

    /// <summary>The items the plugin serves; an item's handle is its index in Items.</summary>
    public class ConfigData
    {
        public List<ItemData> Items = new List<ItemData>();

        public ItemData NewItem(string name, int handle, OPCAccess accessRights, object value, OPCQuality quality)
        {
            ItemData item = new ItemData { name = name, handle = handle, Value = value, Quality = quality, Timestamp = DateTime.Now };
            item.itemDefs.accRight = accessRights;
            return item;
        }
    }

    /// <summary>A value a client writes to an item.</summary>
    public class DeviceItemValue
    {
        public int Handle;
        public object Value;
        public bool QualitySpecified;
        public short Quality;
        public bool TimestampSpecified;
        public DateTime Timestamp;
    }

    /// <summary>A branch or item a browse returns.</summary>
    public class BrowseNodeInfo
    {
        public string Name;
        public string ItemID;
        public int Flags;
    }

    /// <summary>An item as the host's cache holds it.</summary>
    public class CacheItemInfo
    {
        public int Handle;
        public short AccessRights;
        public object Value;
        public short Quality;
        public DateTime Timestamp;
    }
}
