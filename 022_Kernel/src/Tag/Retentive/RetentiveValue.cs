using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Kernel.Tag.Retentive
{
    /// <summary>
    /// The retained values of the viewer's own tags: kept by tag name and written to a JSON file
    /// on every change, so they survive a restart of the viewer.
    /// </summary>
    public class RetentiveValue
    {
        private readonly string file;
        private readonly Dictionary<string, object> values;

        public RetentiveValue(string file)
        {
            this.file = file;
            values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(file))
            {
                Dictionary<string, object> read = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file));
                if (read != null)
                    foreach (KeyValuePair<string, object> kv in read)
                        values[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// The retained value of a tag, or null if it has none.
        /// </summary>
        public object Get(string tagName)
        {
            lock (values)
            {
                object v;
                return values.TryGetValue(tagName, out v) ? v : null;
            }
        }

        public void Set(string tagName, object value)
        {
            lock (values)
            {
                values[tagName] = value;
                string dir = Path.GetDirectoryName(Path.GetFullPath(file));
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllText(file, JsonConvert.SerializeObject(values));
            }
        }
    }
}
