/*
 * Reads an XML file of data-type declarations and turns each user-defined type it declares into a
 * tag document under Paths.UDTPath, returning the paths of the documents it opened.
 * ImportDataTypes loads the XML, asks DetectFormat which of two layouts the file uses, and then
 * walks the element names for that layout. For each declaration whose target file stays inside the
 * UDT folder, as checked by IsInUdtFolder, it opens a document through the shared tagEditor. It
 * then fills that document's TagManager with items that the shared allocator builds from types
 * resolved by GetMappedType, and saves it. The allocator, editor and type map are static, so every
 * call shares them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using ConfigSuite.Internationalization;
using ConfigSuite.ItemData.Tag;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Tag;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;

namespace TagsEditor
{
    /// <summary>
    /// Declared abstract but holds only static members, so it is used through ImportDataTypes
    /// without an instance.
    /// </summary>
    public abstract class XmlPlcOpenImporter
    {
        /// <summary>
        /// Layouts that DetectFormat can recognise. Unknown is the zero value and makes
        /// ImportDataTypes log an error and return null.
        /// </summary>
        enum DocumentFormat
        {
            Unknown = 0,
            PlcOpen_12_1 = 1,
            PlcOpen_12_2 = 2
        }

        /// <summary>
        /// Builds tag item objects from a type name and an optional array size. The importer checks
        /// each result for null and skips that item when it is null.
        /// </summary>
        static readonly TagItemAllocator allocator = new TagItemAllocator();
        /// <summary>
        /// Shared editor that creates the UDT documents and, in GetMappedType, lists the documents
        /// already known. It is constructed once, with shouldNotOpenDocument set.
        /// </summary>
        static readonly TEditor tagEditor = new TEditor(shouldNotOpenDocument: true);
        /// <summary>
        /// Maps elementary PLC type names to the tag types passed to the allocator. Keys use the
        /// default case-sensitive comparer, so "INT" maps to Integer but "int" does not.
        /// </summary>
        static readonly Dictionary<string, string> typeMap = new Dictionary<string, string>
        {
            { "BOOL"  , "Boolean"  },
            { "BYTE"  , "Integer"  },
            { "WORD"  , "Integer"  },
            { "DWORD" , "Integer"  },
            { "INT"   , "Integer"  },
            { "DINT"  , "Integer"  },
            { "USINT" , "Integer"  },
            { "UINT"  , "Integer"  },
            { "UDINT" , "Integer"  },
            { "REAL"  , "Float"    },
            { "DATE"  , "DateTime" },
            { "LDATE" , "DateTime" },
        };

        /// <summary>
        /// Classifies the loaded document first by the suffix of the root's xmlns attribute,
        /// trimmed and compared case-insensitively. Only when no suffix matches does it fall back
        /// to the root element's exact name.
        /// </summary>
        static DocumentFormat DetectFormat(XmlDocument doc)
        {
            // A document without a root element has nothing to classify.
            if (doc.DocumentElement == null)
            {
                return DocumentFormat.Unknown;
            }

            // GetAttribute returns an empty string when the attribute is absent, so a root with no
            // xmlns is Unknown here and never reaches the element-name fallback below.
            string ns = doc.DocumentElement.GetAttribute("xmlns");
            if (string.IsNullOrEmpty(ns))
            {
                return DocumentFormat.Unknown;
            }

            ns = ns.Trim();

            // The suffix checks run before the name checks, so a recognised namespace decides the
            // format even when the root name would point to the other layout.
            if (ns.EndsWith("TC65SC65BWG7TF10", StringComparison.InvariantCultureIgnoreCase))
            {
                return DocumentFormat.PlcOpen_12_2;
            }

            if (ns.EndsWith("tc6_0100", StringComparison.InvariantCultureIgnoreCase) ||
                ns.EndsWith("tc6_0200", StringComparison.InvariantCultureIgnoreCase) ||
                ns.EndsWith("tc6_0201", StringComparison.InvariantCultureIgnoreCase))
            {
                return DocumentFormat.PlcOpen_12_1;
            }

            // Reached only when xmlns is present but ends in none of the listed suffixes. These
            // comparisons are case-sensitive, so a root named "PROJECT" gives Unknown.
            string elemName = doc.DocumentElement.Name;

            if (elemName == "Project")
            {
                return DocumentFormat.PlcOpen_12_2;
            }

            if (elemName == "project")
            {
                return DocumentFormat.PlcOpen_12_1;
            }

            return DocumentFormat.Unknown;
        }

        /// <summary>
        /// Tells whether a .dt path lies inside the UDT folder. Both paths are made absolute, and
        /// the base gets a trailing separator so that a sibling folder sharing the prefix does not
        /// match: with base C:\Udt, C:\UdtOld\a.dt fails while C:\Udt\a.dt passes. A declaration
        /// name such as ..\x resolves above the folder and is rejected.
        /// </summary>
        static bool IsInUdtFolder(string filepath)
        {
            // An empty or null UDTPath falls back to the process's current directory.
            string baseDir = System.IO.Path.GetFullPath(string.IsNullOrEmpty(Paths.UDTPath) ? "." : Paths.UDTPath);
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseDir += System.IO.Path.DirectorySeparatorChar;
            }

            string fullPath = System.IO.Path.GetFullPath(filepath);
            // The comparison ignores case, so a difference in letter case alone does not reject a
            // path.
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resolves a PLC type name in three steps: the fixed typeMap first, then the names of
        /// documents known to tagEditor, which come back unchanged, and otherwise "String". So
        /// "DINT" gives Integer, a name matching an existing document stays as written, and "LREAL"
        /// becomes String.
        /// </summary>
        static string GetMappedType(string type)
        {
            if (typeMap.TryGetValue(type, out string mappedType))
            {
                return mappedType;
            }

            if (tagEditor.GetAllDocuments().Contains(type))
            {
                return type;
            }

            return "String";
        }

        /// <summary>
        /// Returns null when the file cannot be loaded or its format is unknown, logging both
        /// cases. It returns an empty set when the file has no types section. Otherwise it returns
        /// the path of every document it opened, including documents whose declarations were later
        /// skipped.
        /// </summary>
        public static HashSet<string> ImportDataTypes(string filename)
        {
            var xmlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the file
            // refers to.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(filename);
            }
            catch
            {
                // Any load failure, such as malformed XML or a missing file, is reported through
                // the log instead of being thrown.
                string strerr = string.Format(StringTable.TagImporter_ErrorOpeningFile, filename);
                Logger.Log(LogLevel.MessageSeverity.Error, strerr);
                return null;
            }

            DocumentFormat format = DetectFormat(xmlDoc);
            if (format == DocumentFormat.Unknown)
            {
                string strerr = string.Format(StringTable.TagImporter_ErrorInvalidFormat, filename);
                Logger.Log(LogLevel.MessageSeverity.Error, strerr);
                return null;
            }

            var importedFiles = new HashSet<string>();

            if (format == DocumentFormat.PlcOpen_12_2)
            {
                // GetElementsByTagName searches all descendants by exact, case-sensitive name.
                // That is why this layout uses capitalised names while the other branch uses
                // lowercase ones.
                XmlNodeList items = xmlDoc.GetElementsByTagName("Types");
                if (items.Count == 0)
                {
                    return importedFiles;
                }

                foreach (XmlElement root in items)
                {
                    XmlNodeList udts = root.GetElementsByTagName("DataTypeDecl");
                    foreach (XmlElement udt in udts)
                    {
                        string docName = udt.GetAttribute("name");
                        string filepath = System.IO.Path.Combine(Paths.UDTPath, docName + ".dt");
                        // A declaration whose name would resolve outside the UDT folder is skipped
                        // before any document is created.
                        if (!IsInUdtFolder(filepath))
                        {
                            continue;
                        }

                        // The document is opened and its path is recorded before the body is
                        // parsed, so a declaration whose body is rejected later still appears in
                        // the returned set. IsCreatingUdt is set before any item is added.
                        TDocument importDoc = tagEditor.CreateDocument(docName) as TDocument;
                        importDoc.Open(filepath);
                        importedFiles.Add(importDoc.Path);
                        TagManager tm = importDoc.Manager;
                        tm.IsCreatingUdt = true;

                        // Only the first UserDefinedTypeSpec is read. Its xsi:type attribute,
                        // matched by the literal prefixed name, selects one of three shapes; any
                        // other value adds no items but the document is still saved.
                        XmlNodeList udtTypes = udt.GetElementsByTagName("UserDefinedTypeSpec");
                        if (udtTypes.Count > 0)
                        {
                            var udtSpec = udtTypes[0] as XmlElement;
                            if (udtSpec != null)
                            {
                                string typePlcOpen = udtSpec.GetAttribute("xsi:type");
                                if (typePlcOpen == "StructTypeSpec")
                                {
                                    // importing struct UDT

                                    XmlNodeList members = udtSpec.GetElementsByTagName("Member");
                                    // Each member becomes one item named after the member. A
                                    // member is skipped on its own if its name is invalid, it has
                                    // no Type, its first child is not TypeName, its type text is
                                    // empty or the allocator returns null. The search is
                                    // recursive, so Member elements nested deeper in the spec are
                                    // collected too.
                                    foreach (XmlElement itm in members)
                                    {
                                        string item_name = itm.GetAttribute("name");
                                        if (!string.IsNullOrEmpty(item_name) && TagManager.IsValidTagName(item_name, caseSensitive: true))
                                        {
                                            XmlNodeList types = itm.GetElementsByTagName("Type");
                                            if (types.Count > 0)
                                            {
                                                // FirstChild must itself be the TypeName element.
                                                // XmlDocument drops insignificant whitespace on load
                                                // by default, so indentation does not come between
                                                // them.
                                                XmlNode type = types[0].FirstChild;
                                                if (type != null && type.Name == "TypeName")
                                                {
                                                    // InnerXml gives the element's content, for example
                                                    // "INT", which GetMappedType turns into Integer.
                                                    string itemType = type.InnerXml;
                                                    if (!string.IsNullOrEmpty(itemType))
                                                    {
                                                        string type_name = GetMappedType(itemType);
                                                        object udt_item = allocator.alloc(type_name);
                                                        if (udt_item != null)
                                                        {
                                                            tm.Add(item_name, udt_item);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (typePlcOpen == "ArrayTypeSpec")
                                {
                                    // importing array udt

                                    XmlNodeList baseTypes = udtSpec.GetElementsByTagName("BaseType");
                                    // In this branch each continue moves on to the next
                                    // DataTypeDecl, so the document already opened gets no Save
                                    // call.
                                    if (baseTypes.Count == 0)
                                    {
                                        continue;
                                    }

                                    XmlNode baseType = baseTypes[0].FirstChild;
                                    if (baseType == null || baseType.Name != "TypeName")
                                    {
                                        continue;
                                    }

                                    string type_name = GetMappedType(baseType.InnerXml);
                                    // Only the first DimensionSpec and its first IndexRange are
                                    // read, so any further dimensions are ignored.
                                    XmlNodeList dimensions = udtSpec.GetElementsByTagName("DimensionSpec");
                                    if (dimensions.Count == 0)
                                    {
                                        continue;
                                    }

                                    XmlNode dimension = dimensions[0].FirstChild;
                                    if (dimension == null || dimension.Name != "IndexRange")
                                    {
                                        continue;
                                    }

                                    var range = dimension as XmlElement;
                                    if (range == null)
                                    {
                                        continue;
                                    }

                                    string lower = range.GetAttribute("lower");
                                    string upper = range.GetAttribute("upper");
                                    if (!int.TryParse(lower, out int lowIndex) || !int.TryParse(upper, out int upIndex))
                                    {
                                        continue;
                                    }

                                    // The size comes from upper alone; lower is parsed only to
                                    // check that it is a number. Lower 0 and upper 9 give a size
                                    // of 10, while lower 1 and upper 10 give 11.
                                    int arrSize = upIndex + 1;
                                    object udt_item = allocator.alloc(type_name, arrSize);
                                    if (udt_item == null)
                                    {
                                        continue;
                                    }

                                    // The whole array becomes a single item named after the
                                    // declared type itself, not after a member.
                                    tm.Add(docName, udt_item);
                                }
                                else if (typePlcOpen == "EnumTypeWithNamedValueSpec")
                                {
                                    // importing enumerator UDT

                                    string base_type_name = "Integer";
                                    // The value type is Integer unless a non-blank BaseType is
                                    // present. Its InnerXml is passed whole to GetMappedType, so
                                    // content found neither in typeMap nor among the documents
                                    // yields String.
                                    XmlNodeList baseTypes = udtSpec.GetElementsByTagName("BaseType");
                                    if (baseTypes.Count > 0)
                                    {
                                        string baseType = baseTypes[0].InnerXml;
                                        if (!string.IsNullOrWhiteSpace(baseType))
                                        {
                                            base_type_name = GetMappedType(baseType);
                                        }
                                    }

                                    // An enumeration becomes a fixed pair of items: a String named
                                    // Message and a value named Value. Both are allocated before
                                    // either is added, so a failure leaves the manager untouched
                                    // and skips the Save.
                                    object enum_message = allocator.alloc("String");
                                    if (enum_message == null)
                                    {
                                        continue;
                                    }

                                    object enum_value = allocator.alloc(base_type_name);
                                    if (enum_value == null)
                                    {
                                        continue;
                                    }

                                    tm.Add("Message", enum_message);
                                    tm.Add("Value", enum_value);
                                }

                                // Saving with handlers notified is the final step for each
                                // declaration that gets this far.
                                tm.Save(shouldNotifyHandlers: true);
                            }
                        }
                    }
                }
            }
            else if (format == DocumentFormat.PlcOpen_12_1)
            {
                // This layout uses lowercase element names where the other layout uses capitalised
                // ones.
                XmlNodeList items = xmlDoc.GetElementsByTagName("types");
                if (items.Count == 0)
                {
                    return importedFiles;
                }

                foreach (XmlElement root in items)
                {
                    XmlNodeList udts = root.GetElementsByTagName("dataType");
                    foreach (XmlElement udt in udts)
                    {
                        string docName = udt.GetAttribute("name");
                        string filepath = System.IO.Path.Combine(Paths.UDTPath, docName + ".dt");
                        if (!IsInUdtFolder(filepath))
                        {
                            continue;
                        }

                        TDocument importDoc = tagEditor.CreateDocument(docName) as TDocument;
                        importDoc.Open(filepath);
                        importedFiles.Add(importDoc.Path);
                        TagManager tm = importDoc.Manager;
                        tm.IsCreatingUdt = true;

                        // This layout expects the declaration's first child to hold the type, and
                        // that element's first child to be struct. Any other shape skips the whole
                        // declaration without saving it.
                        var udtSpec = udt.FirstChild as XmlElement;
                        if (udtSpec == null)
                        {
                            continue;
                        }

                        var baseType = udtSpec.FirstChild as XmlElement;
                        if (baseType == null || baseType.Name != "struct")
                        {
                            continue;
                        }

                        // importing struct UDT
                        XmlNodeList variables = baseType.GetElementsByTagName("variable");
                        // Here continue skips only the current variable, unlike the earlier checks
                        // in this layout, so the document is still saved afterwards.
                        foreach (XmlElement itm in variables)
                        {
                            string item_name = itm.GetAttribute("name");
                            if (string.IsNullOrEmpty(item_name) || !TagManager.IsValidTagName(item_name, caseSensitive: true))
                            {
                                continue;
                            }

                            var itemType = itm.FirstChild as XmlElement;
                            if (itemType == null)
                            {
                                continue;
                            }

                            // The name of the type element's first child is the type keyword: an
                            // elementary name such as BOOL, "derived" for a reference by name, or
                            // "array".
                            string type = (itemType.FirstChild as XmlElement).Name;
                            if (string.IsNullOrEmpty(type))
                            {
                                continue;
                            }

                            if (type == "array")
                            {
                                // importing array type

                                XmlNodeList dimensions = itemType.GetElementsByTagName("dimension");
                                if (dimensions.Count == 0)
                                {
                                    continue;
                                }

                                if (!(dimensions[0] is XmlElement dim))
                                {
                                    continue;
                                }

                                string lower = dim.GetAttribute("lower");
                                string upper = dim.GetAttribute("upper");
                                if (string.IsNullOrEmpty(upper) || !int.TryParse(lower, out int lowIndex) || !int.TryParse(upper, out int upIndex))
                                {
                                    continue;
                                }

                                // As in the other layout, only upper sets the size, so lower 1 and
                                // upper 5 give 6.
                                int arrSize = upIndex + 1;
                                XmlNodeList baseTypes = itemType.GetElementsByTagName("baseType");
                                if (baseTypes.Count == 0)
                                {
                                    continue;
                                }

                                XmlNode baseElem = baseTypes[0].FirstChild;
                                if (baseElem == null)
                                {
                                    continue;
                                }

                                // A derived base type is looked up by its name attribute.
                                // Otherwise the element name itself, for example REAL, is mapped.
                                string type_name = GetMappedType(baseElem.Name == "derived" ? ((XmlElement)baseElem).GetAttribute("name") : baseElem.Name);
                                object udt_item = allocator.alloc(type_name, arrSize);
                                if (udt_item == null)
                                {
                                    continue;
                                }

                                tm.Add(item_name, udt_item);
                            }
                            else
                            {
                                // Members that are not arrays follow the same rule: <derived
                                // name="Motor"/> looks up Motor, while <DINT/> maps to Integer.
                                var type_name = GetMappedType(type == "derived" ? ((XmlElement)itemType.FirstChild).GetAttribute("name") : type);
                                var udt_item = allocator.alloc(type_name);
                                if (udt_item == null)
                                {
                                    continue;
                                }

                                tm.Add(item_name, udt_item);
                            }
                        }

                        tm.Save(shouldNotifyHandlers: true);
                    }
                }
            }

            // Both layouts end here, and the HashSet keeps each distinct path only once.
            return importedFiles;
        }
    }
}
