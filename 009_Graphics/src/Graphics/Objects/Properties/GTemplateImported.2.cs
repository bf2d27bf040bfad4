/*
 * Holds a document name and an information text given at construction, both of which can be
 * replaced afterwards through their properties.
 */
namespace Graphics.Objects.Properties
{
    public class GTemplateImported
    {
        private string docName;
        private string information;

        public GTemplateImported(string docName, string information)
        {
            this.docName = docName;
            this.information = information;
        }

        public string DocName {
            get { return this.docName; }
            set {
                // String == compares contents, so assigning equal text, or null over null, returns
                // early and keeps the existing field.
                if (this.docName == value) {
                    return;
                }
                this.docName = value;
            }
        }

        public string Information
        {
            get { return this.information; }
            set
            {
                if (this.information == value) {
                    return;
                }
                this.information = value;
            }
        }
    }
}
