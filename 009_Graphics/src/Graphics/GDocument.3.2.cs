using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Versioning;
using ScreenTagItem = Graphics.Objects.Properties.ScreenTagItem;

namespace Graphics {
    //DOCUMENT
    public partial class GDocument : AbstractDocument,IGDocumentWrapper, IGraphicSecurity, IEventHandler {

        /// <summary>
        /// METHOD CALLED BEFORE TRANSLATING GDOCUMENT TO LOGICAL UNITS
        /// </summary>
        private void InitializeLogicCompiler() {
            logicalCompiler = CreateLogicalCompiler();
            logicalCompiler.ScreenTagsDic = this.ScreenTags.Dic;
            bool useNetControl = false;
            //WE CLEAR LOGICAL UNITS OF PARENT BECAUSE WE 
            //ARE CREATEING NEW ONES
            logicalCompiler.Units.Clear();
            try {
                
                // An ApplicationException while adding the document, screen variable or title
                // units is logged and the rest of the setup still runs, so the unit list may be
                // partial.
                logicalCompiler.Units.Add(this.getDocumentUnit());

                if (screenTags != null)
                    foreach (ScreenTagItem item in screenTags.Items)
                        if (item.OnChangeScript != null && item.OnChangeScript.LogicalUnit != null)
                            logicalCompiler.Units.Add(item.OnChangeScript.LogicalUnit);

                //Loading Title Unit
                if (Title.LogicalExpr != null)
                   logicalCompiler.Units.Add(Title.LogicalExpr);

            }
            catch (ApplicationException e) {
                Logger.Log(LogLevel.MessageSeverity.Normal, new MessageData(e, FullNameDocument, this.GetEditorReference()));
            }

            // Net control sources are cleaned only when at least one user object is placed, before
            // any object adds its sources again.
            if (graphicObjects.FindIndex(x => x is GUserObject) > -1)
                CleanSourceNetControl((LogicalCompilerScript)logicalCompiler);

            screenTags?.GetLogics(logicalCompiler.Units); 

            foreach (IGraphicObject obj in graphicObjects) {
                if (InitLogicObject(obj))
                    useNetControl = true;
            }

            // The embedded control assembly is loaded only when some object or user object child
            // reported a net control source.
            if (useNetControl)
                loadAssemblyNetControl(logicalCompiler);

            // Service names are read here, after all units are collected and before the parse
            // handlers are attached to them.
            serviceNames = Paths.GetServiceNames();

            // Each unit gets the service-call rewrite handler so its lines pass through
            // RewriteServiceCalls when parsed; parsed code is reset only while the document is not
            // subscribed.
            List<ILogicalUnit>.Enumerator enu = logicalCompiler.Units.GetEnumerator();
            try {
                while (enu.MoveNext()) {
                    ILogicalUnit unit = enu.Current;
                    unit.RegisterOnParseLineEvent(new ParseLineHandler(RewriteServiceCalls));
                    if (!this.IsSubscribed)
                        unit.resetParsedCode();
                }
            } finally {
                enu.Dispose();
            }

            logicalCompiler.Name = this.Name;
            logicalCompiler.Path = Folder;
            // The class load handler is registered last, after name and path are set.
            logicalCompiler.RegisterOnClassLoadEvent(new ClassLoadDelegate(SetDocumentLogic));
        }

#if false // repeat of GDocument.3.cs
        public bool InitLogicObject(IGraphicObject obj) {
            bool useNetControl = false;
            obj.ResetFunctionNames();
            ((IPropertyContainer)obj).GetLogics(logicalCompiler.Units);

            if (addSourceNetControl(obj, (LogicalCompilerScript)logicalCompiler)) {//SAMO ZA USER OBJECT
                useNetControl = true;
            }


            // Only user objects have children to scan; any other object returns the result of its
            // own source check.
            if (!(obj is GUserObject userObject)) {

                return useNetControl;
            }


            // Only GNetControl children are considered; the script wrapper is requested before
            // their source is added.
            foreach (IGraphicObject child in userObject.Children) {
                if (!(child is GNetControl)) {
                    continue;
                }
                child.getScriptWrapper();
                if (addSourceNetControl(child, (LogicalCompilerScript)logicalCompiler))
                    useNetControl = true;
            }

            return useNetControl;
        }
#endif
    }
}
