using ConfigSuite.Security;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel.Tag;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Cursors = System.Windows.Input.Cursors;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        public void RemoveChildName(IGraphicObject obj)
        {
            // obj must be a GGrouping; any other type makes the cast null and this line throws.
            // Only children are removed, and the group's own name stays in the lookup.
            foreach(var o in (obj as GGrouping).Children)
            {
                // Nested groups recurse first, so names at every depth are dropped.
                if (o is GGrouping)
                    RemoveChildName(o as GGrouping);
                objectsByName.Remove(o.Name.Text);
            }
        }

#if false // repeat of GDocument.11.2.cs (GLogicalExpr has no Callback)
        public void InitializeCacheFunctions()
        {
            // With no logic compiler the method returns here, so no graphic object starts its
            // updates either.
            if (logicalCompiler != null)
            {
                if (logicalCompiler.Units != null)
                    foreach (var u in logicalCompiler.Units)
                    {
                        // Each unit runs once with a null argument before any object starts; logic
                        // expressions then have their callback cleared after that run.
                        u.Execute(null);

                        if (u is GLogicalExpr)
                            (u as GLogicalExpr).Callback = null;
                    }
            }
            else
                return;
            if (graphicObjects == null) return;

            foreach (var o in graphicObjects)
                o.InitializeCacheFunctions();
        }
#endif

        public void PauseCacheFunctions()
        {
            if (graphicObjects == null) return;

            foreach (var o in graphicObjects)
                o.PauseCacheFunctions();
        }

        public void SetObjectsInitValues()
        {
            if (graphicObjects == null) return;

            foreach (var o in graphicObjects)
                o.SetObjectInitValues();
        }
    }
}
