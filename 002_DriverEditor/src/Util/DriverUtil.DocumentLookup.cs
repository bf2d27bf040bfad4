/*
 * Resolves driver and channel document files for the driver editor and answers related tag, file
 * and property lookups. A type string is first turned into a ServerType by GetDriverServerType.
 * That value picks an editor from DriverEditors and a base folder from DriverEditorFolders, and
 * the path builders join these with the document name and the editor's extension. The document
 * getters then open the resulting file through that editor's CreateDocument. Other helpers filter
 * engine tags by driver server and group, list driver files by extension, create driver-bound
 * tags, and read worksheet property names from a JSON type description.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Kernel.Tag;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using WPFHelpers.Json;
using ConfigSuite.ProjectSettings.LogLevel;

namespace DriverEditor.Util
{
    public abstract partial class DriverUtil
    {
        /// <summary>
        /// Returns the document's full path minus everything up to and including its first
        /// directory separator, so "Drivers/Modbus/a.drv" (with '/' as separator) becomes
        /// "Modbus/a.drv"; a path with no separator comes back whole.
        /// </summary>
        private static string GetPathTail(object key)
        {
            string text = GetDocumentFullPath(key);

            int index = text.IndexOf(System.IO.Path.DirectorySeparatorChar);
            int start = 0;
            if (index >= 0)
            {
                start = index + 1;
            }
            string s = text;
            return s.Substring(start, s.Length - start);
        }

        /// <summary>
        /// Collects the names of engine tags whose server equals driver, compared upper-cased, and
        /// whose group passes IsMatchingTagGroup; with canBeVector set, dynamic vectors are tested
        /// the same way. Duplicates are kept and the list is sorted before returning.
        /// </summary>
        private static List<string> GetMatchingTagNames(object group, object driver, object engine, bool canBeVector = false)
        {
            List<string> list = new List<string>();
            foreach (ITypeString item in TagManager.RetrieveEngineTags((string)engine))
            {
                ITag tag;
                if ((tag = (item as ITag)) != null)
                {
                    var f = IsMatchingTagGroup(tag, group);
                    if (((string)driver).ToUpper() == tag.CommUri.Server.ToUpper() && f)
                    {
                        // The name must contain a '/' because its second segment is read; that
                        // segment, prefixed with "@", is handed to GeneralTagEnumerator, and the
                        // tag is listed only if the enumerator yields an element.
                        string[] array = tag.Name.ValueString.Split('/');
                        GeneralTagEnumerator generalTagEnumerator = new GeneralTagEnumerator("@" + array[1], null);
                        if (generalTagEnumerator.MoveNext())
                        {
                            // The listed name is trimmed and backslashes become forward slashes.
                            list.Add(tag.Name.ValueString.Trim().Replace('\\', '/'));
                            generalTagEnumerator.Dispose();
                        }
                    }
                }
                else if (canBeVector && item is DynamicVector)
                {
                    DynamicVector dynamicVector = (DynamicVector)item;
                    var f = IsMatchingVectorGroup(dynamicVector, group);
                    if (((string)driver).ToUpper() == dynamicVector.CommUri.Server.ToUpper() & f)
                    {
                        AbstractTypeString current = dynamicVector.Current;
                        // When the vector's current element is a named tag, only the part before
                        // the first '[' is kept, so "Motors/Speed[3]" yields "Motors/Speed";
                        // otherwise the vector's AtomicName is used.
                        var name = (current is ITag currentTag && currentTag.Name != null) ? currentTag.Name.ValueString.Split('[')[0].Trim().Replace('\\', '/') : dynamicVector.AtomicName.Trim();
                        list.Add(name);
                    }
                }
            }
            list.Sort();
            return list;
        }

        /// <summary>
        /// Group comparison ignores case on Windows and is exact elsewhere, so "Line1" matches
        /// "LINE1" only on Windows.
        /// </summary>
        private static bool IsMatchingVectorGroup(object vector, object group)
        {
            bool matches = false;
            string vectorGroup = ((DynamicVector)vector).CommUri.Group;
            switch (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                case true:
                    matches = vectorGroup.ToUpper() == ((string)group).ToUpper();
                    break;
                default:
                    matches = vectorGroup == (string)group;
                    break;
            }
            return matches;
        }

        /// <summary>
        /// Same platform-dependent rule as IsMatchingVectorGroup, applied to a tag's CommUri group.
        /// </summary>
        private static bool IsMatchingTagGroup(object tag, object group)
        {
            bool matches = false;
            string tagGroup = ((ITag)tag).CommUri.Group;
            switch (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                case true:
                    matches = tagGroup.ToUpper() == ((string)group).ToUpper();
                    break;
                default:
                    matches = tagGroup == (string)group;
                    break;
            }
            return matches;
        }

        /// <summary>
        /// Picks a file pattern from the driver name, and any name other than the three listed
        /// falls back to "*.drv". It then searches path and all subfolders, maps each hit through
        /// pathBuilder.GetBaseFilePath, and keeps the results accepted by PredicateCache.IsPathSet.
        /// </summary>
        private static List<string> ListDriverFiles(object path, object driver)
        {
            PathBuilder pathBuilder = new PathBuilder();
            pathBuilder.marker = (string)driver;
            string searchPattern;
            if (pathBuilder.marker == "OPC DA Client")
            {
                searchPattern = "*.opcdacl";
            }
            else if (pathBuilder.marker == "Database")
            {
                searchPattern = "*.db";
            }
            else if (pathBuilder.marker == "OPC UA Client")
            {
                searchPattern = "*.opcuacl";
            }
            else
            {
                searchPattern = "*.drv";
            }
            return Directory.EnumerateFiles((string)path, searchPattern, SearchOption.AllDirectories).Select(new Func<string, string>(pathBuilder.GetBaseFilePath)).Where(new Func<string, bool>(PredicateCache.Instance.IsPathSet)).ToList<string>();
        }

        /// <summary>
        /// Returns null when docName or type is empty, the path cannot be built, the file is
        /// missing, or no editor exists for the server type. Otherwise it returns the editor's
        /// CreateDocument result, which is also null if that result is not an AbstractDocument.
        /// </summary>
        public static AbstractDocument GetAbstractDriverDocument(string docName, string type)
        {
            string text = null;
            if (!string.IsNullOrEmpty(docName))
            {
                text = GetDriverFilePath(docName, type);
            }
            if (text == null || !File.Exists(text) || string.IsNullOrEmpty(type))
            {
                return null;
            }
            ServerType driverServerType = GetDriverServerType(type);
            AbstractEditor abstractEditor = DriverEditors.GetValueOrDefault(driverServerType);
            if (!(abstractEditor != null))
            {
                return null;
            }
            return abstractEditor.CreateDocument(text) as AbstractDocument;
        }

        /// <summary>
        /// Same flow as GetAbstractDriverDocument but with the channel path, and a rooted docName
        /// skips any extension check there.
        /// </summary>
        public static AbstractDocument GetAbstractChannelDriverDocument(string docName, string type)
        {
            string text = null;

            if (!string.IsNullOrEmpty(docName))
            {
                text = GetChannelFilePath(docName, type);
            }
            if (text == null || !File.Exists(text) || string.IsNullOrEmpty(type))
            {
                return null;
            }
            ServerType driverServerType = GetDriverServerType(type);
            AbstractEditor abstractEditor = DriverEditors.GetValueOrDefault(driverServerType);
            if (!(abstractEditor != null))
            {
                return null;
            }
            return abstractEditor.CreateDocument(text) as AbstractDocument;
        }
        /// <summary>
        /// Yields null whenever the opened document is not a DriverDocument.
        /// </summary>
        public static DriverDocument GetDriverDocument(string docName, string type) => (GetAbstractDriverDocument(docName, type) as DriverDocument);

        /// <summary>
        /// A null or blank type maps to DEVICE_RTU and gives null. A rooted name gets the editor
        /// extension appended when it has none, and is rejected if its extension differs, compared
        /// case-sensitively: with extension "drv", "C:\x\a" gives "C:\x\a.drv" and "C:\x\a.DRV"
        /// gives null.
        /// </summary>
        public static string GetDriverFilePath(string docName, string type)
        {
            ServerType driverServerType = GetDriverServerType(type);
            if (driverServerType == ServerType.DEVICE_RTU)
            {
                return null;
            }
            AbstractEditor abstractEditor = DriverEditors.GetValueOrDefault(driverServerType);
            if (abstractEditor == null)
            {
                return null;
            }
            if (System.IO.Path.IsPathRooted(docName))
            {
                if (string.IsNullOrEmpty(Path.GetExtension(docName)))
                {
                    return docName + "." + abstractEditor.Extention;
                }
                if (Path.GetExtension(docName) != "." + abstractEditor.Extention)
                {
                    return null;
                }
                return docName;
            }
            // The folder is concatenated directly, so it must already end with a separator.
            string text2 = DriverEditorFolders.GetValueOrDefault(driverServerType);
            if (text2 == null)
            {
                return null;
            }
            // Plugin drivers get a subfolder named by the raw type string as passed in, not the
            // normalized one: folder "P\Drivers\", type "Modbus", docName "Line1" gives
            // "P\Drivers\Modbus\Line1.drv" when the extension is "drv".
            if (driverServerType == ServerType.Driver)
            {
                text2 = text2 + type + System.IO.Path.DirectorySeparatorChar;
            }
            return text2 + docName + "." + abstractEditor.Extention;
        }

        /// <summary>
        /// Channels live in a subfolder named after the document, giving folder + [type +
        /// separator] + docName + separator + docName + "." + DeviceExtention. A rooted docName is
        /// returned unchanged before the type is checked, so even an empty type yields that path.
        /// </summary>
        public static string GetChannelFilePath(string docName, string type)
        {
            if (System.IO.Path.IsPathRooted(docName))
            {
                return docName;
            }
            ServerType driverServerType = GetDriverServerType(type);
            if (driverServerType == ServerType.DEVICE_RTU)
            {
                return null;
            }
            AbstractEditor abstractEditor = DriverEditors.GetValueOrDefault(driverServerType);
            if (abstractEditor == null)
            {
                return null;
            }
            string text = DriverEditorFolders.GetValueOrDefault(driverServerType);
            if (text == null)
            {
                return null;
            }
            if (driverServerType == ServerType.Driver)
            {
                text = text + type + System.IO.Path.DirectorySeparatorChar + docName + System.IO.Path.DirectorySeparatorChar;
            }
            else
            {
                text = text + docName + System.IO.Path.DirectorySeparatorChar;
            }
            text = text + docName + "." + abstractEditor.DeviceExtention;
            return text;
        }
        /// <summary>
        /// Builds the folder that GetChannelFilePath places the channel file in. For plugin drivers
        /// no trailing separator is added ("P\Drivers\Modbus\Ch1"), while other types end with one
        /// ("P\Opc\Ch1\").
        /// </summary>
        public static string GetChannelFolderPath(string docName, string type)
        {
            string text;
            if (System.IO.Path.IsPathRooted(docName))
            {
                return docName;
            }
            ServerType driverServerType = GetDriverServerType(type);
            if (driverServerType == ServerType.DEVICE_RTU)
            {
                return null;
            }
            // The editor is not used here, but a type without one still produces null, which keeps
            // this method consistent with the file-path builders.
            if (DriverEditors.GetValueOrDefault(driverServerType) == null)
            {
                return null;
            }
            text = DriverEditorFolders.GetValueOrDefault(driverServerType);
            if (text == null)
            {
                return null;
            }
            if (driverServerType == ServerType.Driver)
            {
                text = text + type + System.IO.Path.DirectorySeparatorChar + docName;
            }
            else
            {
                text = text + docName + System.IO.Path.DirectorySeparatorChar;
            }
            return text;
        }

        /// <summary>
        /// Spaces are removed and the name is upper-cased before lookup, so "OPC UA Client" is
        /// looked up as "OPCUACLIENT". A null or blank type maps to DEVICE_RTU. Any name not in
        /// ServerTypesByName, and any of supportedDrivers, is treated as a plugin driver.
        /// </summary>
        public static ServerType GetDriverServerType(string type)
        {
            ServerType result;
            if (!string.IsNullOrEmpty(type))
            {
                type = type.Trim().Replace(" ", "").ToUpper();
                if (type.Length == 0)
                {
                    return ServerType.DEVICE_RTU;
                }
                if (ServerTypesByName.TryGetValue(type, out result))
                {
                    return supportedDrivers.Contains(result.ToString()) ? ServerType.Driver : result;
                }
                return ServerType.Driver;
            }
            return ServerType.DEVICE_RTU;
        }

        /// <summary>
        /// Returns 0 on success, 5 when the tag document has no manager, 6 when the license refuses
        /// the next tag, and -1 after logging an exception. Tags saved before a stop remain, and a
        /// tag whose save fails is skipped without changing the result.
        /// </summary>
        public static int TagIntegration(string tagDocument, List<TagIntegrationItem> tags, string driverPath)
        {
            int result = 0;
            try
            {
                TagManager manager = TagManager.GetManager(tagDocument, false);
                if (manager != null)
                {
                    string pluginName = Paths.GetFullNameFromPath(driverPath).Replace('\\', '/');
                    // The driver document name becomes the Group of every created tag's comm URI.
                    string driverName = Paths.GetDocumentFullNameFromPath(driverPath, Paths.DriverPath, "drv");
                    // The plugin's JSON description gives an ordered list of item properties, and
                    // multiIndex marks which one holds the element count. A negative or
                    // out-of-range index leaves no size property, so every tag is created with
                    // size 0.
                    int multiIndex = JsonHelper.GetMultiIndex(pluginName);
                    JObject jsonDoc = JsonHelper.GetJsonDoc(pluginName);
                    List<string> list = new List<string>();
                    string itemTreePath = "";
                    JsonHelperWpf.GetItemsProperties(jsonDoc, ref itemTreePath, ref list, null);
                    string propriedadeEspecial = null;
                    if (multiIndex >= 0 && list.Count > multiIndex)
                    {
                        propriedadeEspecial = list[multiIndex];
                    }
                    foreach (TagIntegrationItem tag in tags)
                    {
                        int size = 0;
                        if (propriedadeEspecial != null && tag.Comm.ContainsKey(propriedadeEspecial))
                        {
                            // A missing or non-numeric value leaves size at 0.
                            int.TryParse(tag.Comm[propriedadeEspecial], out size);
                        }
                        // The license check runs per tag with that tag's size.
                        if (!LicenseInfo.CanCreateNewTag(size))
                        {
                            result = 6;
                            break;
                        }
                        string tagError = "";
                        ITag tag2 = null;
                        // A size above 1 creates a vector of that many elements, flagged with 1;
                        // anything else creates a plain tag. The document name is upper-cased.
                        if (TagManager.SaveNewTag(tag.TagName, tag.TagType, tagDocument.ToUpper(), size > 1 ? 1 : 0, size, 0, 0, false, ref tagError))
                        {
                            ITypeString runtimeTagFromTagName = TagManager.GetRuntimeTagFromTagName(tag.TagName);
                            // For a vector the comm address is written to its first element, and
                            // otherwise to the runtime tag itself.
                            if (size > 1 && runtimeTagFromTagName is Vector1Dim size1Dim && size1Dim.Size1.ValueInt > 0)
                            {
                                tag2 = (size1Dim[0] as ITag);
                            }
                            if (tag2 == null)
                            {
                                tag2 = (runtimeTagFromTagName as ITag);
                            }
                        }
                        if (tag2 != null)
                        {
                            ICommURI iCommURI = new CommURI("")
                            {
                                Server = ServerType.Driver.ToString(),
                                Group = driverName
                            };
                            // Item holds the property values in list order, each followed by '¨'
                            // after a leading '¨'. A missing value leaves an empty slot so
                            // positions stay aligned: for properties [Address, Size] with only
                            // Address "40001", Item is "¨40001¨¨".
                            string str = '¨'.ToString();
                            foreach (string propriedadeEspecial32 in list)
                            {
                                if (tag.Comm.ContainsKey(propriedadeEspecial32))
                                {
                                    str += tag.Comm[propriedadeEspecial32];
                                }
                                str += "¨";
                            }
                            iCommURI.Item = str;
                            // The comm value is the URI string combining server "Driver", the
                            // driver name as group, and this Item.
                            tag2.Comm.Value = iCommURI.Uri;
                        }
                    }
                }
                else
                {
                    result = 5;
                }
            }
            catch (Exception ex)
            {
                string text = string.Format(StringTable.OpenTagIntegration_Exception, ex.Message);
                RuntimeLogger.Log(MessageSeverity.Critical, RuntimeSource.Plugins, text);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Returns the names of the document properties that PredicateCache marks as worksheet
        /// items. The list is empty when type is empty, no JSON description exists, or it has no
        /// properties.
        /// </summary>
        public static List<string> GetWorksheetsProperties(string type)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(type))
            {
                JObject jsonDocByType = JsonHelper.GetJsonDocByType(type);
                if (jsonDocByType != null)
                {
                    List<ConfigurationItem> docProperties = JsonHelper.GetDocProperties(jsonDocByType);
                    if (docProperties != null)
                    {
                        list.AddRange(docProperties
                                      .Where(new Func<ConfigurationItem, bool>(PredicateCache.Instance.IsWorksheetItem))
                                      .Select(new Func<ConfigurationItem, string>(PredicateCache.Instance.GetItemName)));
                    }
                }
            }
            return list;
        }
    }
}
