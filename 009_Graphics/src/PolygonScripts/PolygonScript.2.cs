/*
 * Wraps a GPolygon for scripting, passing it to the rotatable script base.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;

namespace PolygonScripts
{
    internal class PolygonScript : RotatableScriptObject, IPolygon
    {
        private object sourceComponent;

        public PolygonScript(GPolygon polygon) : base(polygon) {
            // Keeps the same polygon object that the base constructor received.
            this.sourceComponent = polygon;
        }
        
    }
}
