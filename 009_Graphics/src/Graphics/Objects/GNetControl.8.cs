/*
 * Builds, without compiling it, a CodeDOM unit for a script wrapper class around this control, in
 * the Graphics.Objects.ScriptObjects namespace. The generated class keeps the GNetControl passed
 * to its constructor. For every entry in Config.ControlProperties and Config.ControlMethods it
 * emits a public member with the same name and signature that forwards to the control's Component.
 * Member bodies are source-text snippets, so type and member names are spliced in as text and are
 * only checked when the unit is compiled.
 */
using System;
using System.CodeDom;

namespace Graphics.Objects;

/// <summary>
/// Representa un control del tipo .NET.
/// </summary>
public partial class GNetControl : AbstractGObjectNetControls, ICloneable, Kernel.Tag.IEventHandler
{
    #region Methods

    /// <summary>
    /// Implementa todo el código necesario a compilar de manera dinamica.
    /// </summary>
    /// <returns>Codigo a compilar dinamicamente.</returns>
    private CodeCompileUnit GenerateWrapperUnit()
    {
        var compileUnit = new CodeCompileUnit();
        var space = new CodeNamespace("Graphics.Objects.ScriptObjects");
        space.Imports.Add(new CodeNamespaceImport("System"));
        space.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
        space.Imports.Add(new CodeNamespaceImport("System.Reflection"));
        space.Imports.Add(new CodeNamespaceImport("Graphics.Dialogs"));
        space.Imports.Add(new CodeNamespaceImport("System.Windows.Forms"));
        compileUnit.Namespaces.Add(space);
        // The class name and the interface it implements both come from Name.Text, so a Name.Text
        // of "Button1" yields class "ScriptButton1" implementing "IButton1"; both interface and
        // base class must exist when the unit is compiled.
        var _class = new CodeTypeDeclaration(string.Format("Script{0}", Name.Text));
        _class.BaseTypes.Add("ScriptAbstracGObject");
        _class.BaseTypes.Add(string.Format("I{0}", Name.Text));
        _class.IsClass = true;
        _class.TypeAttributes = System.Reflection.TypeAttributes.Public;
        var field = new CodeMemberField();
        field.Type = new CodeTypeReference("Graphics.Objects.GNetControl");
        field.Name = "m_oControl";
        _class.Members.Add(field);
        CodeConstructor constructor = new CodeConstructor();
        constructor.Attributes = MemberAttributes.Public | MemberAttributes.Final;
        var param = new CodeParameterDeclarationExpression(new CodeTypeReference("Graphics.Objects.GNetControl"), "thisObject");
        constructor.Parameters.Add(param);
        var assign = new CodeAssignStatement();
        // The constructor stores its argument in m_oControl and also hands it to the
        // ScriptAbstracGObject base constructor, so the generated class needs a base constructor
        // that takes a GNetControl.
        assign.Left = new CodeSnippetExpression("m_oControl");
        assign.Right = new CodeVariableReferenceExpression(param.Name);
        constructor.Statements.Add(assign);
        constructor.BaseConstructorArgs.Add(new CodeVariableReferenceExpression("thisObject"));
        _class.Members.Add(constructor);
        // Each configured property becomes a non-virtual public property with the reflected name
        // and type. A getter or setter is generated only when the reflected property can be read
        // or written.
        using (var enumerator =  Config.ControlProperties.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var property = enumerator.Current.PropertyInfo;
                var codeProperty = new CodeMemberProperty();
                codeProperty.Name = property.Name;
                codeProperty.Type = new CodeTypeReference(property.PropertyType);
                codeProperty.Attributes = MemberAttributes.Public | MemberAttributes.Final;
                if (property.CanRead)
                {
                    string statement = null;
                    // The cast target has three cases. With no resolved ControlType, it casts
                    // Component to ControlTypeName. For WPF it casts Component directly to
                    // ControlType. Otherwise it casts Component to NetControlWrapper and casts its
                    // FormsControl.
                    if (null == ControlType)
                        statement = string.Format("(({0})m_oControl.Component).{1}", ControlTypeName, property.Name);
                    else
                    {
                        if (true == Config.IsWPF)
                            statement = string.Format("(({0})m_oControl.Component).{1}", ControlType.FullName, property.Name);
                        else
                            statement = string.Format("(({0})((NetControlWrapper)m_oControl.Component).FormsControl).{1}", ControlType.FullName, property.Name);
                    }
                    codeProperty.GetStatements.Add(new CodeMethodReturnStatement(new CodeSnippetExpression(statement)));
                }
                if (property.CanWrite)
                {
                    string statement = null;
                    if (null == ControlType)
                        statement = string.Format("(({0})m_oControl.Component).{1}", ControlTypeName, property.Name);
                    else
                    {
                        if (true == Config.IsWPF)
                            statement = string.Format("(({0})m_oControl.Component).{1}", ControlType.FullName, property.Name);
                        else
                            statement = string.Format("(({0})((NetControlWrapper)m_oControl.Component).FormsControl).{1}", ControlType.FullName, property.Name);
                    }
                    // The setter assigns the implicit property value to the same cast member
                    // expression that the getter reads.
                    codeProperty.SetStatements.Add(new CodeAssignStatement(new CodeSnippetExpression(statement), new CodePropertySetValueReferenceExpression()));
                }
                _class.Members.Add(codeProperty);
            }
        }
        using (var enumerator = Config.ControlMethods.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var method = enumerator.Current.MethodInfo;
                var codeMethod = new CodeMemberMethod();
                codeMethod.Name = method.Name;
                // For void methods ReturnType is left unset, so CodeDOM emits a void method.
                if (method.ReturnType != typeof(void))
                    codeMethod.ReturnType = new CodeTypeReference(method.ReturnType);
                codeMethod.Attributes = MemberAttributes.Public | MemberAttributes.Final;
                string statement = null;
                // As in the property branch, ControlTypeName is used when ControlType is null.
                if (null == ControlType)
                    statement = string.Format("(({0})m_oControl.Component).{1}(", ControlTypeName, method.Name);
                else if (true == Config.IsWPF)
                    statement = string.Format("(({0})m_oControl.Component).{1}(", ControlType.FullName, method.Name);
                else
                    statement = string.Format("(({0})((NetControlWrapper)m_oControl.Component).FormsControl).{1}(", ControlType.FullName, method.Name);
                var parameters = method.GetParameters();
                var codeParameters = new CodeParameterDeclarationExpressionCollection();
                // Each reflected parameter is declared with its own name and type and appended to
                // the call text followed by ", ", so the argument order matches the declared
                // parameters.
                for (int i = 0; i < parameters.Length; i++)
                {
                    var parameter = parameters[i];
                    var codeParameter = new CodeParameterDeclarationExpression();
                    codeParameter.Name = parameter.Name;
                    codeParameter.Type = new CodeTypeReference(parameter.ParameterType);
                    codeParameters.Add(codeParameter);
                    statement += string.Format("{0}, ", parameter.Name);
                }
                codeMethod.Parameters.AddRange(codeParameters);
                // Trims the trailing separator. For Foo(int a, string b), the text "...Foo(a, b, "
                // is cut at the last comma to "...Foo(a, b", then closed to "...Foo(a, b)". With
                // no parameters no comma is found, so nothing is cut and the result is "...Foo()".
                int index = statement.LastIndexOf(',');
                if (index > 0)
                    statement = statement.Substring(0, index);
                statement += ")";
                // A non-void method returns the forwarded call's result, giving "return ...Foo(a,
                // b)" as a single expression statement.
                if (method.ReturnType != typeof(void))
                    statement = "return " + statement;
                codeMethod.Statements.Add(new CodeExpressionStatement(new CodeSnippetExpression(statement)));
                _class.Members.Add(codeMethod);
            }
        }
        // The class is attached to the namespace only after all its members are built, and the
        // namespace was already added to the unit, so the returned unit holds the complete type.
        space.Types.Add(_class);
        return compileUnit;
    }

    #endregion
}
