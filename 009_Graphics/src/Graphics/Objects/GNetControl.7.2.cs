/*
 * Produces two descriptions of a network control. A read-only property builds a JavaScript
 * constructor function in which every getter, setter and method is bound to the placeholder Empty.
 * A private builder turns configured methods and properties into a CodeDOM compile unit holding
 * one public interface. The script takes its member lists from ControlContent, while the interface
 * takes them from Config.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Configurations;
using ConfigSuite.Connection;
using ConfigSuite.Options;
using Graphics.DialogEditors;
using Graphics.Dialogs.Controls;
using Graphics.Editors.TypeConverters;
using Graphics.Exceptions;
using Graphics.IO;
using Graphics.Objects.Attributes;
using Graphics.Objects.Properties;
using Kernel.Logging;
using Kernel.Publisher;
using Kernel.Tag;
using Kernel.Tag.Interfaces;
using Microsoft.CSharp;

namespace Graphics.Objects
{
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        #region Properties

        /// <summary>
        /// Hidden from property grids. Returns an empty string when no control type is set, so
        /// callers get no script instead of a null-reference failure.
        /// </summary>
        [Browsable(false)]
        public string HTMLScript
        {
            get
            {
                if (ControlType == null)
                    return "";

                StringBuilder sb = new StringBuilder();

                // The braces are doubled so that string.Format emits a literal "{". For a type
                // named Gauge this line reads "function NetControl_Gauge(id) {".
                sb.AppendLine(string.Format("function NetControl_{0}(id) {{", ControlType.Name));
                // Assigning and then calling inheritFrom runs IAbstractGObject on this object with
                // the same id.
                sb.AppendLine("\tthis.inheritFrom = IAbstractGObject;");
                sb.AppendLine("\tthis.inheritFrom(id);");

                foreach (PropertiesConfiguration property in ControlContent.ControlProperties)
                {
                    // Each configured property yields a get_ and set_ pair, both bound to Empty,
                    // so script calls resolve but do nothing.
                    sb.AppendLine(string.Format("\tthis.get_{0} = Empty;", property.PropertyName));
                    sb.AppendLine(string.Format("\tthis.set_{0} = Empty;", property.PropertyName));
                }

                foreach (MethodsConfiguration method in ControlContent.ControlMethods)
                {
                    sb.AppendLine(string.Format("\tthis.{0} = Empty;", method.MethodName));
                }

                sb.AppendLine("}");
                return sb.ToString();
            }
        }

        #endregion

        #region Compiler

        /// <summary>
        /// Returns the unit uncompiled. Methods are added before properties, each in configuration
        /// order, to an interface deriving from INetControl.
        /// </summary>
        private CodeCompileUnit BuildInterfaceUnit()
        {
            int i;

            CodeCompileUnit mCompileUnit = new CodeCompileUnit();

            CodeNamespace sNamespace = new CodeNamespace("Graphics.Objects.ScriptObjects");
            sNamespace.Imports.Add(new CodeNamespaceImport("System"));
            mCompileUnit.Namespaces.Add(sNamespace);

            // A control named Pump1 gives IPump1. The name text must form a valid C# identifier
            // for generated code to compile.
            CodeTypeDeclaration mEntityClass = new CodeTypeDeclaration(string.Format("I{0}", Name.Text));
            mEntityClass.IsInterface = true;
            mEntityClass.Attributes = MemberAttributes.Public;
            mEntityClass.BaseTypes.Add("INetControl");
            sNamespace.Types.Add(mEntityClass);

            foreach (MethodsConfiguration method in Config.ControlMethods)
            {
                MethodInfo mMethod = method.MethodInfo;

                CodeMemberMethod mMemberMethod = new CodeMemberMethod();
                mMemberMethod.Name = mMethod.Name;
                // The return type comes from reflection on the configured MethodInfo, so the
                // declared signature follows the real method.
                mMemberMethod.ReturnType = new CodeTypeReference(mMethod.ReturnType);

                ParameterInfo[] mParameters = mMethod.GetParameters();
                CodeParameterDeclarationExpressionCollection parameters = new CodeParameterDeclarationExpressionCollection();

                i = 0;
                // Copies each parameter's name and type in declaration order, so an empty
                // parameter array yields a parameterless method.
                while (i < mParameters.Length)
                {
                    ParameterInfo currentParameterInfo = mParameters[i];

                    CodeParameterDeclarationExpression parameter = new CodeParameterDeclarationExpression();
                    parameter.Name = currentParameterInfo.Name;
                    parameter.Type = new CodeTypeReference(currentParameterInfo.ParameterType);

                    parameters.Add(parameter);

                    i++;
                }

                mMemberMethod.Parameters.AddRange(parameters);

                mEntityClass.Members.Add(mMemberMethod);
            }

            foreach (PropertiesConfiguration property in Config.ControlProperties)
            {
                PropertyInfo mProperty = property.PropertyInfo;

                CodeMemberProperty mMemberProperty = new CodeMemberProperty();
                mMemberProperty.Name = mProperty.Name;
                mMemberProperty.Type = new CodeTypeReference(mProperty.PropertyType);
                // HasGet and HasSet follow CanRead and CanWrite, so a write-only property becomes
                // a setter-only interface member.
                mMemberProperty.HasGet = mProperty.CanRead;
                mMemberProperty.HasSet = mProperty.CanWrite;
                mEntityClass.Members.Add(mMemberProperty);
            }

            return mCompileUnit;
        }

        #endregion
    }
}
