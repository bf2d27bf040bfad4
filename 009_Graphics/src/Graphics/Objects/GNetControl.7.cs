/*
 * Turns a network control's list of methods and properties into two outputs. One is a JavaScript
 * constructor string that the visualizer uses to show the component. The other is a CodeDOM
 * compile unit that declares a matching public interface. HTMLScript reads the members from
 * this.content, while CreateInterfaceUnit reads them through MethodInfo and PropertyInfo
 * reflection data from this.Config.
 */
using System;
using System.CodeDom;
using System.Reflection;
using System.Text;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, Kernel.Tag.IEventHandler
    {
        #region Properties

        #region Calculated

        /// <summary>
        /// Возвращает скрипт, адаптированный к стандартам языка, для отображения компонента в визуализаторе
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string HTMLScript
        {
            get
            {
                string format = "";

                // Without a ControlType there is no name for the constructor, so the property
                // returns the empty string set above.
                if (this.ControlType != null)
                {
                    StringBuilder result = new StringBuilder();
                    // For example, a ControlType named Button produces the line "function
                    // NetControl_Button(id) {".
                    result.AppendLine("function NetControl_" + this.ControlType.Name + "(id) {");
                    // The base constructor is first stored as a member and then called with the
                    // id, so that it runs with this bound to the new object.
                    result.AppendLine("\tthis.inheritFrom = IAbstractGObject;");
                    result.AppendLine("\tthis.inheritFrom(id);");

                    using (var ie = this.content.ControlProperties.GetEnumerator())
                        while (ie.MoveNext())
                        {
                            var p = ie.Current;
                            // Every property gets both a get_ and a set_ placeholder assigned to
                            // Empty, without any check on whether it can be read or written.
                            result.AppendLine(string.Format("\tthis.get_{0} = Empty;", p.PropertyName));
                            result.AppendLine(string.Format("\tthis.set_{0} = Empty;", p.PropertyName));
                        }

                    using (var ie = this.content.ControlMethods.GetEnumerator())
                        while (ie.MoveNext())
                        {
                            var m = ie.Current;
                            // Each method name becomes a member assigned to Empty, in the order
                            // the collection enumerates them.
                            result.AppendLine(string.Format("\tthis.{0} = Empty;", m.MethodName));
                        }

                    result.AppendLine("}");

                    format = result.ToString();
                }

                return format;
            }
        }
        #endregion
        #endregion

        #region Private methods

        private System.CodeDom.CodeCompileUnit CreateInterfaceUnit()
        {
            CodeCompileUnit compileUnit = new CodeCompileUnit();

            //STAGE 1: Create the namespace.
            CodeNamespace codeNamespace = new CodeNamespace("Graphics.Objects.ScriptObjects");

            //STAGE 2: Add the import statement for the System namespace.
            codeNamespace.Imports.Add(new CodeNamespaceImport("System"));

            //STAGE 3: Create the interface.
            CodeTypeDeclaration typeDeclaration = new CodeTypeDeclaration(String.Format("I{0}", this.Name.Text));
            // The base type is added by its name as a string, so "INetControl" is resolved only
            // when the generated code is compiled.
            typeDeclaration.BaseTypes.Add("INetControl");
            typeDeclaration.IsInterface = true;

            // STAGE 3.1: Add methods, then getters and setters

            using (var ie = this.Config.ControlMethods.GetEnumerator())
                while (ie.MoveNext())
                {
                    // Each method signature is rebuilt from reflection data, so the interface
                    // member has the same return type and name as the method.
                    MethodInfo m = ie.Current.MethodInfo;

                    var method = new CodeMemberMethod();
                    method.ReturnType = new CodeTypeReference(m.ReturnType);
                    method.Name = m.Name;
                    ParameterInfo[] parameters = m.GetParameters();
                    CodeParameterDeclarationExpressionCollection paramCollection = new CodeParameterDeclarationExpressionCollection();
                    // Parameters are copied in their declared order, keeping each one's type and
                    // name.
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        var parameterInfo = parameters[i];
                        var parameter = new CodeParameterDeclarationExpression();
                        parameter.Type = new CodeTypeReference(parameterInfo.ParameterType);
                        parameter.Name = parameterInfo.Name;

                        paramCollection.Add(parameter);
                    }
                    method.Parameters.AddRange(paramCollection);

                    typeDeclaration.Members.Add(method);
                }

            using (var ie = this.Config.ControlProperties.GetEnumerator())
                while (ie.MoveNext())
                {
                    PropertyInfo p = ie.Current.PropertyInfo;

                    var property = new CodeMemberProperty();
                    property.Type = new CodeTypeReference(p.PropertyType);
                    property.Name = p.Name;
                    // The accessors mirror CanRead and CanWrite. A read-only property therefore
                    // appears in the interface with only a getter.
                    property.HasGet = p.CanRead;
                    property.HasSet = p.CanWrite;
                    typeDeclaration.Members.Add(property);
                }

            // Stage 3.1.1: Set the access modifier on the interface.
            typeDeclaration.Attributes = MemberAttributes.Public;

            //at the end - add the interface to the namespace
            codeNamespace.Types.Add(typeDeclaration);

            //finally, add the namespace to the compile unit
            compileUnit.Namespaces.Add(codeNamespace);
            // The unit holds one namespace with one interface type.
            return compileUnit;
        }

        #endregion
    }
}
