/*
 * Reads a PLC project XML file and turns each data type declared in it into a user-defined tag
 * document saved under the UDT folder. The public entry point loads the file and checks the root
 * element's xmlns and name to choose between the PlcOpen and Twincat layouts. It then walks that
 * layout's type declarations. For each declaration it opens a document through the shared editor
 * and maps each member's PLC type through the static table or an existing document name. It
 * allocates a tag with the shared allocator, adds the tag to the document's manager, and saves.
 * The editor, allocator and table are static and shared by every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using ConfigSuite.ProjectSettings;
using TagsEditor.Controls.TagsList;

namespace TagsEditor
{
    public abstract class XmlPlcOpenImporter
    {
        /// <summary>
        /// Unknown is 0, the default value of the enum.
        /// </summary>
        internal enum ImportFormat
        {
            Unknown = 0,
            Twincat = 1,
            PlcOpen = 2,
        }

        /// <summary>
        /// One allocator serves every import; a null from alloc is treated as a type that cannot be
        /// built, and that member is skipped.
        /// </summary>
        private static TagItemAllocator _tagCreator = new TagItemAllocator();
        private static readonly TEditor _editor;
        /// <summary>
        /// Uses the default string comparer, so keys match only as written. "BOOL" gives "Boolean",
        /// but "bool" misses the table.
        /// </summary>
        private static readonly Dictionary<string, string> _ourDataTypes;

        /// <summary>
        /// Runs once before any static member is used, so the editor and table exist before the
        /// first import.
        /// </summary>
        static XmlPlcOpenImporter()
        {
            _editor = new TEditor(true);
            _ourDataTypes = new Dictionary<string, string>()
            {
                {"BOOL", "Boolean"},
                {"BYTE", "Integer"},
                {"WORD", "Integer"},
                {"DWORD", "Integer"},
                {"INT", "Integer"},
                {"DINT", "Integer"},
                {"USINT", "Integer"},
                {"UINT", "Integer"},
                {"UDINT", "Integer"},
                {"REAL", "Float"},
                {"DATE", "DateTime"},
                {"LDATE", "DateTime"},
            };
        }

        internal static XmlPlcOpenImporter Instance;

        /// <summary>
        /// Only reads Instance; neither accessor creates one.
        /// </summary>
        internal static bool IsInstanceNull()
        {
            return Instance == null;
        }

        internal static XmlPlcOpenImporter GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Namespace suffixes are tested first. Root element names are considered only when the
        /// namespace is present but unrecognised.
        /// </summary>
        private static ImportFormat GetXmlFormat(XmlDocument xmlDoc)
        {
            if (xmlDoc.DocumentElement == null)
                return ImportFormat.Unknown;

            // GetAttribute returns an empty string when xmlns is absent, so a root without a
            // namespace is Unknown even if it is named Project or project.
            string xmlns = xmlDoc.DocumentElement.GetAttribute("xmlns");
            if (String.IsNullOrEmpty(xmlns))
                return ImportFormat.Unknown;

            xmlns = xmlns.Trim();

            // Suffix tests ignore case. A matching suffix decides the format whatever the root
            // element is called.
            if (xmlns.EndsWith("TC65SC65BWG7TF10", StringComparison.InvariantCultureIgnoreCase))
                return ImportFormat.PlcOpen;

            if (xmlns.EndsWith("tc6_0100", StringComparison.InvariantCultureIgnoreCase) ||
                xmlns.EndsWith("tc6_0200", StringComparison.InvariantCultureIgnoreCase) ||
                xmlns.EndsWith("tc6_0201", StringComparison.InvariantCultureIgnoreCase))
            {
                return ImportFormat.Twincat;
            }

            // The name comparison is case-sensitive: "Project" means PlcOpen, "project" means
            // Twincat, and any other name is Unknown.
            if (xmlDoc.DocumentElement.Name == "Project")
                return ImportFormat.PlcOpen;

            if (xmlDoc.DocumentElement.Name != "project")
                return ImportFormat.Unknown;

            return ImportFormat.Twincat;
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks that the path starts with the base
        /// folder. An empty base means the current directory, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator keeps a sibling with the same prefix out. Base "C:\UDT"
            // becomes "C:\UDT\", so "C:\UDTx\a.dt" does not match.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                fullBase += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tries the table first, then any document the editor already holds with that exact name,
        /// and falls back to "String". For example, "REAL" gives "Float", while "LREAL" gives
        /// "String" unless a document named LREAL exists.
        /// </summary>
        private static string GetTagDataType(string szType)
        {
            string ret;
            if (_ourDataTypes.TryGetValue(szType, out ret))
                return ret;

            if (_editor.GetAllDocuments().Contains(szType))
                return szType;

            return "String";
        }

        /// <summary>Imports data types from a TwinCAT project file [.tsproj, .xml, etc...]. Creates new user-defined types [tag documents].</summary>
        /// <returns>The paths to all created user-defined tag files [.dt].</returns>
        public static HashSet<string> ImportDataTypes(string filename)
        {
            // Any load or parse exception is logged and gives null. Callers must tell null (error)
            // apart from an empty set (nothing imported).
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(filename);
            }
            catch
            {
                string msg_open = string.Format(ConfigSuite.Internationalization.StringTable.TagImporter_ErrorOpeningFile, filename);
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, msg_open);
                return null;
            }

            ImportFormat type = GetXmlFormat(doc);
            if (type == ImportFormat.Unknown)
            {
                string msg_format = string.Format(ConfigSuite.Internationalization.StringTable.TagImporter_ErrorInvalidFormat, filename);
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, msg_format);
                return null;
            }

            // Holds each opened document's Path. Being a set, a type declared twice appears once.
            HashSet<string> ret = new HashSet<string>();			

            if (type == ImportFormat.PlcOpen)
            {
                // GetElementsByTagName searches all descendants, not only direct children of the
                // root.
                XmlNodeList xTypesList = doc.GetElementsByTagName("Types");
                if (xTypesList.Count == 0)
                    return ret;

                foreach (XmlElement xTypes in xTypesList)
                {
                    XmlNodeList xDataTypes = xTypes.GetElementsByTagName("DataTypeDecl");
                    foreach (XmlElement xDataType in xDataTypes)
                    {
                        string typeName = xDataType.GetAttribute("name");

                        string szNewTagPath = System.IO.Path.Combine(Kernel.Helpers.Paths.UDTPath, typeName + ".dt");
                        // A name whose segments resolve outside UDTPath, such as one with
                        // parent-directory parts, is skipped before any document is created.
                        if (!IsInsideFolder(Kernel.Helpers.Paths.UDTPath, szNewTagPath))
                            continue;

                        TDocument doc_tag = _editor.CreateDocument(typeName) as TDocument;
                        doc_tag.Open(szNewTagPath);

                        // add path to return value
                        ret.Add(doc_tag.Path);

                        var manager = doc_tag.Manager;
                        // Set on the manager before any member is added.
                        manager.IsCreatingUdt = true;

                        XmlNodeList xUserTypeList = xDataType.GetElementsByTagName("UserDefinedTypeSpec");
                        // A continue here leaves the outer loop's current iteration, so the
                        // document is not saved.
                        if (xUserTypeList.Count == 0)
                            continue;

                        if ((xUserTypeList[0] as XmlElement) is not XmlElement xUserType)
                            continue;

                        // Read by the qualified attribute name as written in the file. Only the
                        // three cases below add members; any other value adds none but still
                        // reaches Save.
                        string typeSpecType = xUserType.GetAttribute("xsi:type");

                        switch (typeSpecType)
                        {
                            case "StructTypeSpec":
                                {
                                    // Each Member becomes one tag. A member is skipped on an empty
                                    // or invalid name, a missing Type, a first child other than
                                    // TypeName, empty type text, or a null allocation.
                                    XmlNodeList xMemberList = xUserType.GetElementsByTagName("Member");
                                    foreach (XmlElement xMember in xMemberList)
                                    {
                                        string memberName = xMember.GetAttribute("name");
                                        if (String.IsNullOrEmpty(memberName) || !Kernel.Tag.TagManager.ValidSintax.IsMatch(memberName))
                                            continue;

                                        XmlNodeList xMemberType = xMember.GetElementsByTagName("Type");
                                        if (xMemberType.Count == 0)
                                            continue;

                                        XmlNode xTypeNode = xMemberType[0].FirstChild;
                                        if (xTypeNode == null || xTypeNode.Name != "TypeName")
                                            continue;

                                        string typeName_Member = xTypeNode.InnerXml;
                                        if (string.IsNullOrEmpty(typeName_Member))
                                            continue;

                                        string memberType = GetTagDataType(typeName_Member);

                                        object t = _tagCreator.alloc(memberType);
                                        if (t == null)
                                            continue;

                                        manager.Add(memberName, t);
                                    }
                                    break;
                                }
                            // Builds a single array tag. Each failed step uses continue, which
                            // abandons the whole declaration unsaved, not just a member.
                            case "ArrayTypeSpec":
                                {
                                    XmlNodeList xArrayBaseTypeList = xUserType.GetElementsByTagName("BaseType");
                                    if (xArrayBaseTypeList.Count == 0) continue;

                                    XmlNode xArrayBaseTypeNode = xArrayBaseTypeList[0].FirstChild;
                                    if (xArrayBaseTypeNode == null || xArrayBaseTypeNode.Name != "TypeName")
                                        continue;

                                    string arrayBaseTypeName = GetTagDataType(xArrayBaseTypeNode.InnerXml);

                                    XmlNodeList xArrayDimList = xUserType.GetElementsByTagName("DimensionSpec");
                                    if (xArrayDimList.Count == 0)
                                        continue;

                                    XmlNode xDimensionSpec = xArrayDimList[0].FirstChild;
                                    if (xDimensionSpec == null || xDimensionSpec.Name != "IndexRange")
                                        continue;

                                    if ((xDimensionSpec as XmlElement) is not XmlElement xDimensionSpec_Element)
                                        continue;

                                    string lowerIndex_str = xDimensionSpec_Element.GetAttribute("lower");
                                    string upperIndex_str = xDimensionSpec_Element.GetAttribute("upper");

                                    if (!Int32.TryParse(lowerIndex_str, out int lowerIndex) || !Int32.TryParse(upperIndex_str, out int upperIndex))
                                        continue;

                                    // Size comes from the upper bound alone; the parsed lower
                                    // bound is unused. Lower 0 and upper 9 give 10; lower 1 and
                                    // upper 10 give 11.
                                    int arraySize = upperIndex + 1;

                                    object at = _tagCreator.alloc(arrayBaseTypeName, arraySize);
                                    if (at == null)
                                        continue;

                                    // Added under the data type's own name, so the document holds
                                    // one member named like the type.
                                    manager.Add(typeName, at);
                                    break;
                                }
                            // Produces a fixed two-member shape, Message and Value. Value's type
                            // comes from BaseType's trimmed text, or Integer when that is missing
                            // or blank. For example, a BaseType of "DINT" gives "Integer".
                            case "EnumTypeWithNamedValueSpec":
                                {
                                    string valueType = "Integer";

                                    XmlNodeList xBaseTypeList = xUserType.GetElementsByTagName("BaseType");
                                    if (xBaseTypeList.Count > 0)
                                    {
                                        string baseTypeName = xBaseTypeList[0].InnerText.Trim();
                                        if (!String.IsNullOrWhiteSpace(baseTypeName))
                                            valueType = GetTagDataType(baseTypeName);
                                    }

                                    // If either allocation fails, the declaration is left unsaved
                                    // and neither member is added.
                                    object tMessage = _tagCreator.alloc("String"); // The string label
                                    if (tMessage == null)
                                        continue;

                                    object tValue = _tagCreator.alloc(valueType);
                                    if (tValue == null)
                                        continue;

                                    manager.Add("Message", tMessage);
                                    manager.Add("Value", tValue);
                                    break;
                                }
                        }

                        // Reached after a struct, after a finished array or enum, and for
                        // unrecognised xsi:type values.
                        manager.Save(true);
                    }
                }
            }
            else if (type == ImportFormat.Twincat)
            {
                // This layout uses lower-case element names (types, dataType, variable), and these
                // lookups are case-sensitive.
                XmlNodeList xTypesList = doc.GetElementsByTagName("types");
                if (xTypesList.Count == 0)
                    return ret;

                foreach (XmlElement xTypes in xTypesList)
                {
                    XmlNodeList xDataTypes = xTypes.GetElementsByTagName("dataType");
                    foreach (XmlElement xDataType in xDataTypes)
                    {
                        string typeName = xDataType.GetAttribute("name");

                        string szNewTagPath = System.IO.Path.Combine(Kernel.Helpers.Paths.UDTPath, typeName + ".dt");
                        if (!IsInsideFolder(Kernel.Helpers.Paths.UDTPath, szNewTagPath))
                            continue;

                        TDocument doc_tag = _editor.CreateDocument(typeName) as TDocument;
                        doc_tag.Open(szNewTagPath);
                        // add path to return value
                        ret.Add(doc_tag.Path);

                        var manager = doc_tag.Manager;
                        manager.IsCreatingUdt = true;

                        // XmlDocument drops insignificant whitespace by default, so FirstChild is
                        // normally the type element. A comment or text node there skips the
                        // declaration after its document was opened.
                        XmlElement xType = xDataType.FirstChild as XmlElement;
                        if (xType == null)
                            continue;

                        XmlElement xTypeSpec = xType.FirstChild as XmlElement;
                        // Only struct declarations are imported; other kinds leave an opened but
                        // unsaved document.
                        if (xTypeSpec == null || xTypeSpec.Name != "struct")
                            continue;

                        XmlNodeList xMemberList = xTypeSpec.GetElementsByTagName("variable");
                        foreach (XmlElement xMember in xMemberList)
                        {
                            string memberName = xMember.GetAttribute("name");
                            if (String.IsNullOrEmpty(memberName))
                                continue;

                            if (!Kernel.Tag.TagManager.ValidSintax.IsMatch(memberName))
                                continue;

                            XmlElement xMemberType = xMember.FirstChild as XmlElement;
                            if (xMemberType == null)
                                continue;

                            XmlElement xMemberTypeSpec = xMemberType.FirstChild as XmlElement;
                            if (xMemberTypeSpec == null)
                                continue;

                            // A "derived" element names a user type in its name attribute.
                            // Otherwise the element name is the type: <INT/> yields "INT", which
                            // maps to "Integer".
                            string tagDataType = xMemberTypeSpec.Name == "derived" ? xMemberTypeSpec.GetAttribute("name") : xMemberTypeSpec.Name;
                            if (String.IsNullOrEmpty(tagDataType))
                                continue;

                            if (tagDataType == "array")
                            {
                                XmlNodeList xMemberDims = xMemberType.GetElementsByTagName("dimension");
                                if (xMemberDims.Count == 0)
                                    continue;

                                XmlElement xMemberDim = xMemberDims[0] as XmlElement;
                                if (xMemberDim == null)
                                    continue;

                                string lowerIndex_str = xMemberDim.GetAttribute("lower");
                                string upperIndex_str = xMemberDim.GetAttribute("upper");

                                // A missing upper bound stops here. A missing lower bound fails
                                // TryParse below, so both bounds must be numeric.
                                if (String.IsNullOrEmpty(upperIndex_str))
                                    continue;

                                bool bValidLowerIndex = Int32.TryParse(lowerIndex_str, out int lowerIndex);
                                bool bValidUpperIndex = Int32.TryParse(upperIndex_str, out int upperIndex);

                                if (!bValidLowerIndex || !bValidUpperIndex)
                                    continue;

                                // Same rule as the PlcOpen branch: lower 1 and upper 5 give a size
                                // of 6.
                                int arraySize = upperIndex + 1;

                                XmlNodeList xArrayBaseTypeList = xMemberType.GetElementsByTagName("baseType");
                                if (xArrayBaseTypeList.Count == 0)
                                    continue;

                                XmlNode xArrayBaseTypeNode = xArrayBaseTypeList[0];
                                if (xArrayBaseTypeNode == null)
                                    continue;

                                // With an empty baseType, the fallback is the enclosing struct
                                // element. Its name "struct" then resolves to "String" unless a
                                // document named struct exists.
                                XmlNode xArrayBaseTypeSpec = xArrayBaseTypeNode.FirstChild ?? xTypeSpec;
                                string arrayTagType = xArrayBaseTypeSpec.Name == "derived" ? ((XmlElement)xArrayBaseTypeSpec).GetAttribute("name") : xArrayBaseTypeSpec.Name;
                                arrayTagType = GetTagDataType(arrayTagType);

                                object t = _tagCreator.alloc(arrayTagType, arraySize);
                                if (t == null)
                                    continue;

                                manager.Add(memberName, t);
                            }
                            else
                            {
                                // Elementary and derived names both go through the same mapping:
                                // table, then existing documents, then "String".
                                tagDataType = GetTagDataType(tagDataType);
                                object t = _tagCreator.alloc(tagDataType);
                                if (t == null)
                                    continue;
                                manager.Add(memberName, t);
                            }
                        }

                        // Saves the document with every member that passed its checks; skipped
                        // members simply leave no tag.
                        manager.Save(true);
                    }
                }
            }

            // Holds one path per declaration that got as far as opening its document, whether or
            // not it was saved.
            return ret;
        }
    }
}
