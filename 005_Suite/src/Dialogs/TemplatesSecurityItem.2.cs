/*
 * Pairs a display name with the GDocument it stands for, as one entry of the templates list; the
 * dialog compares Template by reference to avoid listing a document twice.
 */
using Graphics;

namespace Suite.Dialogs
{
    public class TemplatesSecurityItem
    {
        #region >--------------------------------------------------------> Members

        string name;
        GDocument template;

        #endregion
        #region >> Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TemplatesSecurityItem(string name, GDocument template)
        {
            // The dialog passes the document's Name here, but the copy is stored separately and
            // not kept in step with it.
            this.name = name;
            this.template = template;
        }

        #endregion 
        #region >--------------------------------------------------------> Properties

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public GDocument Template
        {
            get { return this.template; }
            set { this.template = value; }
        }

        #endregion

    }
}
