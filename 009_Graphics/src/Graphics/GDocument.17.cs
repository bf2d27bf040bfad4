/*
 * Builds C# source text for a script unit tied to this graphic document and returns it inside that
 * unit. getDocumentUnit walks graphicObjects and ScreenTags several times and appends generated
 * members to one StringBuilder. The members are a Document setter that binds fields from a
 * wrapper, pass-throughs to the window, and a field and property for each object that is not a
 * GViewElement. Each GGrouping child also gets a property, and each screen tag gets a field with
 * change events and lookup by name. A Dispose ends the text. The object loops apply the same
 * GViewElement filter, so the fields declared, assigned in Document and cleared in Dispose match
 * one to one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Logic;
using ConfigSuite.Security;

namespace Graphics
{
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        /// <summary>
        /// Emits only member declarations, in a fixed order, and stores the text in the unit's
        /// SourceCode; nothing is compiled or validated here.
        /// </summary>
        public ILogicalUnit getDocumentUnit()
        {
            #region "Declarations"
            IGraphicObject oGraphicObject;
            KeyValuePair<string, string> oScreenTag;
            ILogicalUnit xAlarmUnit;
            StringBuilder xBuilder = default(StringBuilder);
            IGraphicObject xViewElement;
            Dictionary<string, string>.Enumerator _WithEnumerator;
            IGraphicObject xGgrouping;
            KeyValuePair<string, string> _WithEnumeratorItem;
            Dictionary<string, KeyValuePair<Type, string>>.Enumerator _WithEnumerator2;
            KeyValuePair<string, KeyValuePair<Type, string>> _WithEnumeratorItem3;
            #endregion

            // The unit is named after the document; the generated text declares members but no
            // enclosing type.
            xAlarmUnit = compilerScriptFactory.CreateUnitWithoutFunctionHeader(Name);
            xBuilder = new StringBuilder();
            {
                #region "Document"
                // Document has only a setter: it takes the window first, then binds each object
                // field by name. For an object named Pump1 with wrapper type T it emits "m_Pump1 =
                // (T) value.getScriptGraphicObjectByName("Pump1");".
                xBuilder.AppendLine("public Graphics.Objects.ScriptObjects.IGDocumentWrapper Document\n{");
                xBuilder.AppendLine("set{");
                xBuilder.AppendLine("m_oWindow = (Graphics.Objects.ScriptObjects.IGWindow)value.getWindow();");
                foreach (IGraphicObject xItem in graphicObjects)
                {
                    xViewElement = xItem;
                    if (xViewElement is GViewElement == false)
                    {
                        xBuilder.AppendLine(String.Format("m_{0} = ({1}) value.getScriptGraphicObjectByName(\"{0}\");", xViewElement.Name.Text, xViewElement.getScriptWrapper().FullName));
                    }
                }
                // AppendLine does not format, so the literal "}}" closes both the set accessor and
                // the Document property.
                xBuilder.AppendLine("}}");
                #endregion

                #region "Get Window"
                // The window members belong to each instance and read its own m_oWindow. They only
                // work after Document has been set and until Dispose clears the field.
                xBuilder.AppendLine("private Graphics.Objects.ScriptObjects.IGWindow m_oWindow;");
                xBuilder.AppendLine("private Graphics.Objects.ScriptObjects.IGWindow Window {get { return m_oWindow; } }");
                xBuilder.AppendLine("private double Width { get { return m_oWindow.Width; } set { m_oWindow.Width = value; } }");
                xBuilder.AppendLine("private double Height { get { return m_oWindow.Height; } set { m_oWindow.Height = value; } }");
                xBuilder.AppendLine("private double Left { get { return m_oWindow.Left; } set { m_oWindow.Left = value; } }");
                xBuilder.AppendLine("private double Top { get { return m_oWindow.Top; } set { m_oWindow.Top = value; } }");
                xBuilder.AppendLine("private string Title { get { return m_oWindow.Title; } set { m_oWindow.Title = value; } }");
                xBuilder.AppendLine("private void Maximize() { m_oWindow.Maximize(); }");
                xBuilder.AppendLine("private void Minimize() { m_oWindow.Minimize(); }");
                xBuilder.AppendLine("private void Restore() { m_oWindow.Restore(); }");
                xBuilder.AppendLine("private void Close() { m_oWindow.Close(); }");
                xBuilder.AppendLine("private void Print(string title) { m_oWindow.Print(title); }");
                xBuilder.AppendLine("private void PrintTo(string printerName) { m_oWindow.PrintTo(printerName); }");
                // The generated flag is static and always initialised to false.
                xBuilder.AppendLine("private static bool IsRunningWeb = false;");
                #endregion

                #region "Declarations"
                // The field type comes from the same getScriptWrapper().FullName used for the cast
                // in the Document setter, so the assignment there type-checks.
                foreach (IGraphicObject oItem2 in graphicObjects)
                {
                    oGraphicObject = oItem2;
                    if (oGraphicObject is GViewElement == false)
                        xBuilder.AppendLine(String.Format("private {1} m_{0};", oGraphicObject.Name.Text, oGraphicObject.getScriptWrapper().FullName));
                }

                foreach (IGraphicObject xItem in graphicObjects)
                {
                    xGgrouping = xItem;
                    if (xGgrouping is GViewElement)
                        continue;

                    // Doubled braces in the format string become single braces, so Pump1 yields
                    // "private T Pump1 {get { return m_Pump1; } }".
                    xBuilder.AppendLine(String.Format("private {1} {0} {{get {{ return m_{0}; }} }}", xGgrouping.Name.Text, xGgrouping.getScriptWrapper().FullName));

                    if (xGgrouping is GGrouping)
                    {
                        #region "For Each xGgrouping In List"
                        // The prefix "Name.Children" is handed to the grouping; each entry's Key
                        // is the property name, Value.Key its type and Value.Value the expression
                        // the getter returns.
                        _WithEnumerator2 = ((GGrouping)xGgrouping).GetAllChildrenScriptWrapper(String.Format("{0}.Children", xGgrouping.Name.Text)).GetEnumerator();
                        for (; _WithEnumerator2.MoveNext(); )
                        {
                            _WithEnumeratorItem3 = _WithEnumerator2.Current;

                            // Append adds no line break, so all child properties of a grouping end
                            // up on one generated line, which C# accepts.
                            xBuilder.Append(String.Format("private {0} {1} {{get {{ return {2}; }} }}", _WithEnumeratorItem3.Value.Key.FullName, _WithEnumeratorItem3.Key, _WithEnumeratorItem3.Value.Value));
                        }
                        // The loop drives the enumerator by hand instead of foreach, so it has to
                        // be disposed explicitly.
                        _WithEnumerator2.Dispose();
                        #endregion
                    }
                }

                // With ScreenTags null or empty, no tag fields or properties are emitted.
                if (ScreenTags != null)
                {
                    if (ScreenTags.Dic.Count > 0)
                    {
                        _WithEnumerator = ScreenTags.Dic.GetEnumerator();
                        for (; _WithEnumerator.MoveNext(); )
                        {
                            oScreenTag = _WithEnumerator.Current;
                            // Each tag key gets a backing field that starts as
                            // ScriptTagWrapper.Default rather than null.
                            xBuilder.AppendLine(String.Format("private Kernel.Tag.ScriptTagWrapper m_{0} = Kernel.Tag.ScriptTagWrapper.Default;", oScreenTag.Key));
                            // The setter acts only when _Name differs. It raises Changing before
                            // the swap and Changed after it. Assigning a wrapper with the same
                            // _Name is ignored even if other fields differ.
                            xBuilder.AppendLine(String.Format("private Kernel.Tag.ScriptTagWrapper {0} {{ get {{return m_{0};}}  set {{ if (m_{0}._Name != value._Name){{OnScreenTagChanging(\"{0}\"); m_{0} = value; OnScreenTagChanged(\"{0}\");}}  }} }}", oScreenTag.Key));
                        }
                        _WithEnumerator.Dispose();
                    }
                }
                #endregion

                #region "Global"
                // setScreenTag is always emitted, with an empty body when there are no tags, so
                // callers can use it unconditionally.
                xBuilder.AppendLine("public void setScreenTag(string varName, Kernel.Tag.ScriptTagWrapper tag) \n{");
                if (ScreenTags != null)
                {
                    if (ScreenTags.Dic.Count > 0)
                    {
                        // The switch upper-cases its argument and every case label is an
                        // upper-cased key, so lookup ignores case. An unknown name matches no case
                        // and changes nothing.
                        xBuilder.AppendLine("switch(varName.ToUpper()) \n{");
                        _WithEnumerator = ScreenTags.Dic.GetEnumerator();
                        for (; _WithEnumerator.MoveNext(); )
                        {
                            _WithEnumeratorItem = _WithEnumerator.Current;
                            // Assigning through the property, not the m_ field, makes setScreenTag
                            // raise the change events.
                            xBuilder.AppendLine(string.Format("case \"{0}\":\n {1} = tag;\n break;\n", _WithEnumeratorItem.Key.ToUpper(), _WithEnumeratorItem.Key));
                        }
                        _WithEnumerator.Dispose();
                        xBuilder.AppendLine("}");
                    }
                }
                xBuilder.AppendLine("}");
                #endregion

                #region "Variables"
                // getScreenTag falls through to return null for unknown names or when no tags
                // exist.
                xBuilder.AppendLine("public Kernel.Tag.ScriptTagWrapper getScreenTag(string varName) \n{");
                if(ScreenTags != null)
                {
                    if(ScreenTags.Dic.Count > 0)
                    {
                        xBuilder.AppendLine("switch(varName.ToUpper()) \n{");
                        _WithEnumerator = ScreenTags.Dic.GetEnumerator();
                        for (; _WithEnumerator.MoveNext(); )
                        {
                            _WithEnumeratorItem = _WithEnumerator.Current;
                            xBuilder.AppendLine(string.Format("case \"{0}\":\n return {1};\n", _WithEnumeratorItem.Key.ToUpper(), _WithEnumeratorItem.Key));
                        }
                        _WithEnumerator.Dispose();
                        xBuilder.AppendLine("}");
                    }
                }
                xBuilder.AppendLine("return null;\n}");
                #endregion

                // getScreenTagValue resolves an expression whose first segment names a tag. For a
                // tag bound to a wrapper with _Name "a/b/c" and an expression with a further
                // segment Value, ret becomes "c.Value" before normalisation.
                xBuilder.AppendLine("public object getScreenTagValue(string screenTagExpr) \n{");

                xBuilder.AppendLine("\ttry");
                xBuilder.AppendLine("\t{");
                xBuilder.AppendLine("\t\tstring[] vetReplace = new string[1] { screenTagExpr };");

                // Only expressions containing the member operator are split; otherwise the whole
                // expression is the single segment.
                xBuilder.AppendLine("\t\tif (screenTagExpr.Contains(Kernel.Helpers.Constants.MemberOrPropertyOper))");
                xBuilder.AppendLine("\t\tvetReplace = screenTagExpr.Split('.');");

                // The tag-id character is stripped from the first segment before lookup. An
                // unknown name makes getScreenTag return null, and reading _Name then throws,
                // which the catch turns into a null result.
                xBuilder.AppendLine("\t\tstring ret = getScreenTag(vetReplace[0].Replace(Kernel.Helpers.Constants.ScreenTagId.ToString(), \"\"))._Name;");

                // A tag whose _Name is null or empty resolves to null instead of being normalised.
                xBuilder.AppendLine("\t\tif (string.IsNullOrEmpty(ret)) return null;");

                // Only the part after the last '/' of the bound name is kept.
                xBuilder.AppendLine("\t\tret = ret.Split('/').Last();");

                xBuilder.AppendLine("\t\tif (vetReplace.Length > 1)");
                xBuilder.AppendLine("\t\t{");
                xBuilder.AppendLine("\t\t\tfor (int strIndex = 1; strIndex < vetReplace.Length; strIndex++)");
                xBuilder.AppendLine("\t\t\t\tret = ret + \".\" + vetReplace[strIndex];");
                xBuilder.AppendLine("\t\t}");

                xBuilder.AppendLine("\treturn Kernel.Tag.ScreenTagItem.NormalizeRuntimeCall(ret);");
                xBuilder.AppendLine("\t}");
                // Any exception during resolution is swallowed and the method returns null.
                xBuilder.AppendLine("\tcatch { }");
                xBuilder.AppendLine("\treturn null;");
                xBuilder.AppendLine("}");

                #region "Tag Events"
                xBuilder.AppendLine("public event ScreenTagChangingHandler ScreenTagChanging;");
                // If handlers exist, any handler with the same Method and Target is removed before
                // adding. Registering the same handler twice therefore leaves one subscription.
                xBuilder.AppendLine("public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)");
                xBuilder.AppendLine("{");
                xBuilder.AppendLine("\tif (ScreenTagChanging == null)");
                xBuilder.AppendLine("\t\tScreenTagChanging += handler;");
                xBuilder.AppendLine("\telse");
                xBuilder.AppendLine("\t{");
                xBuilder.AppendLine("\t\tUnregisterOnScreenTagChanging(handler);");
                xBuilder.AppendLine("\t\tScreenTagChanging += handler;");
                xBuilder.AppendLine("\t}");
                xBuilder.AppendLine("}");

                xBuilder.AppendLine("public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)");
                xBuilder.AppendLine("{");
                xBuilder.AppendLine("\tif (ScreenTagChanging != null)");
                xBuilder.AppendLine("\t{");
                // Matching compares Method and Target separately and removes every matching entry
                // in the invocation list, not just the first.
                xBuilder.AppendLine("\t\tforeach (Delegate oHandler in ScreenTagChanging.GetInvocationList())");
                xBuilder.AppendLine("\t\t{");
                xBuilder.AppendLine("\t\t\tif ((oHandler.Method == handler.Method) && ((oHandler.Target == handler.Target)))");
                xBuilder.AppendLine("\t\t\tScreenTagChanging -= (ScreenTagChangingHandler)oHandler;");
                xBuilder.AppendLine("\t\t}");
                xBuilder.AppendLine("\t}");
                xBuilder.AppendLine("}");

                // The null check lets a tag change happen when nothing is subscribed.
                xBuilder.AppendLine("void OnScreenTagChanging(string screenTag)\n{");
                xBuilder.AppendLine("if (ScreenTagChanging != null)\n{");

                xBuilder.AppendLine("ScreenTagChanging(screenTag);");
                xBuilder.AppendLine("}\n}");

                // ScreenTagChanged repeats the register, unregister and raise pattern used for
                // ScreenTagChanging.
                xBuilder.AppendLine("public event ScreenTagChangedHandler ScreenTagChanged;");
                xBuilder.AppendLine("public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)");
                xBuilder.AppendLine("{");
                xBuilder.AppendLine("\tif (ScreenTagChanged == null)");
                xBuilder.AppendLine("\t\tScreenTagChanged += handler;");
                xBuilder.AppendLine("\telse");
                xBuilder.AppendLine("\t{");
                xBuilder.AppendLine("\t\tUnregisterOnScreenTagChanged(handler);");
                xBuilder.AppendLine("\t\tScreenTagChanged += handler;");
                xBuilder.AppendLine("\t}");
                xBuilder.AppendLine("}");
                xBuilder.AppendLine("public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)");
                xBuilder.AppendLine("{");
                xBuilder.AppendLine("\tif (ScreenTagChanged != null)");
                xBuilder.AppendLine("\t{");
                xBuilder.AppendLine("\t\tforeach (Delegate oHandler in ScreenTagChanged.GetInvocationList())");
                xBuilder.AppendLine("\t\t{");
                xBuilder.AppendLine("\t\t\tif ((oHandler.Method == handler.Method) && ((oHandler.Target == handler.Target)))");
                xBuilder.AppendLine("\t\t\tScreenTagChanged -= (ScreenTagChangedHandler)oHandler;");
                xBuilder.AppendLine("\t\t}");
                xBuilder.AppendLine("\t}");
                xBuilder.AppendLine("}");

                xBuilder.AppendLine("void OnScreenTagChanged(string screenTag)\n{");
                xBuilder.AppendLine("if (ScreenTagChanged != null)\n{");

                xBuilder.AppendLine("ScreenTagChanged(screenTag);");
                xBuilder.AppendLine("}\n}");
                #endregion

                #region "Dispose"
                // Dispose walks graphicObjects with the same filter as the declarations, so every
                // emitted object field is disposed once and set to null.
                xBuilder.AppendLine("public void Dispose()\n{");
                foreach (IGraphicObject xItem in graphicObjects)
                {
                    oGraphicObject = xItem;
                    if(oGraphicObject is GViewElement == false)
                    {
                        // The null guard makes a second Dispose call, or one before Document was
                        // set, skip already-empty fields.
                        xBuilder.AppendLine(string.Format("\tif(m_{0} != null) {1}", oGraphicObject.Name.Text, "{"));
                        xBuilder.AppendLine(string.Format("\t\tm_{0}.Dispose();", oGraphicObject.Name.Text));
                        xBuilder.AppendLine(string.Format("\t\tm_{0} = null;", oGraphicObject.Name.Text));
                        xBuilder.AppendLine("\t}");
                    }
                }
                // The window reference is dropped, not disposed.
                xBuilder.AppendLine("\tif(m_oWindow != null) {");
                xBuilder.AppendLine("\t\tm_oWindow = null;");
                xBuilder.AppendLine("\t}");

                xBuilder.AppendLine("\n}");
                #endregion
            }

            // SourceCode receives the whole text in one assignment, after every section has been
            // appended.
            xAlarmUnit.SourceCode = xBuilder.ToString();
            return xAlarmUnit;
        }
    }
}
