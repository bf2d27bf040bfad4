/*
 * Holds mutable migration data for one device: a key and type string, a list of driver document
 * properties, a list of strings for converted documents, and a status text. No logic runs here;
 * whatever code uses it sets and reads each value.
 */
using Kernel.Helpers;
using System.Collections.Generic;

namespace DriverEditor.Objects
{
    public class DriverDeviceMigrator
    {
        private string _key;
        private string _type;
        private List<Properties.DriverDocumentProperty> _propsDocument;
        private List<string> _docsConverted;
        private string _status;

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Both lists start null and are never created here, so one must be assigned before items
        /// are added.
        /// </summary>
        public List<Properties.DriverDocumentProperty> PropsDocument
        {
            get { return _propsDocument; }
            set { _propsDocument = value; }
        }

        public List<string> DocsConverted
        {
            get { return _docsConverted; }
            set { _docsConverted = value; }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
