using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel.Tag;
using System.Collections.Generic;

namespace Graphics;

/// <summary>
/// Main document of graphics
/// </summary>
public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
{
#if false // repeat of GDocument.11.cs
    /// <summary>
    /// Recursive function used for remove children Name
    /// </summary>
    /// <param name="obj">object</param>
    public void RemoveChildName(IGraphicObject obj)
    {
        // Callers must pass a GGrouping; any other object type makes this cast throw. Each nested
        // group adds one level of recursion.
        foreach (var item in ((GGrouping)obj).Children)
        {
            objectsByName.Remove(item.Name.Text);
            // Nested groups are descended so their children's names leave the lookup too, at any
            // depth.
            if (item is GGrouping)
                RemoveChildName(item);
        }
    }
#endif

    /// <summary>
    /// Initialize cache functions
    /// </summary>
    public void InitializeCacheFunctions()
    {
        // Initialize logical functions
        if (logicalCompiler != null && logicalCompiler.Units != null)
            foreach (var func in logicalCompiler.Units)
            {
                if (!(func is GLogicalExpr))
                    continue;
                // Only logical expressions are executed, with a null argument, so their cached
                // values exist before objects prime their own caches below.
                func.Execute(null);
            }

        // Initialize object initialize cache
        if (graphicObjects != null)
            foreach (var obj in graphicObjects)
                obj.InitializeCacheFunctions();
    }


#if false // repeat of GDocument.11.cs
    /// <summary>
    /// Set objects init values
    /// </summary>
    public void SetObjectsInitValues()
    {
        // Does nothing when the document has no object list.
        if (graphicObjects != null)
            foreach (var obj in graphicObjects)
                obj.SetObjectInitValues();
    }
#endif
}
