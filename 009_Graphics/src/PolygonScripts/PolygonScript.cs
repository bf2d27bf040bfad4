/*
 * Script wrapper for a GPolygon built on RotatableScriptObject; it adds no members of its own, and
 * the constructor only keeps a typed reference to the polygon.
 */
using System.Windows.Controls;
using System.Windows;

using Editors;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects;

using Kernel.Messages;
using Kernel;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;

using ScriptRuntime;

namespace PolygonScripts
{
    class PolygonScript : RotatableScriptObject, IPolygon
    {
        GPolygon curser;

        public PolygonScript(GPolygon obj) : base(obj)
        {
            curser = obj;
        }
    }
}
