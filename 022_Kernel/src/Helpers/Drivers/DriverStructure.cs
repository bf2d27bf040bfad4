/*
 * Describes a named, typed structure built from an ordered list of items, with its total length
 * summed from the items. Json.NET turns it to and from text, and deserializing null or empty text
 * gives an empty instance. Clone makes a copy that holds cloned items. Dispose drops the name and
 * type and disposes every item, and a flag turns later calls into no-ops.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kernel.Helpers.Drivers
{
    public partial class DriverStructure
    {
        private string name;
        private string dataType;
        private List<DriverStructureItem> items;
        private bool disposed;
        public DriverStructure()
        {
            items = new List<DriverStructureItem>();
        }
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                }
            }
        }
        public string DataType
        {
            get { return dataType; }
            set
            {
                if (dataType != value)
                {
                    dataType = value;
                }
            }
        }
        public List<DriverStructureItem> Items
        {
            get { return items; }
            set { items = value; }
        }
        /// <summary>
        /// Adds each item's length, so items of 4 and 2 give 6. A null or empty list gives 0.
        /// </summary>
        public int GetStructureLength()
        {
            int length = 0;
            if (this.items != null)
            {
                foreach (var item in items)
                {
                    length += item.GetItemLength();
                }
            }
            return length;
        }
        public string Serialize()
        {
            // Only the public properties are written, so the private disposed flag is not carried
            // over.
            return JsonConvert.SerializeObject(this);
        }
        public static DriverStructure Deserialize(string json)
        {
            // Null or empty text never reaches the parser.
            if (string.IsNullOrEmpty(json))
            {
                return new DriverStructure();
            }
            return JsonConvert.DeserializeObject<DriverStructure>(json);
        }
        public DriverStructure Clone()
        {
            var clone = new DriverStructure
            {
                Name = this.name,
                DataType = this.dataType
            };
            // A null list becomes an empty list in the copy.
            clone.Items = this.items?.Select(item => item.Clone())
                          .ToList() ?? new List<DriverStructureItem>();
            return clone;
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // A second call returns here without touching the items again.
            if (disposed) return;
            if (disposing)
            {
                name = null;
                dataType = null;
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        item.Dispose();
                    }
                    items.Clear();
                    // After this, Items returns null and GetStructureLength returns 0.
                    items = null;
                }
            }
            disposed = true;
        }
    }
}
