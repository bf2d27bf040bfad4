/*
 * Holds a document name and a piece of information text as a plain pair, readable and replaceable
 * through properties, with no validation or change notification.
 */
namespace Graphics.Objects.Properties
{
    public class GTemplateImported
    {
        string docName;
        string information;
        /// <summary>
        /// Stores both arguments as given; null values are kept and returned unchanged by the
        /// properties.
        /// </summary>
        public GTemplateImported(string docName, string information)
        {
            this.docName = docName;
            this.information = information;
        }

        public string DocName
        {
            get
            {
                return docName;
            }
            set
            {
                docName = value;
            }
        }

        public string Information
        {
            get
            {
                return information;
            }
            set
            {
                information = value;
            }
        }

    }
}
