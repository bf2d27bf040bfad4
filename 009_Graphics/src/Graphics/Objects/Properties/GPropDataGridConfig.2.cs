/*
 * Extends the data grid configuration with graphics-side behaviour: screen tags (names starting
 * with "#") are turned into runtime control values and substituted into free queries. Tag names
 * come from handlers registered on the getScreenTag event. Values are read through CompiledObject,
 * which must be set before GetScreenTag can return anything but an empty string. The class also
 * quotes table names for most data sources, copies selected properties from another instance by
 * name, and reports tooltip and common-property state to the property grid.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Controls;
using System.Runtime.Serialization;
using System.ComponentModel;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.DataBaseHelper;
using Editors.PropertyObjects;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// A GenericProdDataGridConfig class. The PropertyGrid uses to work with DatacGridConfigEditor.
    /// </summary>
    [DataContract(Name = "GPropDataGridConfig", Namespace = "Graphics.Objects.Properties")]
    public class GPropDataGridConfig : PropDataGridConfig, IGraphicProperty, ICommonProperty, ITooltip
    {
        public delegate Dictionary<string, string> ScreenTags();
        /// <summary>
        /// Runtime document object that GetScreenTag queries for control values; while it is null,
        /// every tag resolves to an empty string.
        /// </summary>
        IDocumentLogic _CompiledObject; // This value is used to execute in runtime.

        [Browsable(false)]
        public string TooltipDataGridConfig
        {
            get
            {
                // Returns null when tooltips are turned off in the project settings, so no tooltip
                // is shown.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip == false)
                    return null;
                return ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_DataGridConfig;
            }
        }
        public override string Editor
        {
            get
            {
                return "Graphics";
            }
        }
        public event ScreenTags getScreenTag;
        /// <summary>
        /// Keeps at most one subscription per handler method: if the event already has subscribers,
        /// any delegate with the same method is removed before the handler is added.
        /// </summary>
        public void RegisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag == null)
                getScreenTag += handler;
            else
            {
                UnregisterGetScreenTag(handler);
                getScreenTag += handler;
            }
        }
        public void UnregisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag != null)
            {
                // Loops over a snapshot of the invocation list, so removing from the event inside
                // the loop does not disturb the iteration. Delegates are matched by method only,
                // so the same method bound to different instances is removed too.
                var delegates = getScreenTag.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    var del = delegates[i];
                    if (del.Method == handler.Method)
                    {
                        getScreenTag -= (ScreenTags)del;
                    }
                }
            }
        }

        [Browsable(false)]
        public IDocumentLogic CompiledObject
        {
            get
            {
                return _CompiledObject;
            }
            set
            {
                _CompiledObject = value;
            }
        }
        /// <summary>
        /// Type 2 needs screen tags when any column Tag starts with "#". Type 1 needs them only for
        /// a free query whose text contains "#" anywhere. Every other type returns false.
        /// </summary>
        public bool HasScreenTagConfig()
        {
            if (Type == 2)
            {
                //If there exists a configured column that needs screentag
                foreach (var item in Columns)
                {
                    if (!string.IsNullOrEmpty(item.Tag))
                    {
                        if (item.Tag.StartsWith("#"))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            if (Type == 1)
            {
                if (IsFreeQuery)
                {
                    if (!string.IsNullOrEmpty(Query))
                    {
                        if (Query.Contains("#"))
                            return true;
                    }
                }
            }
            return false;
        }
        public override string UpdateScreenTagFreeQuery(string query)
        {
            var sbTagsIndex = Col_GetScreenTagsEvent();
            if (sbTagsIndex != null)
            {
                string value;
                // Longer keys are replaced first, so a short key that prefixes a longer one, such
                // as "Tank" inside "Tank1", cannot break the longer tag. Each "#key" becomes "@"
                // plus the resolved value, and keys that resolve to empty are left unchanged.
                foreach (var item in sbTagsIndex.OrderByDescending(k => k.Key.Length))
                {
                    value = GetScreenTag(item.Key, false);
                    if (!string.IsNullOrEmpty(value))
                        query = query.Replace("#" + item.Key, "@" + value);
                }
            }
            return query;
        }
        public override Dictionary<string, string> Col_GetScreenTagsEvent()
        {
            if (getScreenTag != null)
            {
                // With several subscribers, invoking the event returns only the last handler's
                // dictionary.
                return getScreenTag();
            }
            return null;
        }
        public override string GetScreenTag(string sTemp, bool needHookEvent)
        {

            string value = "";
            string sPropName = "";
            // Example: "Motor.Speed" gives sPropName ".Speed" and sTemp "Motor". sTemp then
            // becomes "Motor._Name" and is searched as "#Motor._Name". A runtime value of "M1" is
            // returned as "M1.Speed".
            if (sTemp.Contains(".")) // To differentiate the sub property
            {
                sPropName = sTemp.Substring(sTemp.IndexOf(".")); // keep the property name
                sTemp = sTemp.Split('.')[0]; // Extract the before when you divide by dot
            }
            if (sTemp.EndsWith("._Name") == false)
                sTemp = sTemp + "._Name";

            string sTagToSearch = sTemp;
            if (sTemp[0] != '#')
                sTagToSearch = "#" + sTemp;

            // If there is no compiled object, or it returns null, the result is the empty string,
            // which UpdateScreenTagFreeQuery treats as unresolved.
            if (CompiledObject != null)
            {
                object value1 = CompiledObject.getScreenTagValue(sTagToSearch); // Access Run-time control value.

                if (value1 != null)
                {
                    value = value1.ToString();
                    value += sPropName;
                }
            }
            return value;
        }
        #region [ ICommonProperty ]
        public bool HasError                              // ICommonProperty
        {
            get { return false; }
        }

        bool _IsCommonPropertyEqual = true;
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return _IsCommonPropertyEqual;
            }
            set
            {
                // Raises the change notification only when the value actually differs.
                if (_IsCommonPropertyEqual != value)
                {
                    _IsCommonPropertyEqual = value;
                    base.SetChanged(nameof(IsCommonPropertyEqual));
                }
            }
        }
        #endregion
        /// <summary>
        /// Gets the double-quoted table name.
        /// </summary>
        public string GetTableNameHtml()
        {
            // Returns the name unquoted when it is empty, when there is no database manager, or
            // for Microsoft Access and ODBC MySQL. Otherwise only the missing double quotes are
            // added, so Orders and "Orders" both yield "Orders" in quotes.
            string table = this.Table;
            if (string.IsNullOrEmpty(table))
                return table;

            DatabaseManager dbm = base.GetDbManager();
            if (dbm == null)
                return table;
            if (dbm.dataSource == "MicrosoftAccess")
                return table;
            else if (dbm.IsOdbcMySql())
                return table;

            if (!table.StartsWith("\""))
                table = "\"" + table;
            if (!table.EndsWith("\""))
                table = table + "\"";
            return table;
        }
        #region [ Implements IValidationable ]
        /// <summary>
        /// Copies only the named property from another GPropDataGridConfig. A different object type
        /// or an unlisted property name leaves this instance unchanged.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GPropDataGridConfig value = newValue as GPropDataGridConfig;
            if (value == null)
                return;
            switch (propertyName)
            {
                case "Table":
                    base.Table = value.Table;
                    break;
                case "Query":
                    base.Query = value.Query;
                    break;
                case "IsFreeQuery":
                    base.IsFreeQuery = value.IsFreeQuery;
                    break;
                case "Type":
                    base.Type = value.Type;
                    break;
                case "ConnectionItem":
                    base.ConnectionItem = value.ConnectionItem;
                    break;
            }
        }
        /// <summary>
        /// When copy and paste,
        /// </summary>
        public void CloneValidationEvents(object oTargetObject)
        {
            //no impl
        }
        /// <summary>
        /// When OK is clicked in DatagridConfig editor
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // Accepts every input and adds nothing to errors.
            return true;
        }
        #endregion
        public void UpdateTooltip()
        {
            // Raises the change notification under the name "TooltipName".
            base.SetChanged("TooltipName");
        }
    }
}
