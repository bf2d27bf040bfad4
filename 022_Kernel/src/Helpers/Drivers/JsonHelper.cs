/*
 * Reads per-driver JSON configuration files from Paths.DriverConfigPath and turns their sections
 * into values for configuration screens and tag grids. GetJsonDoc and GetJsonDocByType find and
 * parse a file, and most other methods take the resulting JObject and read keys case-insensitively
 * through getValueFromJValue and getValuesFromJArray. GetDocProperties builds ConfigurationItem
 * entries from the "document" array, while the "items" array supplies item order, defaults,
 * disable rules and the multi-item column. The static dicItemsDependents cache is shared state:
 * UpdateDicItemsDependents fills it per driver, and GetItemsDepedentValue reads it, so the update
 * must run first.
 */
using ConfigSuite.ProjectSettings;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace Kernel.Helpers.Drivers
{
    /// <summary>
    /// Every member is static, so all callers share one PropertyChanged event and one
    /// dicItemsDependents cache.
    /// </summary>
    public class JsonHelper
    {
        #region IPropertyChanged Notification

        /// <summary>
        /// Being static, this event keeps its subscribers referenced until they unsubscribe.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChanged;

        private static void NotifyPropertyChanged(string p = "")
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                // The sender is null because there is no instance to report.
                eventHandler(null, new PropertyChangedEventArgs(p));
            }
        }

        #endregion IPropertyChanged Notification

        #region Load Configuration Files

        /// <summary>
        /// Maps a driver name to a map from dependency key to the item contents that depend on it.
        /// It stays null until UpdateDicItemsDependents first runs.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<string>>> dicItemsDependents;

        public static List<string> GetAllDriversJson()
        {
            try
            {
                // Any exception, such as a missing directory or denied access, yields an empty
                // list instead of propagating. The list holds full file paths.
                return Directory.GetFiles(Paths.DriverConfigPath, "*.json").ToList();
            }
            catch
            {
                return new List<string>();
            }
        }
        /// <summary>
        /// Reads the top-level "showStatus" key. A JSON boolean or a string like "true" or "False"
        /// parses, and a missing, non-scalar or unparsable value gives false.
        /// </summary>
        public static bool CheckStatus(JObject jsonDoc)
        {
            if (jsonDoc != null)
            {
                JValue value = jsonDoc.GetValue("showStatus", StringComparison.CurrentCultureIgnoreCase) as JValue;
                if (value != null)
                {
                    bool resultBool;
                    if (bool.TryParse(value.Value.ToString(), out resultBool))
                    {
                        return resultBool;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the driver file whose name is the middle segment of a document name. For example,
        /// "Driver/Modbus/Sheet1" matches Modbus.json, while Mod.json does not match because of the
        /// trailing slash.
        /// </summary>
        public static JObject GetJsonDoc(string docName)
        {
            JObject result = null;

            try
            {
                string driverJsonPath = Paths.DriverConfigPath;
                if (Directory.Exists(driverJsonPath))
                {
                    string[] driverJsonFiles = Directory.GetFiles(driverJsonPath, "*.json");
                    for (int i = 0; i < driverJsonFiles.Length; i++)
                    {
                        string file = driverJsonFiles[i];
                        string filename = Path.GetFileNameWithoutExtension(file);
                        // The prefix test is case-sensitive, and the loop does not stop at a
                        // match, so if several files match, the last one parsed wins. A null
                        // docName throws here, and the catch below turns that into a null result.
                        if (docName.Trim().StartsWith("Driver/" + filename + "/"))
                        {
                            result = JObject.Parse(File.ReadAllText(file));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure is logged at Debug level and ends the scan, so the
                // method returns whatever it had matched before, usually null.
                Logger.Log(LogLevel.MessageSeverity.Debug, ex);
            }

            return result;
        }

        public static JObject GetJsonDocByType(string type)
        {
            JObject result = null;

            try
            {
                string driverJsonPath = Paths.DriverConfigPath;
                if (Directory.Exists(driverJsonPath))
                {
                    string[] driverJsonFiles = Directory.GetFiles(driverJsonPath, "*.json");
                    for (int i = 0; i < driverJsonFiles.Length; i++)
                    {
                        string file = driverJsonFiles[i];
                        string filename = Path.GetFileNameWithoutExtension(file);
                        // Compares the bare file name with the type case-insensitively through
                        // ToUpper. For example, type "modbus" matches Modbus.json, and a null type
                        // never matches, so the result stays null.
                        if (filename != null && type != null && filename.ToUpper() == type.ToUpper())
                        {
                            result = JObject.Parse(File.ReadAllText(file));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Debug, ex);
            }

            return result;
        }

        /// <summary>
        /// Builds one ConfigurationItem per entry of the "document" array, skipping entries without
        /// a "name". Missing keys get defaults: Width "100", Label equal to Name, and Component
        /// "textbox". Comm is set only when the value parses as a boolean.
        /// </summary>
        public static List<ConfigurationItem> GetDocProperties(JObject jsonDoc)
        {
            List<ConfigurationItem> result = new List<ConfigurationItem>();
            if (jsonDoc != null)
            {
                JArray docProperties = jsonDoc.GetValue("document", StringComparison.CurrentCultureIgnoreCase) as JArray;
                if (docProperties != null)
                {
                    foreach (JObject properties in docProperties)
                    {
                        ConfigurationItem item = new ConfigurationItem();
                        item.Name = getValueFromJValue(properties, "name");
                        if (item.Name != null)
                        {
                            string commString = getValueFromJValue(properties, "comm");
                            bool resultBool;
                            if (commString != null && bool.TryParse(commString, out resultBool))
                            {
                                item.Comm = resultBool;
                            }

                            item.Row = getValueFromJValue(properties, "row");
                            item.MarginLeft = getValueFromJValue(properties, "marginLeft");
                            item.MarginRight = getValueFromJValue(properties, "marginRight");
                            item.Width = getValueFromJValue(properties, "width");
                            // IsNullOrEmpty also catches an explicit empty string or JSON null,
                            // which getValueFromJValue returns as "", so those widths become "100"
                            // too.
                            if (string.IsNullOrEmpty(item.Width))
                            {
                                item.Width = "100";
                            }

                            item.DefaultValue = getValueFromJValue(properties, "default");
                            item.Label = getValueFromJValue(properties, "label");
                            if (string.IsNullOrEmpty(item.Label))
                            {
                                item.Label = item.Name;
                            }

                            string component = getValueFromJValue(properties, "component");
                            // Lowercasing makes "TextBox" and "textbox" end up as the same
                            // component value.
                            item.Component = component != null ? component.ToLower() : "textbox";

                            // Read Items
                            item.Items = getValuesFromJArray(properties, "items", null); // Add Items

                            // Read Visible property
                            JObject visibleObj = properties.GetValue("visible", StringComparison.CurrentCultureIgnoreCase) as JObject;
                            if (visibleObj != null)
                            {
                                // "visible" names another property and the value or values of it
                                // that make this item visible.
                                string depClmName = getValueFromJValue(visibleObj, "property");
                                List<string> depValue = new List<string>();
                                string val = getValueFromJValue(visibleObj, "value");
                                // A scalar "value" wins over the array form. A JSON null comes
                                // back as "", which is non-null, so it is added as a single empty
                                // value. For example, {"property":"mode","value":["A","B"]} yields
                                // the list ["A","B"].
                                if (val != null)
                                {
                                    depValue.Add(val);
                                }
                                else
                                {
                                    depValue = getValuesFromJArray(visibleObj, "value", null); // Dependent Value
                                }

                                // The dependency is recorded only when both a property name and at
                                // least one value are present. Otherwise VisibleDepedency keeps
                                // its default.
                                if (!string.IsNullOrEmpty(depClmName) && depValue.Count > 0)
                                {
                                    item.VisibleDepedency = new KeyValuePair<string, List<string>>(depClmName, depValue);
                                }
                            }

                            // Read isWorksheet Property
                            string isWorksheet = getValueFromJValue(properties, "isWorksheet");
                            // A missing key passes null to TryParse, which fails, so IsWorksheet
                            // is false unless the value parses as true.
                            item.IsWorksheet = bool.TryParse(isWorksheet, out bool n) && n;

                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }
        #endregion Load Configuration Files

        #region Read Document Properties

        /// <summary>
        /// Works like CheckStatus for any key, but also returns false when the key holds JSON null.
        /// </summary>
        public static bool CheckProperty(JObject jsonDoc, string property)
        {
            if (jsonDoc != null)
            {
                JValue value = jsonDoc.GetValue(property, StringComparison.CurrentCultureIgnoreCase) as JValue;
                if (value != null)
                {
                    if (value.Value != null)
                    {
                        bool resultBool;
                        if (bool.TryParse(value.Value.ToString(), out resultBool))
                        {
                            return resultBool;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns whether the "useStructure" section is enabled, along with the property it names.
        /// The property defaults to "" when the section or the key is missing.
        /// </summary>
        public static (bool, string) CheckStructureInfo(JObject jsonDoc)
        {
            if (jsonDoc == null)
            {
                return (false, "");
            }

            JObject useStructureObj = jsonDoc.GetValue("useStructure", StringComparison.CurrentCultureIgnoreCase) as JObject;
            if (useStructureObj != null)
            {
                string useStructure = getValueFromJValue(useStructureObj, "isEnabled");
                string structurePropName = getValueFromJValue(useStructureObj, "property");
                // A JSON boolean true reaches here as "True" and a string as written, so ToUpper
                // accepts both. Anything other than a true value counts as disabled.
                return ((useStructure != null) && useStructure.ToUpper() == "TRUE", structurePropName ?? "");
            }

            return (false, "");
        }

        /// <summary>
        /// When no driver file matches docName, the null document yields a default
        /// ConfigurationItem.
        /// </summary>
        public static ConfigurationItem GetReadProperties(string docName)
        {
            JObject jsonDoc = JsonHelper.GetJsonDoc(docName);

            return GetReadWriteProperties(true, jsonDoc);
        }

        /// <summary>
        /// isRead chooses the "read" or the "write" section. Only Label and Show are copied, and
        /// each only when present and valid, so other fields keep the ConfigurationItem defaults.
        /// </summary>
        public static ConfigurationItem GetReadWriteProperties(bool isRead, JObject jsonDoc)
        {
            ConfigurationItem result = new ConfigurationItem();
            string type = "read";
            if (!isRead)
            {
                type = "write";
            }

            if (jsonDoc != null)
            {
                JObject readObj = jsonDoc.GetValue(type, StringComparison.CurrentCultureIgnoreCase) as JObject;
                if (readObj != null)
                {
                    string label = getValueFromJValue(readObj, "label");
                    if (label != null)
                    {
                        result.Label = label;
                    }

                    string show = getValueFromJValue(readObj, "show");
                    bool resultBool;
                    if (show != null && bool.TryParse(show, out resultBool))
                    {
                        result.Show = resultBool;
                    }
                }
            }

            return result;
        }

        #endregion Read Document Properties

        #region Multiple Sheet Read

        /// <summary>
        /// Returns item names in the order of the "items" array, skipping entries with a missing or
        /// empty name. An unknown document gives an empty list.
        /// </summary>
        public static List<string> GetOrderOfItemsProperties(string docName)
        {
            List<string> result = new List<string>();

            JObject jsonDoc = GetJsonDoc(docName);
            if (jsonDoc != null)
            {
                JArray items = jsonDoc.GetValue("items", StringComparison.CurrentCultureIgnoreCase) as JArray;
                if (items != null)
                {
                    foreach (JObject i in items)
                    {
                        string itemName = getValueFromJValue(i, "name");
                        if (!string.IsNullOrEmpty(itemName))
                        {
                            result.Add(itemName);
                        }
                    }
                }
            }

            return result;
        }

        #region Subscribe Items
        public static bool NeedSubscribeItems(string docName)
        {
            JObject jObject = JsonHelper.GetJsonDoc(docName);
            return NeedSubscribeItems(jObject);
        }

        /// <summary>
        /// Accepts a JSON boolean or a string that parses as true. The "is object" pattern acts
        /// only as a null check on the token.
        /// </summary>
        public static bool NeedSubscribeItems(JObject jObject)
        {
            if (jObject != null && jObject.GetValue("subscribeItems", StringComparison.CurrentCultureIgnoreCase) is object val)
            {
                if (bool.TryParse(val.ToString(), out bool needSubscribeItems) && needSubscribeItems == true)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Returns the "autoRead" property name with its list of trigger values, or null when the
        /// section, the property or the "values" array is missing. An empty array gives an empty
        /// list, not null, and null entries are skipped.
        /// </summary>
        public static Tuple<string, List<string>> GetAutoReadDictionary(JObject jObject)
        {
            if (jObject != null)
            {
                JObject autoRead = jObject.GetValue("autoRead", StringComparison.CurrentCultureIgnoreCase) as JObject;
                if (autoRead != null)
                {
                    string property = getValueFromJValue(autoRead, "property");
                    if (property != null)
                    {
                        JArray valuesJArray = autoRead.GetValue("values", StringComparison.CurrentCultureIgnoreCase) as JArray;
                        if (valuesJArray != null)
                        {
                            List<string> values = new List<string>();
                            foreach (JValue value in valuesJArray)
                            {
                                if (value.Value != null)
                                {
                                    values.Add(value.Value.ToString());
                                }
                            }

                            return new Tuple<string, List<string>>(property, values);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the zero-based position, in "items", of the first item that has "multiitems"
        /// true and component "multi", or -1 when there is none.
        /// </summary>
        public static int GetMultiIndex(string docName)
        {
            int multiIndex = -1;

            JObject jsonDoc = JsonHelper.GetJsonDoc(docName);
            if (jsonDoc == null)
            {
                return -1;
            }

            JArray items = jsonDoc.GetValue("items", StringComparison.CurrentCultureIgnoreCase) as JArray;
            if (items == null)
            {
                return -1;
            }

            foreach (JObject item in items)
            {
                // The counter advances before the tests, so it tracks the position of every item,
                // including those that do not qualify. For example, a match on the third item
                // returns 2.
                multiIndex++;
                string isMultiTagstring = getValueFromJValue(item, "multiitems");
                if (isMultiTagstring != null && isMultiTagstring.ToLower() == "true")
                {
                    if (item.GetValue("component", StringComparison.CurrentCultureIgnoreCase) is object val)
                    {
                        if (val.ToString().ToLower() == "multi")
                        {
                            return multiIndex;
                        }
                    }
                }
            }

            return -1;
        }

        #endregion Multiple Sheet Read

        #region Write Items

        /// <summary>
        /// Returns [column, values] or [column, values, disableValue] from an item's "isEnable"
        /// section, or null when the section, the column or the values are missing.
        /// </summary>
        public static string[] getIsEnableParams(JObject jObject)
        {
            string[] Params = null;
            JObject isEnableObj = jObject.GetValue("isEnable", StringComparison.CurrentCultureIgnoreCase) as JObject;
            if (isEnableObj != null)
            {
                string disableColName = getValueFromJValue(isEnableObj, "column");
                string disableColValues = getValueFromJValue(isEnableObj, "values");
                if (disableColName != null && disableColValues != null)
                {
                    string disableValue = getValueFromJValue(isEnableObj, "disableValue");
                    Params = ((disableValue != null) ? new string[3] : new string[2]);
                    Params[0] = disableColName;
                    Params[1] = disableColValues;
                    if (disableValue != null)
                    {
                        Params[2] = disableValue;
                    }

                    int indexOfIsEnable;
                    // A numeric column is shifted up by one, so "2" becomes "3", and a non-numeric
                    // column name is kept as written.
                    if (int.TryParse(Params[0], out indexOfIsEnable))
                    {
                        Params[0] = (indexOfIsEnable + 1).ToString();
                    }
                }
            }

            return Params;
        }

        #region Item Common methods
        /// <summary>
        /// Distinguishes three cases that callers rely on: null when the key is missing or holds an
        /// object or array, "" for JSON null, and otherwise the value's ToString, so booleans come
        /// back as "True" or "False". Key lookup ignores case under the current culture.
        /// </summary>
        public static string getValueFromJValue(JObject jObj, string key)
        {
            JValue docValue = jObj.GetValue(key, StringComparison.CurrentCultureIgnoreCase) as JValue;
            if (docValue != null)
            {
                if (docValue.Value != null)
                {
                    return docValue.Value.ToString();
                }

                return "";
            }

            return null;
        }

        /// <summary>
        /// Never returns null. A missing key, or a scalar other than the serial-port marker, gives
        /// an empty list.
        /// </summary>
        public static List<string> getValuesFromJArray(JObject jObj, string key, Dictionary<string, string> dic)
        {
            List<string> list = new List<string>();
            object docvalues = jObj.GetValue(key, StringComparison.CurrentCultureIgnoreCase);
            if (docvalues != null)
            {
                if (docvalues is JArray)
                {
                    JArray docayValues = docvalues as JArray;
                    if (docayValues != null)
                    {
                        foreach (JToken doccValue in docayValues)
                        {
                            // Scalar array entries become strings, with JSON nulls skipped. Object
                            // entries are not added to the list and feed only the optional
                            // dictionary.
                            JValue docValue = doccValue as JValue;
                            if (docValue != null)
                            {
                                if (docValue.Value != null)
                                {
                                    list.Add(docValue.Value.ToString());
                                }
                            }
                            else
                            {
                                JObject jobj = doccValue as JObject;
                                if (jobj != null)
                                {
                                    if (dic != null)
                                    {
                                        object item = jobj.GetValue("content", StringComparison.CurrentCultureIgnoreCase);
                                        object selectedParent = jobj.GetValue("selectedParent", StringComparison.CurrentCultureIgnoreCase);
                                        if (item != null && selectedParent != null)
                                        {
                                            // Records content to selectedParent pairs.
                                            // Dictionary.Add throws on a repeated content value,
                                            // and that exception is not caught here.
                                            dic.Add(item.ToString(), selectedParent.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (docvalues is JValue)
                {
                    JValue docValues = ((JValue)docvalues);
                    object propValue = docValues.Value;
                    // The marker is matched case-insensitively and expands to the serial port
                    // names present on the machine at call time.
                    if ((propValue != null) && propValue.ToString().ToUpper() == "#SERIAL PORT#")
                    {
                        string[] ports = null;
                        try
                        {
                            ports = SerialPort.GetPortNames();
                            if (ports != null)
                            {
                                list.AddRange(ports.ToList());
                            }
                        }
                        catch (PlatformNotSupportedException ex)
                        {
                            // Only PlatformNotSupportedException is caught and logged, leaving the
                            // list empty. Other exceptions propagate.
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, Messages.RuntimeSource.Driver, ("SERIAL PORT -- "), ex);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Maps each named item to its "default", which is null when that key is missing. A
        /// repeated name makes Dictionary.Add throw, and jsonDoc must not be null.
        /// </summary>
        public static Dictionary<string, string> GetItemsProperties(JObject jsonDoc)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            JArray items = jsonDoc.GetValue("items", StringComparison.CurrentCultureIgnoreCase) as JArray;
            if (items != null)
            {
                foreach (JObject i in items)
                {
                    string propName = getValueFromJValue(i, "name");
                    if (!string.IsNullOrEmpty(propName))
                    {
                        string propDefValue = getValueFromJValue(i, "default");
                        result.Add(propName, propDefValue);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds disable rules only for items whose isEnable section has a disableValue, meaning
        /// three parameters.
        /// </summary>
        public static List<TagsGridColumnDisabledValues> GetDisabledItems(JObject jsonDoc)
        {
            List<TagsGridColumnDisabledValues> result = new List<TagsGridColumnDisabledValues>();

            JArray items = jsonDoc.GetValue("items", StringComparison.CurrentCultureIgnoreCase) as JArray;
            if (items != null)
            {
                // The index is 1-based and advances for every item, not just those with rules, so
                // it matches the item's position in "items".
                int index = 1;
                foreach (JObject i in items)
                {
                    string[] isEnableParams = getIsEnableParams(i);
                    if (isEnableParams != null && isEnableParams.Length > 2)
                    {
                        // The arguments are passed in the order values, disableValue, column and
                        // index, which differs from the parameter array order.
                        TagsGridColumnDisabledValues data = new TagsGridColumnDisabledValues(isEnableParams[1], isEnableParams[2], isEnableParams[0], index);
                        result.Add(data);
                    }

                    index++;
                }
            }

            return result;
        }

        public static object GetValueFromJObject(JObject jsonDoc, string property)
        {
            if (jsonDoc != null && property != null)
            {
                // Unlike the other lookups, this uses GetValue without a comparison, so the key
                // must match exactly. It returns the raw value, such as a bool, long or string,
                // rather than a string.
                JValue value = jsonDoc.GetValue(property) as JValue;
                if (value != null)
                {
                    return value.Value;
                }
            }

            return null;
        }

        #endregion Item Common methods

        public static List<string> GetItemsDepedentValue(string driverName, string value)
        {
            // Returns the stored list itself, so changes a caller makes to it change the cache. It
            // returns null when either the driver or the value is unknown.
            if (dicItemsDependents.ContainsKey(driverName) && dicItemsDependents[driverName].ContainsKey(value))
            {
                return dicItemsDependents[driverName][value];
            }

            return null;
        }

        /// <summary>
        /// Inverts a content-to-parents map for one driver. Each value is a ';'-separated list of
        /// keys, and each key collects the contents that name it. For example, {"A":"x;y","B":"x"}
        /// becomes {"x":["A","B"],"y":["A"]}.
        /// </summary>
        public static void UpdateDicItemsDependents(string name, Dictionary<string, string> dicJson)
        {
            if (dicItemsDependents == null)
            {
                dicItemsDependents = new Dictionary<string, Dictionary<string, List<string>>>();
            }

            Dictionary<string, List<string>> dicStr = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, string> kvp in dicJson)
            {
                // Split keeps empty segments, so a trailing ';' in "x;" also files the content
                // under the key "".
                string[] keys = kvp.Value.Split(';');
                foreach (string key in keys)
                {
                    List<string> lst = null;
                    if (dicStr.ContainsKey(key))
                    {
                        lst = dicStr[key];
                    }
                    else
                    {
                        lst = new List<string>();
                    }

                    lst.Add(kvp.Key);
                    // Writing the list back stores it for a new key; for an existing key it is the
                    // same list.
                    dicStr[key] = lst;
                }
            }

            // Removing the old entry first lets a driver be registered again without Add throwing,
            // and the new map fully replaces the previous one.
            if (dicItemsDependents.ContainsKey(name))
            {
                dicItemsDependents.Remove(name);
            }

            dicItemsDependents.Add(name, dicStr);
        }

        #endregion Write Items
    }
}
