/*
 * Holds the data for one migrated device: its key, a device description, the names of converted
 * documents and a status string, each a get/set property with no checks.
 */
using System.Collections.Generic;

namespace Editors.Migrator
{
    public class DeviceMigratorItem
    {
        private string _key;
        private string _deviceInfo;
        /// <summary>
        /// Starts as null because the constructor creates no list, so a caller must assign one
        /// before adding to it.
        /// </summary>
        private List<string> _docsconverted;
        private string _status;

        public DeviceMigratorItem()
        {

        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }

        public List<string> DocsConverted
        {
            get { return _docsconverted; }
            set { _docsconverted = value; }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
