/*
 * Builds a CodeDOM description of a script class that forwards calls to the control held by this
 * GNetControl. For each method and property listed in Config, reflection supplies the member's
 * signature, and a public member is emitted whose body is raw source text that casts
 * m_oControl.Component to the control's type and uses the same member there. Which cast is written
 * depends on whether ControlType is set and on Config.IsWPF. The unit is only returned here;
 * nothing in this method compiles it.
 */
using System;
using System.CodeDom;
using System.Reflection;
using Graphics.Dialogs.Controls;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        private CodeCompileUnit BuildScriptCompileUnit()
        {
            CodeCompileUnit compileUnit = new CodeCompileUnit();
            CodeNamespace scriptNamespace;
            scriptNamespace = new CodeNamespace("Graphics.Objects.ScriptObjects");
            compileUnit.Namespaces.Add(scriptNamespace);

            scriptNamespace.Imports.Add(new CodeNamespaceImport("System"));
            scriptNamespace.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
            scriptNamespace.Imports.Add(new CodeNamespaceImport("System.Reflection"));
            scriptNamespace.Imports.Add(new CodeNamespaceImport("Graphics.Dialogs"));
            scriptNamespace.Imports.Add(new CodeNamespaceImport("System.Windows.Forms"));
            CodeTypeDeclaration scriptType;
            // The class name and one base interface come from Name.Text, so it must form a valid
            // identifier: a Name.Text of "Valve" yields class ScriptValve deriving from
            // ScriptAbstracGObject and implementing IValve.
            scriptType = new CodeTypeDeclaration(string.Format("Script{0}", Name.Text));
            scriptType.IsClass = true;
            scriptType.BaseTypes.Add("ScriptAbstracGObject");
            scriptType.BaseTypes.Add(string.Format("I{0}", Name.Text));
            scriptNamespace.Types.Add(scriptType);
            CodeMemberField controlField;
            controlField = new CodeMemberField();
            controlField.Type = new CodeTypeReference("Graphics.Objects.GNetControl");
            controlField.Name = "m_oControl";
            scriptType.Members.Add(controlField);

            CodeConstructor constructor;
            constructor = new CodeConstructor();
            CodeParameterDeclarationExpression thisParameter;
            thisParameter = new CodeParameterDeclarationExpression(new CodeTypeReference("Graphics.Objects.GNetControl"), "thisObject");
            constructor.Parameters.Add(thisParameter);
            CodeAssignStatement assignStatement;
            assignStatement = new CodeAssignStatement();
            // A snippet is used instead of a field reference, so the generated line is just
            // m_oControl = thisObject.
            assignStatement.Left = (new CodeSnippetExpression("m_oControl"));
            assignStatement.Right = (new CodeVariableReferenceExpression(thisParameter.Name));
            constructor.Statements.Add(assignStatement);
            // The same constructor argument also goes to the base class constructor, so the
            // generated constructor calls base(thisObject) before storing it.
            constructor.BaseConstructorArgs.Add(new CodeVariableReferenceExpression("thisObject"));
            constructor.Attributes = MemberAttributes.Public;
            scriptType.Members.Add(constructor);
            foreach (MethodsConfiguration methodConfiguration in Config.ControlMethods)
            {
                MethodInfo methodInfo;
                methodInfo = methodConfiguration.MethodInfo;
                CodeMemberMethod method;
                method = new CodeMemberMethod();
                method.Name = methodInfo.Name;
                scriptType.TypeAttributes = TypeAttributes.Public;
                method.Attributes = MemberAttributes.Public;
                // For void methods ReturnType stays unset, which CodeDOM writes as void.
                if (methodInfo.ReturnType != typeof(void))
                {
                    method.ReturnType = new CodeTypeReference(methodInfo.ReturnType);
                }
                ParameterInfo[] parameters;
                parameters = methodInfo.GetParameters();
                CodeParameterDeclarationExpression parameterDeclaration;
                foreach (ParameterInfo parameter in parameters)
                {
                    parameterDeclaration = new CodeParameterDeclarationExpression();
                    parameterDeclaration.Name = parameter.Name;
                    parameterDeclaration.Type = new CodeTypeReference(parameter.ParameterType);
                    method.Parameters.Add(parameterDeclaration);
                }
                string invocation;
                invocation = null;
                // There are three cast forms. With a known type under WPF, Component is cast
                // straight to the type. With a known type otherwise, Component is first cast to
                // NetControlWrapper and its FormsControl is cast. With no ControlType, the
                // ControlTypeName string is used as the cast target.
                if (ControlType != null)
                {
                    if (Config.IsWPF)
                    {
                        invocation = string.Format("(({0})m_oControl.Component).{1}(", ControlType.FullName, methodInfo.Name);
                    }
                    else
                    {
                        invocation = string.Format("(({0})((NetControlWrapper)m_oControl.Component).FormsControl).{1}(", ControlType.FullName, methodInfo.Name);
                    }
                }
                else
                {
                    invocation = string.Format("(({0})m_oControl.Component).{1}(", ControlTypeName, methodInfo.Name);
                }
                // Each parameter is passed on by name in declaration order, so the generated
                // method's parameters and the call's arguments line up.
                foreach (ParameterInfo parameter in parameters)
                {
                    invocation += string.Format("{0}, ", parameter.Name);
                }
                // Parameters a and b give "...Foo(a, b, "; cutting at the last comma leaves
                // "...Foo(a, b", and the closing parenthesis then gives "...Foo(a, b)". When
                // LastIndexOf finds no comma it returns -1, and the > 0 test skips the cut.
                int lastComma = invocation.LastIndexOf(',');
                if (lastComma > 0)
                {
                    invocation = invocation.Substring(0, lastComma);
                }
                invocation += ")";
                if (methodInfo.ReturnType != typeof(void))
                {
                    // The snippet is written out verbatim and wrapped as an expression statement,
                    // so the generator's trailing semicolon turns "return ...(...)" into a
                    // complete return statement.
                    invocation = "return " + invocation;
                }
                method.Statements.Add(new CodeExpressionStatement(new CodeSnippetExpression(invocation)));
                scriptType.Members.Add(method);
            }

            // Properties reuse the same three cast forms, but the accessor text names the property
            // without call parentheses.
            foreach (PropertiesConfiguration propertyConfiguration in Config.ControlProperties)
            {
                PropertyInfo propertyInfo;
                propertyInfo = propertyConfiguration.PropertyInfo;
                CodeMemberProperty property;
                property = new CodeMemberProperty();
                property.Name = propertyInfo.Name;
                property.Type = new CodeTypeReference(propertyInfo.PropertyType);
                property.Attributes = MemberAttributes.Public;
                string accessor;
                accessor = null;
                if (ControlType != null)
                {
                    if (Config.IsWPF)
                    {
                        accessor = string.Format("(({0})m_oControl.Component).{1}", ControlType.FullName, propertyInfo.Name);
                    }
                    else
                    {
                        accessor = string.Format("(({0})((NetControlWrapper)m_oControl.Component).FormsControl).{1}", ControlType.FullName, propertyInfo.Name);
                    }
                }
                else
                {
                    accessor = string.Format("(({0})m_oControl.Component).{1}", ControlTypeName, propertyInfo.Name);
                }
                // A getter or setter is emitted only if the reflected property can be read or
                // written. The setter assigns the generated property's value keyword to the
                // control's property.
                if (propertyInfo.CanRead)
                {
                    property.GetStatements.Add(new CodeMethodReturnStatement(new CodeSnippetExpression(accessor)));
                }
                if (propertyInfo.CanWrite)
                {
                    property.SetStatements.Add(new CodeAssignStatement(new CodeSnippetExpression(accessor), new CodePropertySetValueReferenceExpression()));
                }
                scriptType.Members.Add(property);
            }

            // The namespace, imports, class and all members were added into this unit by
            // reference, so the returned object holds the whole generated tree.
            return compileUnit;
        }
    }
}
