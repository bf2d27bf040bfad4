/*
 * Builds the document's logic compiler: a fresh compiler is filled with the document unit,
 * screen-tag change scripts, the title expression and the logic of each graphic object.
 * Net-control assemblies are loaded only if some object asked for them. Every unit then gets a
 * parse-line hook for service calls, and the compiler is bound to the document's name, folder and
 * class-load callback. InitLogicObject is the per-object step and needs logicalCompiler already
 * built.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.Security;
using Editors;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using ScottPlot;

namespace Graphics;

public partial class GDocument:AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
{
    private void BuildLogicCompiler()
    {
        //  CREA UN NUOVO LOGICAL COMPILER
	    logicalCompiler = BuildCompilerScript();
	    logicalCompiler.ScreenTagsDic = ScreenTags.Dic;
	    var loadingAssembly = false;

	    // Clearing first means the list holds only the units added below.
	    logicalCompiler.Units.Clear();
	    try
	    {
		    logicalCompiler.Units.Add(getDocumentUnit());

		    #region SCREEN TAGS
		    if (screenTags != null)
			    foreach (var header in screenTags.Items)
				    if (header.OnChangeScript != null && header.OnChangeScript.LogicalUnit != null)
					    logicalCompiler.Units.Add(header.OnChangeScript.LogicalUnit);
		    #endregion

		    #region TAGS TITLE
		    if (Title.LogicalExpr != null)
			    logicalCompiler.Units.Add(Title.LogicalExpr);
		    #endregion
	    }
	    catch (ApplicationException ex)
	    {
		    // Only ApplicationException is caught; it is logged and the build goes on with the
		    // units added so far.
		    Logger.Log(MessageSeverity.Error, new MessageData(ex, FullNameDocument, GetEditorReference()));
	    }

	    if (graphicObjects.FindIndex(PredicateCache.CharPredicates.MatchesGraphicObject) > -1)
		    CleanSourceNetControl((Kernel.Logic.LogicalCompilerScript)logicalCompiler);

	    if (screenTags != null)
		    screenTags.GetLogics(logicalCompiler.Units);

	    foreach (var h in graphicObjects)
		    if (InitLogicObject(h))
			    loadingAssembly = true;

        // Assemblies are loaded once, after all objects, if any InitLogicObject call returned
        // true.
        if (loadingAssembly)
	        loadAssemblyNetControl(logicalCompiler);

	    serviceNames = Paths.GetServiceNames();

	    foreach (var constructorUnit in logicalCompiler.Units)
	    {
		    constructorUnit.RegisterOnParseLineEvent(ReplaceRunServiceCalls);
		    // Parsed code is reset only when IsSubscribed is false.
		    if (!IsSubscribed)
			    constructorUnit.resetParsedCode();
	    }

	    logicalCompiler.Name = Name;
	    logicalCompiler.Path = Folder;
	    logicalCompiler.RegisterOnClassLoadEvent(AttachDocumentLogic);
    }

	public bool InitLogicObject(IGraphicObject obj)
	{
		var loadAssembly = false;
		obj.ResetFunctionNames();
        obj.GetLogics(logicalCompiler.Units);

		if (addSourceNetControl(obj, (Kernel.Logic.LogicalCompilerScript)logicalCompiler)) loadAssembly = true;

        // Only GNetControl children of a GUserObject get a script wrapper and their sources added;
        // one true from the object or any such child makes the result true.
        if (obj is GUserObject)
		{
			foreach (var o in ((GUserObject) obj).Children)
			{
				if (o is GNetControl)
				{
					o.getScriptWrapper();
					if (addSourceNetControl(o, (Kernel.Logic.LogicalCompilerScript)logicalCompiler))
                        loadAssembly = true;
				}
			}
		}

		return loadAssembly;
	}
}
