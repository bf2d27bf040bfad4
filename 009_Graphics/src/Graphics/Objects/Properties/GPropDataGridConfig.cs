/*
 * Extends a data grid configuration for the graphics editor so that '#'-prefixed screen tags can
 * be resolved to runtime names. Callers register callbacks that return the map of known screen
 * tags, and that map drives the rewrite of free queries, where each '#key' becomes '@' plus the
 * name looked up through CompiledObject. Lookups return an empty string until CompiledObject is
 * assigned. The class also supplies a conditional tooltip, a change-notifying common-property
 * flag, copying of one named property from another config, and validation hooks that accept
 * everything.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.PropertyObjects;
using Graphics.Objects;
using ImagesEditor;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GPropDataGridConfig", Namespace = "Graphics.Objects.Properties")]
    public class GPropDataGridConfig : PropDataGridConfig, IGraphicProperty, ICommonProperty, ITooltip
    {
        public override string Editor => "Graphics";

        /// <summary>
        /// Backing multicast delegate for the getScreenTag event; it is null while no handler is
        /// attached.
        /// </summary>
        private ScreenTags _getScreenTag;
        public event ScreenTags getScreenTag
        {
            add
            {
                // Lock-free add: CompareExchange stores the combined delegate only if the field
                // still holds the value just read, and otherwise retries with the newer value.
                ScreenTags current = _getScreenTag;
                ScreenTags comparand;
                do
                {
                    comparand = current;
                    current = System.Threading.Interlocked.CompareExchange(ref _getScreenTag, (ScreenTags)Delegate.Combine(comparand, value), comparand);
                }
                while (current != comparand);
            }
            remove
            {
                // The same retry loop as add, but it stores the delegate with the handler removed.
                ScreenTags current = _getScreenTag;
                ScreenTags comparand;
                do
                {
                    comparand = current;
                    current = System.Threading.Interlocked.CompareExchange(ref _getScreenTag, (ScreenTags)Delegate.Remove(comparand, value), comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Keeps at most one handler per method by first removing any entries for the same method,
        /// then adding the new one.
        /// </summary>
        public void RegisterGetScreenTag(ScreenTags handler)
        {
            if (_getScreenTag == null)
                getScreenTag += handler;
            else
            {
                UnregisterGetScreenTag(handler);
                getScreenTag += handler;
            }
        }

        public void UnregisterGetScreenTag(ScreenTags handler)
        {
            if (_getScreenTag != null)
            {
                Delegate[] list = _getScreenTag.GetInvocationList();
                for (int Pos = 0; Pos < list.Length; Pos++)
                {
                    Delegate d = list[Pos];
                    // Only the MethodInfo is compared, not the target, so a handler for the same
                    // method on a different instance is removed as well.
                    if (d.Method == handler.Method)
                    {
                        getScreenTag -= (ScreenTags)d;
                    }
                }
            }
        }

        [Browsable(false)]
        public string TooltipDataGridConfig
        {
            get
            {
                // Returns the tooltip text only when the project setting enables tooltips, and
                // null otherwise.
                if (ProjectSettingsHandler.ShowTooltip)
                    return StringTable.PropertyGrid_Config_DataGridConfig;
                else
                    return null;
            }
        }

        [Browsable(false)]
        public IDocumentLogic CompiledObject { get; set; }

        public delegate Dictionary<string, string> ScreenTags();

        /// <summary>
        /// A Type of 2 is detected by any column Tag starting with '#'. A Type of 1 with a free
        /// query is detected by '#' anywhere in Query. Any other Type returns false.
        /// </summary>
        public bool HasScreenTagConfig()
        {
            bool hasScreenTagConfig = false;

            if (this.Type == 2)
            {
                foreach (DataGridColumn column in this.Columns)
                {
                    if (string.IsNullOrEmpty(column.Tag))
                        continue;

                    if (column.Tag.StartsWith('#'))
                    {
                        hasScreenTagConfig = true;
                        break;
                    }
                }
            }
            else if (this.Type == 1 && this.IsFreeQuery)
            {
                if (!string.IsNullOrEmpty(this.Query) && this.Query.Contains('#'))
                {
                    return true;
                }
            }

            return hasScreenTagConfig;
        }

        /// <summary>
        /// Longer keys are replaced first so that a shorter key cannot consume a prefix of a longer
        /// one: with keys "A" and "AB", handling "A" first would turn "#AB" into "@&lt;value of
        /// A&gt;B". Keys that resolve to an empty name leave the query text unchanged.
        /// </summary>
        public override string UpdateScreenTagFreeQuery(string query)
        {
            Dictionary<string, string> dictionary = this.Col_GetScreenTagsEvent();
            if (dictionary != null)
            {
                foreach (KeyValuePair<string, string> kv in dictionary.OrderByDescending(k => k.Key.Length))
                {
                    string screenTag = GetScreenTag(kv.Key, false);
                    if (string.IsNullOrEmpty(screenTag))
                        continue;

                    query = query.Replace("#" + kv.Key, "@" + screenTag);
                }
            }

            return query;
        }

        /// <summary>
        /// Invoking a multicast delegate returns only the last handler's result, so when several
        /// handlers are registered only the final map is used.
        /// </summary>
        public override Dictionary<string, string> Col_GetScreenTagsEvent()
        {
            if (this._getScreenTag != null)
                return this._getScreenTag();

            return null;
        }

        /// <summary>
        /// For example, "Tank.Level" splits into the suffix ".Level" and the base "Tank", which
        /// gives the lookup key "#Tank._Name". A value of "T1" then yields "T1.Level".
        /// </summary>
        public override string GetScreenTag(string sTemp, bool needHookEvent)
        {
            string result = "";
            string newValue = "";

            if (sTemp.Contains("."))
            {
                // The suffix keeps the first dot and everything after it, including any later
                // dots, while Split keeps only the text before the first dot.
                newValue = sTemp.Substring(sTemp.IndexOf("."));
                sTemp = sTemp.Split('.')[0];
            }

            string key = sTemp;

            if (!key.EndsWith("._Name"))
                key = sTemp + "._Name";

            if (key[0] != '#')
                key = "#" + key;

            if (CompiledObject != null)
            {
                Object oValue = CompiledObject.getScreenTagValue(key);
                // When no value is found, the result stays empty and the suffix is dropped as
                // well.
                if (oValue != null)
                {
                    result = oValue.ToString();
                    result += newValue;
                }
            }

            return result;
        }

        public bool HasError => false;

        private bool _isCommonPropertyEqual = true;
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get => _isCommonPropertyEqual;
            set
            {
                // Change notification is raised only when the value actually changes.
                if (_isCommonPropertyEqual == value)
                    return;

                _isCommonPropertyEqual = value;
                this.SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Returns the table name wrapped in double quotes unless the data source is Microsoft
        /// Access or ODBC MySQL, or no database manager is available. Quotes are added only where
        /// missing, so an already quoted name stays the same. Null or empty names are returned
        /// unchanged.
        /// </summary>
        public string GetTableNameHtml()
        {
            string tableName = this.Table;

            if (!string.IsNullOrEmpty(tableName))
            {
                DatabaseManager dbManager = base.GetDbManager();

                if (dbManager == null)
                    return tableName;

                if (dbManager.dataSource == "MicrosoftAccess")
                    return tableName;

                if (dbManager.IsOdbcMySql())
                    return tableName;

                if (!tableName.StartsWith("\""))
                    tableName = "\"" + tableName;

                if (!tableName.EndsWith("\""))
                    tableName += "\"";
            }

            return tableName;
        }

        /// <summary>
        /// Copies a single property, chosen by name, from another GPropDataGridConfig. Any other
        /// object type or an unrecognised name leaves this instance unchanged.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GPropDataGridConfig config = newValue as GPropDataGridConfig;

            if (config == null)
                return;

            if (propertyName == "ConnectionItem")
            {
                this.ConnectionItem = config.ConnectionItem;
            }
            else if (propertyName == "Table")
            {
                this.Table = config.Table;
            }
            else if (propertyName == "Query")
            {
                this.Query = config.Query;
            }
            else if (propertyName == "IsFreeQuery")
            {
                this.IsFreeQuery = config.IsFreeQuery;
            }
            else if (propertyName == "Type")
            {
                this.Type = config.Type;
            }
        }

        public void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Always reports the input as valid and leaves the errors list untouched.
        /// </summary>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return true;
        }

        public void UpdateTooltip()
        {
            // Raises a change notification for "TooltipName" so that bound views re-read the
            // tooltip.
            this.SetChanged("TooltipName");
        }
    }
}
