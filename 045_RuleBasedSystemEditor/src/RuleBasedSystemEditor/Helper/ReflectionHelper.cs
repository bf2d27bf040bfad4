/*
 * Generates C# source for a rule set, compiles it in memory with Roslyn and loads the result as an
 * assembly, then uses reflection to find the generated types and fill instances from rows of
 * values. CreateRuleSetAssembly has to run first, because its namespace and class names are what
 * GetActionType, GetTypes and CreateType look up. CreateObject walks a list of columns and reads a
 * flat list of values through a shared cursor. It hands tag columns to the ListTagNameExist
 * overloads, which build nested tag objects. Every property write goes through SetInfoValue, which
 * converts the value from a type name and logs failures instead of throwing them.
 */
using Kernel.RuleBasedSystem;
using System.Text;
using ConfigSuite.ProjectSettings;
using System;
using System.Collections.Generic;
using ConfigSuite.Internationalization;
using System.Reflection;
using Microsoft.CodeAnalysis.CSharp;
using RuleBasedSystemEditor.Properties;
using Microsoft.CodeAnalysis;
using System.Linq;
using System.IO;
using Microsoft.CodeAnalysis.Emit;
using Kernel.Helpers;

namespace RuleBasedSystemEditor.Helper
{
    /// <summary>
    /// Declared abstract and holding only static members, so it acts as a container for helpers and
    /// is never instantiated.
    /// </summary>
    public abstract class ReflectionHelper
    {
        /// <summary>
        /// Builds one source text and compiles it against the runtime, Newtonsoft.Json and the
        /// chosen engine assembly. It returns the loaded assembly, or null when compilation fails.
        /// The isBasicRule flag picks both the engine name written into the generated calls and the
        /// engine DLL that is referenced, so the two always match. Rule names are pasted into class
        /// names and into a string literal, so each must work as an identifier suffix; otherwise
        /// compilation fails, the errors are logged and null is returned.
        /// </summary>
        public static Assembly CreateRuleSetAssembly(string docName, List<Fact> list, List<string> rulesName, bool isBasicRule)
        {
            //We need to add references to all direct and transitive referenced assemblies.
            var RBSEngineName = isBasicRule ? "RuleBasedSystemEngine" : "RuleBasedSystemAdvancedEngine";

            // The source is assembled line by line. The tabs only affect readability, and the
            // single namespace block opened below is closed after the fact classes.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("using System;");
            sb.AppendLine("using System.Collections.Generic;");
            sb.AppendLine("using Newtonsoft.Json.Linq;");
            sb.AppendLine("namespace Quamelin");
            sb.AppendLine("{");
            // Action classes are emitted only for basic rules. For the advanced engine the
            // generated assembly has no SvAction types, so GetActionType returns null.
            if (isBasicRule)
            {
                // Emits one subclass per rule name, overriding Name with that rule name; for
                // example, rule Alarm gives SvActionAlarm, whose Name is "Alarm". Duplicate rule
                // names produce duplicate class definitions and make compilation fail.
                foreach (var rule in rulesName)
                {
                    sb.AppendLine("\tpublic class SvAction" + rule + " : SvAction");
                    sb.AppendLine("\t{");
                    sb.AppendLine("\t\tpublic override string Name {get { return \"" + rule + "\";} }");
                    sb.AppendLine("\t}");
                }
                // The base class exposes ExecuteAction methods taking one to eight facts. Each
                // forwards the instance's Name, so calling through a subclass passes that rule's
                // name to the engine.
                sb.AppendLine("\tpublic class SvAction");
                sb.AppendLine("\t{");
                sb.AppendLine("\t\tpublic virtual string Name {get { return \"\";} }");
                // A single fact is passed on as is; the methods below wrap two or more facts into
                // a List<object> before calling the engine.
                sb.AppendLine("\t\tpublic void ExecuteAction1(object fact) {");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, fact);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t\tpublic void ExecuteAction2(object fact, object fact1) {");
                sb.AppendLine("\t\t\tvar facts = new List<object>() { fact, fact1 };");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, facts);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t\tpublic void ExecuteAction3(object fact, object fact1, object fact2) {");
                sb.AppendLine("\t\t\tvar facts = new List<object>() { fact, fact1, fact2 };");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, facts);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t\tpublic void ExecuteAction4(object fact, object fact1, object fact2, object fact3) {");
                sb.AppendLine("\t\t\tvar facts = new List<object>() { fact, fact1, fact2, fact3 };");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, facts);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t\tpublic void ExecuteAction5(object fact, object fact1, object fact2, object fact3, object fact4) {");
                sb.AppendLine("\t\t\tvar facts = new List<object>() { fact, fact1, fact2, fact3, fact4 };");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, facts);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t\tpublic void ExecuteAction6(object fact, object fact1, object fact2, object fact3, object fact4, object fact5) {");
                sb.AppendLine("\t\t\tvar facts = new List<object>() { fact, fact1, fact2, fact3, fact4, fact5 };");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, facts);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t\tpublic void ExecuteAction7(object fact, object fact1, object fact2, object fact3, object fact4, object fact5, object fact6) {");
                sb.AppendLine("\t\t\tvar facts = new List<object>() { fact, fact1, fact2, fact3, fact4, fact5, fact6 };");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, facts);");
                sb.AppendLine("\t\t}");
                // This eight-parameter method shares the name ExecuteAction7 with the
                // seven-parameter one above, which the compiler accepts as an overload because the
                // parameter counts differ.
                sb.AppendLine("\t\tpublic void ExecuteAction7(object fact, object fact1, object fact2, object fact3, object fact4, object fact5, object fact6, object fact7) {");
                sb.AppendLine("\t\t\tvar facts = new List<object>() { fact, fact1, fact2, fact3, fact4, fact5, fact6, fact7 };");
                sb.AppendLine("\t\t\t" + RBSEngineName + ".Helper.RuntimeHelper.ExecuteAction(Name, facts);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t}");
            }
            // Tag classes are added when any fact, enabled or not, has Type exactly "Tag" (the
            // comparison is case-sensitive). Fact code that refers to these classes compiles only
            // when they were emitted here.
            var tag = list.FirstOrDefault(f => f.Type == "Tag");
            if (tag != null)
            {
                // Tag holds the shared Name, Quality and Timestamp, and each subclass adds a typed
                // Value. ListTagNameExist fills these four properties in that order.
                sb.AppendLine("\tpublic class Tag");
                sb.AppendLine("\t{");
                sb.AppendLine("\t\tpublic string Name {get; set;}");
                sb.AppendLine("\t\tpublic int Quality {get; set;}");
                sb.AppendLine("\t\tpublic DateTime Timestamp {get; set;}");
                sb.AppendLine("\t}");
                sb.AppendLine("\tpublic class TagInteger : Tag");
                sb.AppendLine("\t{");
                sb.AppendLine("\t\tpublic int Value {get; set;}");
                sb.AppendLine("\t\tpublic override string ToString()");
                sb.AppendLine("\t\t{");
                sb.AppendLine("\t\t\tJObject json = new JObject();");
                sb.AppendLine("\t\t\tjson.Add(\"Name\", Name);");
                sb.AppendLine("\t\t\tjson.Add(\"Value\", Value);");
                sb.AppendLine("\t\t\tjson.Add(\"Quality\", Quality);");
                // The format is read from the project settings at generation time and baked into
                // the source as a literal. A later settings change only affects ToString after the
                // assembly is generated again.
                sb.AppendLine("\t\t\tjson.Add(\"Timestamp\", Timestamp.ToString(\"" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "\"));");
                sb.AppendLine("\t\t\treturn json.ToString(Newtonsoft.Json.Formatting.None);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t}");
                sb.AppendLine("\tpublic class TagFloat : Tag");
                sb.AppendLine("\t{");
                sb.AppendLine("\t\tpublic double Value {get; set;}");
                sb.AppendLine("\t\tpublic override string ToString()");
                sb.AppendLine("\t\t{");
                sb.AppendLine("\t\t\tJObject json = new JObject();");
                sb.AppendLine("\t\t\tjson.Add(\"Name\", Name);");
                sb.AppendLine("\t\t\tjson.Add(\"Value\", Value);");
                sb.AppendLine("\t\t\tjson.Add(\"Quality\", Quality);");
                sb.AppendLine("\t\t\tjson.Add(\"Timestamp\", Timestamp.ToString(\"" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "\"));");
                sb.AppendLine("\t\t\treturn json.ToString(Newtonsoft.Json.Formatting.None);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t}");
                sb.AppendLine("\tpublic class TagString : Tag");
                sb.AppendLine("\t{");
                sb.AppendLine("\t\tpublic string Value {get; set;}");
                sb.AppendLine("\t\tpublic override string ToString()");
                sb.AppendLine("\t\t{");
                sb.AppendLine("\t\t\tJObject json = new JObject();");
                sb.AppendLine("\t\t\tjson.Add(\"Name\", Name);");
                sb.AppendLine("\t\t\tjson.Add(\"Value\", Value);");
                sb.AppendLine("\t\t\tjson.Add(\"Quality\", Quality);");
                sb.AppendLine("\t\t\tjson.Add(\"Timestamp\", Timestamp.ToString(\"" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "\"));");
                sb.AppendLine("\t\t\treturn json.ToString(Newtonsoft.Json.Formatting.None);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t}");
                sb.AppendLine("\tpublic class TagBoolean : Tag");
                sb.AppendLine("\t{");
                sb.AppendLine("\t\tpublic bool Value {get; set;}");
                sb.AppendLine("\t\tpublic override string ToString()");
                sb.AppendLine("\t\t{");
                sb.AppendLine("\t\t\tJObject json = new JObject();");
                sb.AppendLine("\t\t\tjson.Add(\"Name\", Name);");
                sb.AppendLine("\t\t\tjson.Add(\"Value\", Value);");
                sb.AppendLine("\t\t\tjson.Add(\"Quality\", Quality);");
                sb.AppendLine("\t\t\tjson.Add(\"Timestamp\", Timestamp.ToString(\"" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "\"));");
                sb.AppendLine("\t\t\treturn json.ToString(Newtonsoft.Json.Formatting.None);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t}");
                sb.AppendLine("\tpublic class TagDateTime : Tag");
                sb.AppendLine("\t{");
                sb.AppendLine("\t\tpublic DateTime Value {get; set;}");
                sb.AppendLine("\t\tpublic override string ToString()");
                sb.AppendLine("\t\t{");
                sb.AppendLine("\t\t\tJObject json = new JObject();");
                sb.AppendLine("\t\t\tjson.Add(\"Name\", Name);");
                // TagDateTime is the only subclass whose Value is formatted with the same pattern
                // as Timestamp; the other subclasses let JObject serialize Value directly.
                sb.AppendLine("\t\t\tjson.Add(\"Value\", Value.ToString(\"" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "\"));");
                sb.AppendLine("\t\t\tjson.Add(\"Quality\", Quality);");
                sb.AppendLine("\t\t\tjson.Add(\"Timestamp\", Timestamp.ToString(\"" + ProjectSettingsHandler.DateTimeFormatWithSeparator + "\"));");
                sb.AppendLine("\t\t\treturn json.ToString(Newtonsoft.Json.Formatting.None);");
                sb.AppendLine("\t\t}");
                sb.AppendLine("\t}");
            }
            // SvFactTag is emitted every time, whatever the facts or the kind of rule.
            sb.AppendLine("\tpublic class SvFactTag");
            sb.AppendLine("\t{");
            sb.AppendLine("\t\tpublic override string ToString()");
            sb.AppendLine("\t\t{");
            sb.AppendLine("\t\t\treturn \"QUAMELIN SmartView tag\";");
            sb.AppendLine("\t\t}");
            sb.AppendLine("\t}");

            // Holds the keys of TagDataTypeClass entries already emitted, compared
            // case-insensitively across all facts. This way a class shared by several facts is
            // written only once.
            List<string> dicKeyToCheck = new List<string>();
            foreach (var fact in list)
            {
                // Disabled facts contribute no code. GetTypes skips the same facts, so the two
                // stay consistent.
                if (fact.Enabled)
                {
                    sb.AppendLine(fact.ClassCode);
                    if (fact.TagDataTypeClass != null)
                    {
                        foreach (var item in fact.TagDataTypeClass)
                        {
                            // Example: if one fact carries key TagPressure and a later fact
                            // carries tagpressure, only the first fact's code is appended. The
                            // second value is dropped even if its text differs.
                            if (!dicKeyToCheck.Any(s => s.Equals(item.Key, StringComparison.OrdinalIgnoreCase)))
                            {
                                sb.AppendLine(item.Value);
                                dicKeyToCheck.Add(item.Key);
                            }
                        }
                    }
                }
            }
            // Closes the namespace opened at the top. Every emitted class sits in that one
            // namespace, which the lookup methods use as their name prefix.
            sb.AppendLine("}");

            // Parsing does not throw on bad syntax; syntax errors show up as diagnostics when
            // emitting below.
            SyntaxTree tree = CSharpSyntaxTree.ParseText(sb.ToString());

            // Every generated rule set gets this same assembly name, whatever docName is.
            string assemblyName = "QUAMELIN_SmartView";

            List<MetadataReference> metadataRef = new List<MetadataReference>();
            // The folder of the assembly that defines System.String is the running runtime's
            // framework folder, so the references below match the runtime that will load the
            // result.
            string dir = Path.GetDirectoryName(typeof(String).GetTypeInfo().Assembly.Location);
            //.NET
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(dir, "System.Runtime.dll")));
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(dir, "System.ComponentModel.Primitives.dll")));
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(dir, "System.Net.Primitives.dll")));
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(dir, "System.ObjectModel.dll")));
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(dir, "System.Private.CoreLib.dll")));
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(dir, "System.Console.dll")));
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(dir, "netstandard.dll")));
            //Newtonsoft
            metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(Paths.InstallPath, "Newtonsoft.Json.dll")));
            //Engine
			metadataRef.Add(MetadataReference.CreateFromFile(Path.Combine(Paths.InstallPath, RBSEngineName + ".dll")));
            MetadataReference[] references = metadataRef.ToArray();

            // Compiles to a class library at Debug optimization with the default identity
            // comparer; nothing is written to disk.
            CSharpCompilation compilation = CSharpCompilation.Create(assemblyName,
                syntaxTrees: new[] { tree },
                references: references,
                options: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Debug, assemblyIdentityComparer: null));

            Assembly assembly = null;
            // Used only for log text. Underscores in the document name become backslashes, so
            // Area_Line1_Rules is logged as Area\Line1\Rules.
            var tmpDocName = docName.Replace("_", "\\");

            using (var ms = new MemoryStream())
            {
                // Emit writes the image into the memory stream only. On failure the method falls
                // through with assembly still null.
                EmitResult result = compilation.Emit(ms);
                if (!result.Success)
                {
                    // Only errors and warnings promoted to errors are logged; plain warnings are
                    // dropped. Every entry, including the summary line, is logged at Warning
                    // severity.
                    IEnumerable<Diagnostic> failures = result.Diagnostics.Where(diagnostic =>
                        diagnostic.IsWarningAsError ||
                        diagnostic.Severity == DiagnosticSeverity.Error);
                    string strMessage = String.Format(StringTable.RBS_RuleSet_Dll_Error, tmpDocName);
                    RuntimeHelper.Log(tmpDocName, isBasicRule, LogLevel.MessageSeverity.Warning, strMessage);
                    foreach (Diagnostic diagnostic in failures)
                    {
                        RuntimeHelper.Log(tmpDocName, isBasicRule, LogLevel.MessageSeverity.Warning, diagnostic.GetMessage());
                    }
                }
                else
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    // Each successful call loads a new in-memory assembly, so types from two calls
                    // are distinct even though their names match. Callers must look types up in
                    // the assembly returned here.
                    assembly = Assembly.Load(ms.ToArray());
                    string strMessage2 = String.Format(StringTable.RBS_RuleSet_Dll_Successful, tmpDocName);
                    RuntimeHelper.Log(tmpDocName, isBasicRule, LogLevel.MessageSeverity.Information, strMessage2);
                }
            }
            // Null when compilation failed. The lookup helpers below accept null and then return
            // null or an empty list.
            return assembly;
        }

        /// <summary>
        /// This relies on the "Quamelin" namespace and the "SvAction" prefix used in the generated
        /// source. It returns null for an unknown rule or a null assembly.
        /// </summary>
        public static Type GetActionType(Assembly assembly, string rule)
        {
            // Assembly.GetType with a single argument is case-sensitive, so rule must match the
            // name used at generation exactly.
            return CreateType(assembly, "Quamelin.SvAction" + rule);
        }

        /// <summary>
        /// Maps each enabled fact to the generated class named after fact.Name in the generated
        /// namespace, keeping the order of facts. Facts without a matching class are skipped
        /// without notice. A null assembly or a null list gives an empty list, never null.
        /// </summary>
        public static List<Type> GetTypes(Assembly assembly, List<Fact> facts)
        {
            List<Type> types = new List<Type>();
            if (assembly != null)
            {
                if (facts != null)
                {
                    foreach (Fact fact in facts)
                    {
                        if (fact.Enabled)
                        {
                            Type type = ReflectionHelper.CreateType(assembly, "Quamelin." + fact.Name);
                            if (type != null)
                            {
                                types.Add(type);
                            }
                        }
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Looks up a type by full name in the given assembly, so the name must include the
        /// namespace. Returns null for a null assembly, a null or empty name, or a name the
        /// assembly does not define.
        /// </summary>
        public static Type CreateType(Assembly assembly, string name)
        {
            if (assembly != null)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    return assembly.GetType(name);
                }
            }
            return null;
        }

        public static Object CreateObject(Type type)
        {
            // Needs a public parameterless constructor on type, which the generated classes have
            // implicitly; otherwise Activator throws.
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Creates an instance of type and fills its properties from dicValue, walking columns in
        /// order and reading values through a shared cursor, fields. A plain column consumes one
        /// value and a tag column consumes up to four (Name, Value, Quality, Timestamp), so
        /// dicValue must be laid out in that flattened order. columns must not be null whenever
        /// dicValue is given.
        /// </summary>
        public static Object CreateObject(Type type, List<Object> dicValue, List<ColumnInfo> columns, bool isTag, bool isBasicRule, string docName)
        {
            Object obj = Activator.CreateInstance(type);
            if (obj != null)
            {
                if (dicValue != null)
                {
                    // Index of the next unread value in dicValue. It is passed by ref so that the
                    // tag helpers advance the same cursor.
                    int fields = 0;
                    // Each column is mapped inside its own try block. An exception for one column
                    // skips only that column, and the loop goes on.
                    for (int c = 0; c < columns.Count; c++)
                    {
                        try
                        {
                            ColumnInfo colonne = columns[c];
                            string propName = colonne.Name;

                            // In tag mode, dotted names such as Motor.Speed are resolved as a
                            // property path by the path overload of ListTagNameExist, which reads
                            // its values itself.
                            if (isTag && propName.Contains('.'))
                            {
                                ListTagNameExist(obj, propName, type, dicValue, ref fields, isBasicRule, docName);
                                continue;
                            }
                            // A column with no public property of that exact name is skipped
                            // without using up a value, so the next column reads the value at the
                            // same position.
                            PropertyInfo prop = type.GetProperty(propName);
                            if (prop != null)
                            {
                                // Example, assuming a culture whose decimal separator is a dot:
                                // column Temp of type Float, a TagFloat property Temp, and values
                                // ["T1", "21,5", 192, ts] starting at fields 0. A new TagFloat
                                // gets Name "T1", Value 21.5, Quality 192 and the parsed
                                // Timestamp, fields ends at 4, and the tag is set on obj without
                                // further conversion.
                                if (prop.PropertyType != null && prop.PropertyType.Name == "Tag" + colonne.Type)
                                {
                                    var newInstance = Activator.CreateInstance(prop.PropertyType);
                                    ListTagNameExist(newInstance, prop, dicValue, ref fields, isBasicRule, docName);
                                    SetInfoValue(obj, prop, newInstance, "tag", isBasicRule, docName);
                                }
                                else
                                {
                                    // When the values run out, the remaining properties keep their
                                    // defaults.
                                    if (dicValue.Count > fields)
                                    {
                                        object value = dicValue[fields];
                                        SetInfoValue(obj, prop, value, colonne.Type, isBasicRule, docName);
                                        // The cursor advances even if SetInfoValue failed to
                                        // convert the value, because it logs instead of throwing;
                                        // later columns therefore stay aligned with their values.
                                        fields++;
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Builds the objects along a dotted property path and hangs a filled tag at its end. It
        /// first resolves the path from the root type downwards, then walks back from the deepest
        /// property to the root, creating or reusing each object and setting the child on its
        /// parent. Example with tag Motor.Speed: the Speed property's type is instantiated and
        /// given four values. Then obj.Motor is reused if already set, or created if not, receives
        /// that object as Speed, and is assigned back to obj.Motor.
        /// </summary>
        private static void ListTagNameExist(object obj, object tag, Type type, List<object> dicValue, ref int fields, bool isBasicRule, object docName)
        {
            if (obj != null)
            {
                if (type != null)
                {
                    if (dicValue != null)
                    {
                        // tag is the column name, cast to string. A name without a dot does
                        // nothing here, since CreateObject calls this overload only for dotted
                        // names.
                        if (!String.IsNullOrEmpty((String)tag))
                        {
                            if (((String)tag).Contains('.'))
                            {
                                string[] properties = ((String)tag).Split('.');
                                Type instanceType = type;
                                List<PropertyInfo> propertyInfos = new List<PropertyInfo>();
                                // Segments that do not resolve are skipped, and resolution
                                // continues from the last resolved type, so propertyInfos can be
                                // shorter than properties.
                                foreach (var propertyName in properties)
                                {
                                    if (instanceType != null)
                                    {
                                        PropertyInfo propertyInfo = instanceType.GetProperty(propertyName);
                                        if (propertyInfo != null)
                                        {
                                            instanceType = propertyInfo.PropertyType;
                                            propertyInfos.Add(propertyInfo);
                                        }
                                    }
                                }

                                // Carries the object built for the level below up to the current
                                // level.
                                object child = null;

                                for (int index = propertyInfos.Count - 1; index >= 0; index--)
                                {
                                    var currentProperty = propertyInfos[index];
                                    var propertyType = currentProperty?.PropertyType;
                                    if (propertyType != null)
                                    {
                                        object instance = null;
                                        // Every level above the deepest reuses an object that
                                        // already exists. So two columns such as Motor.Speed and
                                        // Motor.Load end up in one Motor object, and the second
                                        // does not replace the first.
                                        if (index != propertyInfos.Count - 1)
                                        {
                                            if (index > 0)
                                            {
                                                var parentProperty = propertyInfos[index - 1];
                                                // A middle level is read through its parent, and
                                                // only when that parent is a property of the root
                                                // type. For paths of four or more segments, the
                                                // middle objects below the second level are created
                                                // anew.
                                                if (parentProperty != null && type.GetProperty(parentProperty.Name) != null)
                                                {
                                                    object parentInstance = parentProperty.GetValue(obj);
                                                    if (parentInstance != null)
                                                    {
                                                        instance = currentProperty.GetValue(parentInstance);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (type.GetProperty(currentProperty.Name) != null)
                                                {
                                                    instance = currentProperty.GetValue(obj);
                                                }
                                            }
                                        }
                                        // The deepest level is always a new instance, and so is
                                        // any level with nothing to reuse. This needs a
                                        // parameterless constructor on each type along the path.
                                        if (instance == null)
                                        {
                                            instance = Activator.CreateInstance(propertyType);
                                        }

                                        // The deepest property gets the four tag values from the
                                        // shared cursor and becomes the first child.
                                        if (index == propertyInfos.Count - 1)
                                        {
                                            ListTagNameExist(instance, currentProperty, dicValue, ref fields, isBasicRule, docName);
                                            child = instance;
                                        }
                                        else if (child != null)
                                        {
                                            // properties[index + 1] takes the child's name from
                                            // the raw segments, which lines up with propertyInfos
                                            // only when every segment resolved.
                                            var childProperty = currentProperty.PropertyType.GetProperty(properties[index + 1]);
                                            SetInfoValue(instance, childProperty, child, "tag", isBasicRule, docName);
                                            child = instance;

                                            // At the root level the finished chain is assigned to
                                            // obj, setting its top property again even when that
                                            // object was reused.
                                            if (index == 0 && properties.Length > index)
                                            {
                                                var rootProperty = type.GetProperty(properties[index]);
                                                SetInfoValue(obj, rootProperty, instance, "tag", isBasicRule, docName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills Name, Value, Quality and Timestamp of a tag object in that order, taking one value
        /// each from values at the cursor and stopping when values run out. For example, with three
        /// values left only Name, Value and Quality are set. Each property's own CLR type name,
        /// such as Double or Int32, becomes the conversion hint for SetInfoValue. The cursor
        /// advances for every value read, even when the tag type lacks that property and nothing is
        /// set.
        /// </summary>
        private static void ListTagNameExist(Object obj, Object property, List<Object> values, ref int fields, bool isBasicRule, Object docName)
        {
            if (obj != null)
            {
                if ((PropertyInfo)property != null)
                {
                    if (values != null)
                    {
                        if (values.Count > fields)
                        {
                            object value = values[fields];
                            PropertyInfo prop = ((PropertyInfo)property).PropertyType.GetProperty("Name");
                            SetInfoValue(obj, prop, value, prop?.PropertyType.Name, isBasicRule, docName);
                            fields++;
                        }
                        if (values.Count > fields)
                        {
                            object value = values[fields];
                            PropertyInfo prop = ((PropertyInfo)property).PropertyType.GetProperty("Value");
                            SetInfoValue(obj, prop, value, prop?.PropertyType.Name, isBasicRule, docName);
                            fields++;
                        }
                        if (values.Count > fields)
                        {
                            object value = values[fields];
                            PropertyInfo prop = ((PropertyInfo)property).PropertyType.GetProperty("Quality");
                            SetInfoValue(obj, prop, value, prop?.PropertyType.Name, isBasicRule, docName);
                            fields++;
                        }
                        if (values.Count > fields)
                        {
                            object value = values[fields];
                            PropertyInfo prop = ((PropertyInfo)property).PropertyType.GetProperty("Timestamp");
                            SetInfoValue(obj, prop, value, prop?.PropertyType.Name, isBasicRule, docName);
                            fields++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Converts value according to the type name in dataType, compared in lower case, and
        /// assigns it to the property on obj. A null value skips conversion, type names not listed
        /// pass the value through unchanged, and "tag" passes a prepared tag object through. Any
        /// exception during conversion or assignment is caught and logged as a warning, leaving the
        /// property unchanged.
        /// </summary>
        private static void SetInfoValue(Object obj, Object property, Object value, Object dataType, bool isBasicRule, Object docName)
        {
            if (obj != null)
            {
                if ((PropertyInfo)property != null)
                {
                    try
                    {
                        if (value != null)
                        {
                            // dataType is either a column type from CreateObject or a CLR type
                            // name from the tag helper. That is why both spellings are accepted,
                            // such as int and int32, or bool and boolean.
                            var typeName = ((String)dataType).ToLower();
                            if (typeName == "double")
                            {
                                if (value is double) { }
                                else
                                {
                                    string text = value.ToString();
                                    // The text's decimal mark is rewritten to the current
                                    // culture's before parsing; for example, "21,5" becomes "21.5"
                                    // under a dot culture and parses as 21.5. Under a culture with
                                    // any other separator the text is left as is, and the parse
                                    // itself uses the current culture.
                                    if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                                    {
                                        text = text.Replace(',', '.');
                                    }
                                    else if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                                    {
                                        text = text.Replace('.', ',');
                                    }
                                    value = double.Parse(text);
                                }
                            }
                            else if (typeName == "tag")
                            { }
                            else if (typeName == "float")
                            {
                                // Uses the same separator rewrite as for double, then parses as
                                // float.
                                if (value is float) { }
                                else
                                {
                                    string text = value.ToString();
                                    if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                                    {
                                        text = text.Replace(',', '.');
                                    }
                                    else if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                                    {
                                        text = text.Replace('.', ',');
                                    }
                                    value = float.Parse(text);
                                }
                            }
                            else if (typeName == "int32")
                            {
                                if (value is int) { }
                                else
                                {
                                    value = int.Parse(value.ToString());
                                }
                            }
                            else if (typeName == "int")
                            {
                                if (value is int) { }
                                else
                                {
                                    value = int.Parse(value.ToString());
                                }
                            }
                            else if (typeName == "integer")
                            {
                                // Unlike int and int32, this always goes through the string form,
                                // so even an int value is re-parsed from its text.
                                value = int.Parse(value.ToString());
                            }
                            else if (typeName == "boolean")
                            {
                                if (value is bool) { }
                                else
                                {
                                    value = bool.Parse(value.ToString());
                                }
                            }
                            else if (typeName == "bool")
                            {
                                if (value is bool) { }
                                else
                                {
                                    value = bool.Parse(value.ToString());
                                }
                            }
                            else if (typeName == "char")
                            {
                                // Any value, char or not, becomes its string form here.
                                value = value.ToString();
                            }
                            else if (typeName == "string" || typeName == "nchar" || typeName == "varchar" || typeName == "text")
                            {
                                if (value is string) { }
                                else
                                {
                                    value = value.ToString();
                                }
                            }
                            else if (typeName == "datetime")
                            {
                                if (value is DateTime) { }
                                else
                                {
                                    // The text must match exactly the project's date format, a
                                    // space, and then its time format; anything else throws and is
                                    // logged.
                                    value = DateTime.ParseExact(value.ToString(), ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " + ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture);
                                }
                            }
                        }
                        ((PropertyInfo)property).SetValue(obj, value);
                    }
                    catch (Exception ex)
                    {
                        // A null docName is logged under an empty name. Otherwise underscores
                        // become backslashes, as in CreateRuleSetAssembly.
                        string name = docName != null ? ((string)docName).Replace("_", "\\") : "";
                        var message = string.Format(StringTable.Rbs_SetInfoValue_Exception, ((PropertyInfo)property).Name, ex.Message);
                        RuntimeHelper.Log(name, isBasicRule, LogLevel.MessageSeverity.Warning, message);
                    }
                }
            }
        }
    }
}
