/*
 * Wraps a document so a property grid can show it, copying the editor's name, the document's name
 * and its path into properties that report changes, and mapping the document's type to an index
 * string. The constructor subscribes to the document's Renamed event, so Name and CompletePath
 * follow later renames. Each setter stores its value and then calls SetChanged with the property's
 * name. getIndex trims the type, switches on its length, checks one telling character and then
 * compares the whole string. Drivers documents are further mapped by driver type, and System
 * Functions Library documents are mapped by name through GetDocumentIndex.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;

namespace AvalonDock
{
    public class GenericDocProperty : AbstractPropertyContainer, IPropertyGridHelper
    {
        /// <summary>
        /// A null document leaves every field null, so Name and Type read null and getIndex returns
        /// "". Type is filled only when the document has an editor.
        /// </summary>
        public GenericDocProperty(IDocument doc)
        {
            if (doc != null)
            {
                if (doc.Editor != null)
                    m_sType = doc.Editor.Name;

                m_doc = doc;
                m_sName = doc.Name;
                m_sCompletePath = doc.Path;
                // The handler assigns through the property setters rather than the fields, so each
                // rename raises change notifications for both Name and CompletePath. A sender that
                // is not an IDocument is ignored.
                doc.Renamed += new System.EventHandler(delegate (object sender, System.EventArgs e)
                {
                    IDocument renamedDoc = sender as IDocument;
                    if (renamedDoc != null)
                    {
                        Name = renamedDoc.Name;
                        CompletePath = renamedDoc.Path;
                    }
                });
            }
        }

        protected string m_sCompletePath;
        /// <summary>
        /// Marked read-only for the grid, yet the setter stays public so the rename handler can
        /// update it.
        /// </summary>
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_Name")]
        [AttributeDescription("Description_DocName")]
        [AttributeTooltip("PropertyGrid_Info_Name")]
        [System.ComponentModel.ReadOnly(true)]
        [AttributeCategory("Category_Doc")]
        public virtual string Name
        {
            get { return m_sName; }
            set { m_sName = value; SetChanged("Name"); }
        }

        /// <summary>
        /// Hidden from the grid by Browsable(false), but still kept current on rename.
        /// </summary>
        [AttributeDisplayName("DisplayName_CompletePath")]
        [System.ComponentModel.ReadOnly(true)]
        [AttributeCategory("Category_Doc")]
        [Browsable(false)]
        [AttributeDescription("Description_CompletePath")]
        public virtual string CompletePath
        {
            get { return m_sCompletePath; }
            set { m_sCompletePath = value; SetChanged("CompletePath"); }
        }

        protected string m_sName;
        [AttributeCategory("Category_Doc")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_Type")]
        [AttributeDescription("Description_Type")]
        [AttributeTooltip("PropertyGrid_Info_Type")]
        [System.ComponentModel.ReadOnly(true)]
        public virtual string Type
        {
            get { return m_sType; }
            set { m_sType = value; SetChanged("Type"); }
        }

        protected string m_sType;

        /// <summary>
        /// Hidden from the grid; getIndex reads it when the type is "Drivers".
        /// </summary>
        [HideProperty]
        [Browsable(false)]
        public virtual IDocument Document
        {
            get { return m_doc; }
            set { m_doc = value; SetChanged("Document"); }
        }

        protected IDocument m_doc;

        /// <summary>
        /// Only trailing spaces are trimmed, so "Tags  " yields "TagsDocument" but " Tags" yields
        /// "". A null or unmatched type also gives "". Matching is case-sensitive.
        /// </summary>
        public override string getIndex()
        {
            string Index = Type?.TrimEnd(' ');

            if (Index == null)
                return "";

            char ch1;
            int length = Index.Length;

            switch (length)
            {
                case 2:
                    if (Index == "PI")
                        return "PIDocument";
                    break;
                case 3:
                    if (Index == "VXL")
                        return "VXLDocument";
                    break;
                case 4:
                    if (Index == "Tags")
                        return "TagsDocument";
                    break;
                case 6:
                    if (Index == "Images")
                        return "ImagesDocument";
                    break;
                // The seven-letter names differ at index 2: 'c' in Recipes, 'i' in Drivers, 'p' in
                // Reports. The full comparison still rejects other seven-letter strings that share
                // that character.
                case 7:
                    ch1 = Index[2];
                    if (ch1 == 'c' && Index == "Recipes")
                        return "RecipeDocument";

                    if (ch1 == 'i' && Index == "Drivers")
                    {
                        // Requires Document to be an IDriverDocument whenever the type is
                        // "Drivers". Any other object makes the cast throw, and a null Document
                        // makes the member access throw. Driver types not listed here fall back to
                        // "DriverDocument".
                        switch (((IDriverDocument)Document).Type)
                        {
                            case DriverTypes.AB_Eip:
                                return "allen-bradley-logix";

                            case DriverTypes.Bacnet:
                                return "bacnet";

                            case DriverTypes.GEF_Fanuc:
                                return "ge-srtp";

                            case DriverTypes.ModbusTcp:
                                return "mod-bus-tcp";

                            case DriverTypes.Mqtt:
                                return "mqtt";

                            case DriverTypes.S7:
                                return "siemens";

                            case DriverTypes.SNMP_Services:
                                return "snmp";

                            default:
                                return "DriverDocument";
                        }
                    }

                    if (ch1 == 'p' && Index == "Reports")
                        return "ReportDocument";
                    break;
                case 8:
                    // The eight-letter names are told apart by their first letter: D, S and T.
                    ch1 = Index[0];
                    if (ch1 == 'D' && Index == "Database")
                        return "DatabaseDocument";

                    if (ch1 == 'S' && Index == "Services")
                        return "ServiceDocument";

                    if (ch1 == 'T' && Index == "Triggers")
                        return "TriggerDocument";
                    break;
                case 9:
                    if (Index == "Tunneling")
                        return "TunnelingDocument";
                    break;
                case 10:
                    // "Data Types" and "Tags Group" differ in their first letter. The Tags Group
                    // entry returns a page name with an .html extension rather than a document
                    // key.
                    ch1 = Index[0];
                    if (ch1 == 'D' && Index == "Data Types")
                        return "DataTypeDocument";

                    if (ch1 == 'T' && Index == "Tags Group")
                        return "TagsGroupProperties.html";
                    break;
                case 11:
                    if (Index == "Tag History")
                        return "HistoricsDocument";
                    break;
                case 13:
                    // Index 4 is the fifth character. It is 'D' in "OPC DA Client", 'U' in "OPC UA
                    // Client" and 'm' in "Alarm History", so one character test picks the
                    // candidate before the full comparison.
                    ch1 = Index[4];
                    if (ch1 == 'D' && Index == "OPC DA Client")
                        return "OPCDADocument";

                    if (ch1 == 'U' && Index == "OPC UA Client")
                        return "OPCUAClientDocument";

                    if (ch1 == 'm' && Index == "Alarm History")
                        return "AlarmDocument";
                    break;
                case 14:
                    if (Index == "OPC HDA Client")
                        return "OPCHDAClientDocument";
                    break;
                case 22:
                    if (Index == "User Functions Library")
                        return "UserFunctionLibraryDocument";
                    break;
                case 24:
                    // Here the document's Name, not its Type, decides the result, so each library
                    // gets its own index.
                    if (Index == "System Functions Library")
                        return GetDocumentIndex(Name);
                    break;
            }

            return "";
        }

        #region private methods
        /// <summary>
        /// Most library names map to themselves. SVDatabase maps to "SVDBConnection", DorvaRex maps
        /// to a page name with an .html extension, and SVGroupScreenHelper maps to a numeric
        /// string. Any other name, including null, falls to the default and yields
        /// "UserFunctionLibraryDocument", the same value a "User Functions Library" type gives.
        /// </summary>
        private string GetDocumentIndex(string sType)
        {
            switch (sType)
            {
                case "SVTags":
                    return "SVTags";

                case "SVEvent":
                    return "SVEvent";

                case "SVAlarms":
                    return "SVAlarms";

                case "SVReport":
                    return "SVReport";

                case "SVString":
                    return "SVString";

                case "SVHistory":
                    return "SVHistory";

                case "SVSecurity":
                    return "SVSecurity";

                case "SVDatabase":
                    return "SVDBConnection";

                case "SVFile":
                    return "SVFile";

                case "SVRecipe":
                    return "SVRecipe";

                case "DorvaRex":
                    return "DorvaRex.html";

                case "SVMath":
                    return "SVMath";

                case "SVCalviLin":
                    return "SVCalviLin";

                case "SVApplications":
                    return "SVApplications";

                case "SVGraphics":
                    return "SVGraphics";

                case "SVRuleBasedSystem":
                    return "SVRuleBasedSystem";

                case "SVGroupScreenHelper":
                    return "3610";

                default:
                    return "UserFunctionLibraryDocument";
            }
        }
        #endregion private methods

        [Browsable(false)]
        public string PGName => Name;

        /// <summary>
        /// Performs no checks: it leaves errors untouched and always reports the object as valid.
        /// </summary>
        public virtual bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            return true;
        }
    }
}
