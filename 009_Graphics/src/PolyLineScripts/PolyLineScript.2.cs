/*
 * Wraps a GPolyLine for scripting, handing it to the rotatable script base.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;

namespace PolyLineScripts
{
    internal class PolyLineScript : RotatableScriptObject, IPolyLine
    {
        private object sourceComponent;// Source Component

        public PolyLineScript(GPolyLine polyLine) : base(polyLine) {
            // Stores the same instance given to the base constructor.
            this.sourceComponent = polyLine;
        }
    }
}
