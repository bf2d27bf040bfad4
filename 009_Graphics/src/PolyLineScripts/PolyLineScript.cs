/*
 * Script wrapper for a GPolyLine built on RotatableScriptObject; it adds no members and only keeps
 * a typed reference.
 */
using System.Windows;
using ScriptRuntime;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace PolyLineScripts
{
    class PolyLineScript : RotatableScriptObject, IPolyLine
    {
        GPolyLine curser;

        public PolyLineScript(GPolyLine obj) : base(obj)
        {
            curser = obj;
        }
    }
}
