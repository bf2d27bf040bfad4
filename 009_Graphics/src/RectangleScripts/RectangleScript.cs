/*
 * Script wrapper for a GRectangle built on RotatableScriptObject; it adds no members and only
 * keeps a typed reference.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ScriptRuntime;
using System.Windows;

namespace RectangleScripts
{
    class RectangleScript : RotatableScriptObject, IRectangle
    {
        GRectangle curser;

        public RectangleScript(GRectangle obj) : base(obj)
        {
            curser = obj;
        }
    }
}
