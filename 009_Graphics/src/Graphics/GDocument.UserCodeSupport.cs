/*
 * Generates C# source text for a logical unit named after the document, built from its graphic
 * objects and screen tags. getDocumentUnit emits, in order: a write-only Document property that
 * fills a window field and one field per non-view-element object; read-only properties over those
 * fields and over grouping children; screen tag properties that raise change events;
 * case-insensitive tag lookup methods; event registration helpers; and a Dispose. The generated
 * members depend on each other. Tag setters raise OnScreenTagChanging and OnScreenTagChanged,
 * setScreenTag assigns through those setters, and getScreenTagValue resolves tags through
 * getScreenTag. Document must be assigned before the window and object properties return anything
 * useful.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel.Tag;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {

        /// <summary>
        /// Everything is appended to one StringBuilder, so each opening brace written here must be
        /// matched by a later closing brace or the generated unit will not compile.
        /// </summary>
        public ILogicalUnit getDocumentUnit()
        {
            // The unit's SourceCode is set only at the end, after all the text has been assembled.
            ILogicalUnit lFunctionUnit = logicalFactory.CreateUnitWithoutFunctionHeader(Name);
            StringBuilder oSourceCode = new StringBuilder();

            // Assigning a document wrapper to this property copies its window and each named
            // object into instance fields. Those fields are what every later generated accessor
            // reads.
            oSourceCode.AppendLine("public Graphics.Objects.ScriptObjects.IGDocumentWrapper Document\n{");
            oSourceCode.AppendLine("set{");
            oSourceCode.AppendLine("m_oWindow = (Graphics.Objects.ScriptObjects.IGWindow)value.getWindow();");
            foreach (IGraphicObject oVarObj in graphicObjects)
            {
                // View elements are skipped here and in the field, property and Dispose loops
                // below. All four loops must keep the same filter, or the generated code would
                // refer to fields that are never declared.
                if (oVarObj is GViewElement) continue;
                // For an object named Tank1 whose wrapper type is A.B.C, this writes m_Tank1 =
                // (A.B.C) value.getScriptGraphicObjectByName("Tank1");. The name is used both as
                // an identifier and as the lookup string, so it must be a valid C# identifier.
                string wr = string.Format("m_{0} = ({1}) value.getScriptGraphicObjectByName(\"{0}\");", oVarObj.Name.Text, oVarObj.getScriptWrapper().FullName);
                oSourceCode.AppendLine(wr);
            }
            // A single line closes both the set block and the Document property.
            oSourceCode.AppendLine("}}"); // End of Setter and Document

            #region Screen Properties
            // The window field and the object fields are per instance, so each instance of this
            // unit uses the window of its own Document.
            oSourceCode.AppendLine("private Graphics.Objects.ScriptObjects.IGWindow m_oWindow;");
            // These members forward to m_oWindow. Until Document has been assigned, that field is
            // null and any call through them throws a NullReferenceException.
            oSourceCode.AppendLine("private Graphics.Objects.ScriptObjects.IGWindow Window {get { return m_oWindow; } }");
            oSourceCode.AppendLine("private double Width { get { return m_oWindow.Width; } set { m_oWindow.Width = value; } }");
            oSourceCode.AppendLine("private double Height { get { return m_oWindow.Height; } set { m_oWindow.Height = value; } }");
            oSourceCode.AppendLine("private double Left { get { return m_oWindow.Left; } set { m_oWindow.Left = value; } }");
            oSourceCode.AppendLine("private double Top { get { return m_oWindow.Top; } set { m_oWindow.Top = value; } }");
            oSourceCode.AppendLine("private string Title { get { return m_oWindow.Title; } set { m_oWindow.Title = value; } }");
            oSourceCode.AppendLine("private void Maximize() { m_oWindow.Maximize(); }");
            oSourceCode.AppendLine("private void Minimize() { m_oWindow.Minimize(); }");
            oSourceCode.AppendLine("private void Restore() { m_oWindow.Restore(); }");
            oSourceCode.AppendLine("private void Close() { m_oWindow.Close(); }");
            oSourceCode.AppendLine("private void Print(string title) { m_oWindow.Print(title); }");
            oSourceCode.AppendLine("private void PrintTo(string printerName) { m_oWindow.PrintTo(printerName); }");
            oSourceCode.AppendLine("private static bool IsRunningWeb = false;");
            #endregion

            foreach (IGraphicObject oVarObj in graphicObjects)
            {
                if (!(oVarObj is GViewElement))
                {
                    string wr = string.Format("private {1} m_{0};",
                                            oVarObj.Name.Text, oVarObj.getScriptWrapper().FullName);
                    oSourceCode.AppendLine(wr);
                }
            }

            foreach (IGraphicObject oVarObj in graphicObjects)
            {
                if (oVarObj is GViewElement) continue;
                // Doubled braces in the format string become literal braces, so Tank1 yields
                // private A.B.C Tank1 {get { return m_Tank1; } }.
                string wr = string.Format("private {1} {0} {{get {{ return m_{0}; }} }}",
                                        oVarObj.Name.Text, oVarObj.getScriptWrapper().FullName);
                oSourceCode.AppendLine(wr);
                if (oVarObj is GGrouping)
                {
                    // Each entry maps a property name to a wrapper type and an access expression
                    // rooted at "<name>.Children". Append is used instead of AppendLine, so the
                    // child properties are run together on one line, which C# accepts.
                    foreach (KeyValuePair<string, KeyValuePair<System.Type, string>> grouin in ((GGrouping)oVarObj).GetAllChildrenScriptWrapper(string.Format("{0}.Children", oVarObj.Name.Text)))
                    {
                        string gwr = string.Format("private {0} {1} {{get {{ return {2}; }} }}",
                                                grouin.Value.Key.FullName, grouin.Key, grouin.Value.Value);
                        oSourceCode.Append(gwr);
                    }
                }
            }

            #region Screen Tags properties
            // Tag members are emitted only when ScreenTags exists and holds at least one entry.
            if (ScreenTags != null)
            {
                if (ScreenTags.Dic.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in ScreenTags.Dic)
                    {
                        // Each tag field starts as ScriptTagWrapper.Default, so it is never null
                        // before the first assignment.
                        string v = string.Format("private Kernel.Tag.ScriptTagWrapper m_{0} = Kernel.Tag.ScriptTagWrapper.Default;", pair.Key);
                        oSourceCode.AppendLine(v);
                        // The setter compares _Name values. Assigning a wrapper with the same
                        // _Name changes nothing and raises no event. Otherwise the changing event
                        // fires before the assignment and the changed event fires after it, each
                        // receiving the tag name.
                        v = string.Format("private Kernel.Tag.ScriptTagWrapper {0} {{ get {{return m_{0};}}  set {{ if (m_{0}._Name != value._Name){{OnScreenTagChanging(\"{0}\"); m_{0} = value; OnScreenTagChanged(\"{0}\");}}  }} }}", pair.Key);
                        oSourceCode.AppendLine(v);
                    }
                }
            }
            #endregion

            #region Methods to access variable in UserControl
            // setScreenTag is always emitted, but it gets a switch only when tags exist; with no
            // tags, calls to it do nothing. Matching is case-insensitive: a tag Level yields case
            // "LEVEL": Level = tag;, which goes through the property setter so the events fire.
            // Keys that differ only in case would produce duplicate case labels.
            oSourceCode.AppendLine("public void setScreenTag(string varName, Kernel.Tag.ScriptTagWrapper tag) \n{");
            if (ScreenTags != null)
                if (ScreenTags.Dic.Count > 0)
                {
                    oSourceCode.AppendLine("switch(varName.ToUpper()) \n{");

                    // The dictionary is walked through a non-generic enumerator, so each item is
                    // cast back to KeyValuePair<string, string>.
                    IEnumerator t = ScreenTags.Dic.GetEnumerator();

                    while (t.MoveNext())
                    {
                        KeyValuePair<string, string> de = (KeyValuePair<string, string>)t.Current;
                        oSourceCode.AppendLine(string.Format("case \"{0}\":\n {1} = tag;\n break;\n", de.Key.ToUpper(), de.Key));
                    }
                    oSourceCode.AppendLine("}");
                }
            oSourceCode.AppendLine("}");

            // Unknown names, and every name when there are no tags, fall through to return null.
            oSourceCode.AppendLine("public Kernel.Tag.ScriptTagWrapper getScreenTag(string varName) \n{");
            if (ScreenTags != null)
                if (ScreenTags.Dic.Count > 0)
                {
                    oSourceCode.AppendLine("switch(varName.ToUpper()) \n{");

                    IEnumerator t = ScreenTags.Dic.GetEnumerator();

                    while (t.MoveNext())
                    {
                        KeyValuePair<string, string> r = (KeyValuePair<string, string>)t.Current;
                        oSourceCode.AppendLine(string.Format("case \"{0}\":\n return {1};\n",r.Key.ToUpper(),r.Key ));
                    }
                    oSourceCode.AppendLine("}");
                }
            oSourceCode.AppendLine("return null;\n}");

            // The generated body does the following. If the expression contains the member
            // operator, it is split on '.'. The ScreenTagId character is removed from the first
            // segment, and that tag is looked up. Only the last '/'-separated part of its _Name is
            // kept, and the remaining segments are appended with '.'. For example, a first segment
            // naming tag Level whose _Name is X/Y/Pump, followed by the segment Speed, gives
            // Pump.Speed, which is passed to NormalizeRuntimeCall.
            oSourceCode.AppendLine("public object getScreenTagValue(string screenTagExpr) \n{");
            oSourceCode.AppendLine("\ttry");
            oSourceCode.AppendLine("\t{");
            oSourceCode.AppendLine("\t\tstring[] vetReplace = new string[1] { screenTagExpr };");
            oSourceCode.AppendLine("\t\tif (screenTagExpr.Contains(Kernel.Helpers.Constants.MemberOrPropertyOper))");
            oSourceCode.AppendLine("\t\tvetReplace = screenTagExpr.Split('.');");
            oSourceCode.AppendLine("\t\tstring ret = getScreenTag(vetReplace[0].Replace(Kernel.Helpers.Constants.ScreenTagId.ToString(), \"\"))._Name;");
            oSourceCode.AppendLine("\t\tif (string.IsNullOrEmpty(ret)) return null;");
            oSourceCode.AppendLine("\t\tret = ret.Split('/').Last();");
            oSourceCode.AppendLine("\t\tif (vetReplace.Length > 1)");
            oSourceCode.AppendLine("\t\t{");
            oSourceCode.AppendLine("\t\t\tfor (int strIndex = 1; strIndex < vetReplace.Length; strIndex++)");
            oSourceCode.AppendLine("\t\t\t\tret = ret + \".\" + vetReplace[strIndex];");
            oSourceCode.AppendLine("\t\t}");
            oSourceCode.AppendLine("\treturn Kernel.Tag.ScreenTagItem.NormalizeRuntimeCall(ret);");
            oSourceCode.AppendLine("\t}");
            // Any exception is swallowed and null is returned. This includes an unknown tag, where
            // getScreenTag returns null and reading _Name throws.
            oSourceCode.AppendLine("\tcatch { }");
            oSourceCode.AppendLine("\treturn null;");
            oSourceCode.AppendLine("}");
            #endregion

            #region Access to Screen TAG Events
            oSourceCode.AppendLine("public event ScreenTagChangingHandler ScreenTagChanging;");

            // If a subscription with the same method and target already exists, it is removed
            // before the handler is added, so registering twice leaves one subscription.
            oSourceCode.AppendLine("public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)");
            oSourceCode.AppendLine("{");
            oSourceCode.AppendLine("\tif (ScreenTagChanging == null)");
            oSourceCode.AppendLine("\t\tScreenTagChanging += handler;");
            oSourceCode.AppendLine("\telse");
            oSourceCode.AppendLine("\t{");
            oSourceCode.AppendLine("\t\tUnregisterOnScreenTagChanging(handler);");
            oSourceCode.AppendLine("\t\tScreenTagChanging += handler;");
            oSourceCode.AppendLine("\t}");
            oSourceCode.AppendLine("}");

            oSourceCode.AppendLine("public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)");
            oSourceCode.AppendLine("{");
            oSourceCode.AppendLine("\tif (ScreenTagChanging != null)");
            oSourceCode.AppendLine("\t{");
            // GetInvocationList returns an array snapshot, so removing from the event inside the
            // loop is allowed. Handlers match on Method and Target rather than on delegate
            // identity.
            oSourceCode.AppendLine("\t\tforeach (Delegate oHandler in ScreenTagChanging.GetInvocationList())");
            oSourceCode.AppendLine("\t\t{");
            oSourceCode.AppendLine("\t\t\tif ((oHandler.Method == handler.Method) && ((oHandler.Target == handler.Target)))");
            oSourceCode.AppendLine("\t\t\tScreenTagChanging -= (ScreenTagChangingHandler)oHandler;");
            oSourceCode.AppendLine("\t\t}");
            oSourceCode.AppendLine("\t}");
            oSourceCode.AppendLine("}");

            // Called only from the generated tag setters. The null check skips the call when
            // nobody has subscribed.
            oSourceCode.AppendLine("void OnScreenTagChanging(string screenTag)\n{");
            oSourceCode.AppendLine("if (ScreenTagChanging != null)\n{");
            oSourceCode.AppendLine("ScreenTagChanging(screenTag);");
            oSourceCode.AppendLine("}\n}");

            oSourceCode.AppendLine("public event ScreenTagChangedHandler ScreenTagChanged;");

            // Same pattern as the changing-event helpers: any prior registration with the same
            // method and target is removed before adding, so a handler is never subscribed twice.
            oSourceCode.AppendLine("public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)");
            oSourceCode.AppendLine("{");
            oSourceCode.AppendLine("\tif (ScreenTagChanged == null)");
            oSourceCode.AppendLine("\t\tScreenTagChanged += handler;");
            oSourceCode.AppendLine("\telse");
            oSourceCode.AppendLine("\t{");
            oSourceCode.AppendLine("\t\tUnregisterOnScreenTagChanged(handler);");
            oSourceCode.AppendLine("\t\tScreenTagChanged += handler;");
            oSourceCode.AppendLine("\t}");
            oSourceCode.AppendLine("}");

            oSourceCode.AppendLine("public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)");
            oSourceCode.AppendLine("{");
            oSourceCode.AppendLine("\tif (ScreenTagChanged != null)");
            oSourceCode.AppendLine("\t{");
            oSourceCode.AppendLine("\t\tforeach (Delegate oHandler in ScreenTagChanged.GetInvocationList())");
            oSourceCode.AppendLine("\t\t{");
            oSourceCode.AppendLine("\t\t\tif ((oHandler.Method == handler.Method) && ((oHandler.Target == handler.Target)))");
            oSourceCode.AppendLine("\t\t\tScreenTagChanged -= (ScreenTagChangedHandler)oHandler;");
            oSourceCode.AppendLine("\t\t}");
            oSourceCode.AppendLine("\t}");
            oSourceCode.AppendLine("}");

            oSourceCode.AppendLine("void OnScreenTagChanged(string screenTag)\n{");
            oSourceCode.AppendLine("if (ScreenTagChanged != null)\n{");
            oSourceCode.AppendLine("ScreenTagChanged(screenTag);");
            oSourceCode.AppendLine("}\n}");
            #endregion

            // Each bound object is disposed and its field nulled, while the window is only
            // released, not disposed. The null checks make a second Dispose call do nothing. After
            // Dispose, the window members throw until Document is assigned again.
            oSourceCode.AppendLine("public void Dispose()\n{");
            foreach (IGraphicObject oVarObj in graphicObjects)
            {
                if (!(oVarObj is GViewElement))
                {
                    oSourceCode.AppendLine(string.Format("\tif(m_{0} != null) {1}", oVarObj.Name.Text, "{"));
                    oSourceCode.AppendLine(string.Format("\t\tm_{0}.Dispose();", oVarObj.Name.Text));
                    oSourceCode.AppendLine(string.Format("\t\tm_{0} = null;", oVarObj.Name.Text));
                    oSourceCode.AppendLine("\t}");
                }
            }
            oSourceCode.AppendLine("\tif(m_oWindow != null) {");
            oSourceCode.AppendLine("\t\tm_oWindow = null;");
            oSourceCode.AppendLine("\t}");
            oSourceCode.AppendLine("\n}");

            // Only the text is stored on the unit; nothing here compiles or checks it.
            lFunctionUnit.SourceCode = oSourceCode.ToString();
            return lFunctionUnit;
        }
    }
}
